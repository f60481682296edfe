using System.Collections.Generic;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// The Device node of an ESI together with the files it references.
    /// </summary>
    public class EcDeviceData
    {
        public EcDeviceData()
        {
            ModulesReferences = new List<EcEsiReference>();
            ObjectDictionaryReferences = new List<EcEsiReference>();
            DiagFileReferences = new List<EcEsiReference>();
        }

        public XPathNavigator DeviceNode { get; set; }

        public List<EcEsiReference> ModulesReferences { get; private set; }

        public List<EcEsiReference> ObjectDictionaryReferences { get; private set; }

        public List<EcEsiReference> DiagFileReferences { get; private set; }
    }
}
