using System.Xml.Serialization;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer
{
    /// <summary>
    /// Template of the virtual Ethernet master element that reverting the command adds back.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class FeatureSetsFeatureSetActivationCommandsDeactivateVirtualFieldbusWithEthernet
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string DataTemplateGuid { get; set; }
    }
}
