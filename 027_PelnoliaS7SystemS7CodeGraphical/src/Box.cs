/*
 * XML shape of a graphical box: Id and GroupType are attributes, and the text properties are child
 * elements.
 */
namespace Pelnolia.S7System.S7Code.Graphical {
    using System.Xml.Serialization;

    /// <summary>
    ///     A box of a graphical network with its operands and connectors.
    /// </summary>
    [System.SerializableAttribute()]
    public class Box {

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public GroupTypeEnum GroupType { get; set; }

        public string DisplayName { get; set; }

        public string Caption { get; set; }

        public string PresetValue { get; set; }

        /// <summary>
        /// Each repeated ConnectorsIn element sits directly in the box, with no wrapping array
        /// element, and becomes one Connectors group.
        /// </summary>
        [XmlElement("ConnectorsIn")]
        public Connectors[] ConnectorsIn { get; set; }

        [XmlElement("ConnectorsOut")]
        public Connectors[] ConnectorsOut { get; set; }
    }
}
