using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// A DataType of an object dictionary. The kind follows from its content: sub items (complex),
    /// array info (array), enum info (enum), else a simple base type.
    /// </summary>
    public abstract class EcInfoOdDataType
    {
        protected EcInfoOdDataType(EcInfoOd od)
        {
            ObjectDictionary = od;
        }

        internal EcInfoOd ObjectDictionary { get; private set; }

        public string Name { get; set; }
        public uint BitSize { get; set; }

        internal static EcInfoOdDataType DeserializeXml(EcInfoOd od, XPathNavigator node)
        {
            EcInfoOdDataType type;
            if (node.SelectSingleNode("SubItem") != null)
                type = EcInfoOdDataTypeComplex.Read(od, node);
            else if (node.SelectSingleNode("ArrayInfo") != null)
                type = EcInfoOdDataTypeArray.Read(od, node);
            else if (node.SelectSingleNode("EnumInfo") != null)
                type = EcInfoOdDataTypeEnum.Read(od, node);
            else
                type = new EcInfoOdDataTypeSimple(od);
            type.Name = EcXmlUtility.GetText(node, "Name");
            type.BitSize = EcXmlUtility.GetUint(node, "BitSize") ?? 0;
            return type;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("DataType");
            writer.WriteElementString("Name", Name ?? "");
            WriteContent(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes BitSize and the kind specific elements in schema order.
        /// </summary>
        protected virtual void WriteContent(XmlWriter writer)
        {
            EcXmlUtility.WriteElement(writer, "BitSize", BitSize);
        }
    }
}
