using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// An AoE init command: raw AoE mailbox data sent at a state transition.
    /// </summary>
    public class EcInfoAoEInitCommand : EcInfoInitCommand
    {
        public override string Type
        {
            get { return "AoE"; }
        }

        /// <summary>
        /// ReadCommon covers everything an AoE command holds, because it has no fields of its own.
        /// </summary>
        internal static EcInfoAoEInitCommand DeserializeXml(XPathNavigator node)
        {
            var cmd = new EcInfoAoEInitCommand();
            cmd.ReadCommon(node);
            return cmd;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("InitCmd");
            if (Fixed)
                EcXmlUtility.WriteAttr(writer, "Fixed", true);
            WriteTransitionsAndComment(writer);
            // A null Data is passed on as an empty array here, unlike the CoE command, which
            // passes Data as it is.
            EcXmlUtility.WriteElement(writer, "Data", Data ?? new byte[0]);
            writer.WriteEndElement();
        }
    }
}
