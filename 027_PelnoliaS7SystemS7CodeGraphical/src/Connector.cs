namespace Pelnolia.S7System.S7Code.Graphical {
    using System.Xml.Serialization;

    /// <summary>
    ///     A connector of a box with its operand.
    /// </summary>
    [System.SerializableAttribute()]
    public class Connector {

        [XmlAttribute]
        public string ConnectorId { get; set; }

        [XmlAttribute]
        public ConnectorTypeEnum ConnectorType { get; set; }

        public string Caption { get; set; }
    }
}
