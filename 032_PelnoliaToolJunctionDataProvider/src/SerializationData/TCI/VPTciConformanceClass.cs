using System;
using System.Xml.Serialization;

namespace Pelnolia.ToolJunction.DataProvider.Tci.SerializationData.TCI
{
    /// <summary>
    /// The conformance class element of the hand-over file; the program reads none of its
    /// contents, so its attributes are skipped when the file is read.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.profibus.com/TCI/2006/03/TPF")]
    public class VPTciConformanceClass
    {
    }
}
