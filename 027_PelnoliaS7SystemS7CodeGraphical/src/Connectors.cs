namespace Pelnolia.S7System.S7Code.Graphical {
    using System.Xml.Serialization;

    /// <summary>
    ///     A group of connectors on one side of a box.
    /// </summary>
    [System.SerializableAttribute()]
    public class Connectors {

        [XmlElement("Connector")]
        public Connector[] Connector { get; set; }
    }
}
