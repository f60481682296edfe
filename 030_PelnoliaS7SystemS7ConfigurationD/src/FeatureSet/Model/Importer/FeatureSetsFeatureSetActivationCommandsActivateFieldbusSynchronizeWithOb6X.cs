using System.Xml.Serialization;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer
{
    /// <summary>
    /// Template of the fieldbus master element with Ob6X synchronisation that the command adds.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class FeatureSetsFeatureSetActivationCommandsActivateFieldbusSynchronizeWithOb6X
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string DataTemplateGuid { get; set; }
    }
}
