using System.Xml.Serialization;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer
{
    /// <summary>
    /// Name of the EVPCpMode the command switches the communication processor to.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class FeatureSetsFeatureSetActivationCommandsActivateProfibus
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Mode { get; set; }
    }
}
