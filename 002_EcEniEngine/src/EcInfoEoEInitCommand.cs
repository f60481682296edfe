using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// An EoE init command: an EoE mailbox frame (e.g. IP parameter request) sent at a state transition.
    /// </summary>
    public class EcInfoEoEInitCommand : EcInfoInitCommand
    {
        public override string Type
        {
            get { return "EoE"; }
        }

        internal static EcInfoEoEInitCommand DeserializeXml(XPathNavigator node)
        {
            var cmd = new EcInfoEoEInitCommand();
            cmd.ReadCommon(node);
            return cmd;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("InitCmd");
            if (Fixed)
                EcXmlUtility.WriteAttr(writer, "Fixed", true);
            WriteTransitionsAndComment(writer);
            EcXmlUtility.WriteElement(writer, "Data", Data ?? new byte[0]);
            writer.WriteEndElement();
        }
    }
}
