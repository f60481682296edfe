namespace Pelnolia.S7System.S7Code.Graphical {
    using System.Xml.Serialization;

    /// <summary>
    ///     The graphical (FBD) network: the root of a graphical source template.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlRoot("Diagram")]
    public class Diagram {

        /// <summary>
        ///     The items of the network; boxes are read, other elements are skipped.
        /// </summary>
        [XmlElement("Box", typeof(Box))]
        public object[] Items { get; set; }
    }
}
