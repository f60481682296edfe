namespace Pelnolia.S7System.S7Code.Graphical.Implementation {
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    ///     Creates graphical diagrams from their source templates.
    /// </summary>
    public static class VPGraphicalDiagramCreator {

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Diagram));

        /// <summary>
        ///     Reads the diagram of a graphical network from its XML source template.
        /// </summary>
        public static Diagram CreateGraphicalDiagramFromTemplate(string template) {
            using (var reader = new StringReader(template)) {
                return (Diagram)Serializer.Deserialize(reader);
            }
        }
    }
}
