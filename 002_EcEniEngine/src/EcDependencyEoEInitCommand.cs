using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// An EoE init command as written to the ENI.
    /// </summary>
    public class EcDependencyEoEInitCommand : IEcDependencyInitCommand
    {
        public EcDependencyEoEInitCommand(EcInfoEoEInitCommand info)
        {
            Information = info;
        }

        public EcInfoEoEInitCommand Information { get; set; }
        public uint Timeout { get; set; }

        public IEcInfoInitCommand GetInformation()
        {
            return Information;
        }

        public void GenerateXml(XmlWriter writer)
        {
            WriteRawInitCmd(writer, Information, Timeout);
        }

        /// <summary>
        /// InitCmd of a protocol whose command is its mailbox data (AoE, EoE).
        /// </summary>
        internal static void WriteRawInitCmd(XmlWriter writer, EcInfoInitCommand info, uint timeout)
        {
            writer.WriteStartElement("InitCmd");
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Fixed", info.Fixed);
            foreach (var transition in info.Transition)
                writer.WriteElementString("Transition", EcTransitionTypeHelper.GetName(transition));
            // An empty comment is omitted; otherwise it goes into CDATA so its text is kept as
            // written.
            if (!string.IsNullOrEmpty(info.Comment))
            {
                writer.WriteStartElement("Comment");
                writer.WriteCData(info.Comment);
                writer.WriteEndElement();
            }
            // Timeout and Data are always written, with Timeout as 0 when unset.
            writer.WriteElementString("Timeout", timeout.ToString());
            writer.WriteElementString("Data", EcXmlUtility.ToHexBinary(info.Data));
            writer.WriteEndElement();
        }
    }
}
