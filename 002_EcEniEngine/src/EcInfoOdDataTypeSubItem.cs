using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// A sub item of a structured data type: sub index, type, place in the structure and access.
    /// </summary>
    public class EcInfoOdDataTypeSubItem
    {
        public EcInfoOdDataTypeSubItem(EcInfoOdDataTypeComplex parent)
        {
            Parent = parent;
            // These default flags remain when the sub item has no Flags element.
            Flags = new EcInfoOdFlags();
        }

        internal EcInfoOdDataTypeComplex Parent { get; private set; }

        /// <summary>
        /// Sub index; null for the element list of an array ("Elements").
        /// </summary>
        public uint? SubIndex { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        public uint BitSize { get; set; }
        public uint BitOffs { get; set; }
        public EcInfoOdFlags Flags { get; set; }

        internal static EcInfoOdDataTypeSubItem DeserializeXml(EcInfoOdDataTypeComplex parent, XPathNavigator node)
        {
            var item = new EcInfoOdDataTypeSubItem(parent)
            {
                SubIndex = EcXmlUtility.GetUint(node, "SubIdx"),
                Name = EcXmlUtility.GetText(node, "Name"),
                TypeName = EcXmlUtility.GetText(node, "Type"),
                BitSize = EcXmlUtility.GetUint(node, "BitSize") ?? 0,
                BitOffs = EcXmlUtility.GetUint(node, "BitOffs") ?? 0
            };
            var flags = node.SelectSingleNode("Flags");
            if (flags != null)
                item.Flags = EcInfoOdFlags.DeserializeXml(flags);
            return item;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("SubItem");
            EcXmlUtility.WriteElement(writer, "SubIdx", SubIndex);
            writer.WriteElementString("Name", Name ?? "");
            writer.WriteElementString("Type", TypeName ?? "");
            EcXmlUtility.WriteElement(writer, "BitSize", BitSize);
            EcXmlUtility.WriteElement(writer, "BitOffs", BitOffs);
            // Deserialization never leaves Flags null; only a caller can set it so.
            if (Flags != null)
                Flags.SerializeToXml(writer);
            writer.WriteEndElement();
        }
    }
}
