using System.Xml.Serialization;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer
{
    /// <summary>
    /// Switches on the motion control system; it takes no further values.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class FeatureSetsFeatureSetActivationCommandsActivateMotionControlSystem
    {
        [XmlAttribute]
        public string Name { get; set; }
    }
}
