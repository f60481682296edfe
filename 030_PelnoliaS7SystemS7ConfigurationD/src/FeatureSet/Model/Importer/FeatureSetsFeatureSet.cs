using System.Xml.Serialization;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer
{
    /// <summary>
    /// One feature set of the template; Id matches the FeatureId of a PLC feature description.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class FeatureSetsFeatureSet
    {
        public FeatureSetsFeatureSetInfo Info { get; set; }

        /// <summary>
        /// The commands run in this order on activation and in reverse order on deactivation.
        /// </summary>
        [XmlArrayItem("ActivateFieldbusSynchronizeWithOb6X", typeof(FeatureSetsFeatureSetActivationCommandsActivateFieldbusSynchronizeWithOb6X), IsNullable = false)]
        [XmlArrayItem("DeactivateVirtualFieldbusWithEthernet", typeof(FeatureSetsFeatureSetActivationCommandsDeactivateVirtualFieldbusWithEthernet), IsNullable = false)]
        [XmlArrayItem("ActivateMotionControlAxes", typeof(FeatureSetsFeatureSetActivationCommandsActivateMotionControlAxes), IsNullable = false)]
        [XmlArrayItem("ActivateMotionControlSystem", typeof(FeatureSetsFeatureSetActivationCommandsActivateMotionControlSystem), IsNullable = false)]
        [XmlArrayItem("ActivateProfibus", typeof(FeatureSetsFeatureSetActivationCommandsActivateProfibus), IsNullable = false)]
        public object[] ActivationCommands { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }
}
