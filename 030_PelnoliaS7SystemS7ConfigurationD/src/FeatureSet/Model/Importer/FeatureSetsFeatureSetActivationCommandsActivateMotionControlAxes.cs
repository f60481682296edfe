using System.Xml.Serialization;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer
{
    /// <summary>
    /// Number of motion control axes the command allows.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class FeatureSetsFeatureSetActivationCommandsActivateMotionControlAxes
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string CountAxis { get; set; }
    }
}
