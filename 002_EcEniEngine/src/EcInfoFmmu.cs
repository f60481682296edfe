using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// An FMMU of the ESI (Fmmu element): what it maps and, optionally, for which sync manager/unit.
    /// </summary>
    public class EcInfoFmmu
    {
        /// <summary>
        /// EUndefined stands for any text that is not Outputs, Inputs or MBoxState.
        /// </summary>
        public EcFmmuType Type { get; set; }
        public uint? Sm { get; set; }
        public uint? Su { get; set; }

        internal static EcInfoFmmu DeserializeXml(XPathNavigator node)
        {
            EcFmmuType type;
            // The FMMU type is the text content of the element.
            switch (node.Value)
            {
                case "Outputs":
                    type = EcFmmuType.EOutputs;
                    break;
                case "Inputs":
                    type = EcFmmuType.EInputs;
                    break;
                case "MBoxState":
                    type = EcFmmuType.EMboxstate;
                    break;
                default:
                    type = EcFmmuType.EUndefined;
                    break;
            }
            // Sm and Su stay null when their attributes are absent.
            return new EcInfoFmmu { Type = type, Sm = EcXmlUtility.GetUint(node, "@Sm"), Su = EcXmlUtility.GetUint(node, "@Su") };
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Fmmu");
            EcXmlUtility.WriteAttr(writer, "Sm", Sm);
            EcXmlUtility.WriteAttr(writer, "Su", Su);
            // Any type other than the three known ones is written as empty text, which reads back
            // as EUndefined.
            writer.WriteString(Type == EcFmmuType.EOutputs ? "Outputs" : Type == EcFmmuType.EInputs ? "Inputs" : Type == EcFmmuType.EMboxstate ? "MBoxState" : "");
            writer.WriteEndElement();
        }
    }
}
