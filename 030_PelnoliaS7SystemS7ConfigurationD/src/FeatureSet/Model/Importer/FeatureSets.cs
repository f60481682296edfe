using System.Xml.Serialization;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer
{
    /// <summary>
    /// Root of a feature set template (for example Templates/FeatureSetsSystemSLIO.xml): the
    /// feature sets a device family knows, each with its info texts and activation commands.
    /// </summary>
    [XmlRoot("FeatureSets")]
    public class FeatureSets
    {
        [XmlElement("FeatureSet")]
        public FeatureSetsFeatureSet[] FeatureSet { get; set; }
    }
}
