using System.Xml.Serialization;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer
{
    /// <summary>
    /// Language ids of the texts shown for a feature set.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class FeatureSetsFeatureSetInfo : IVPFeatureInfo
    {
        [XmlAttribute]
        public int ShortInfo { get; set; }

        [XmlAttribute]
        public int Description { get; set; }

        [XmlAttribute]
        public int ActivationWarning { get; set; }

        [XmlAttribute]
        public int DeactivationWarning { get; set; }
    }
}
