using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// CoE support of a slave and its init commands (ESI Mailbox/CoE).
    /// </summary>
    public class EcInfoMailboxCoE
    {
        public EcInfoMailboxCoE(EcInfoSlave slave)
        {
            InformationSlave = slave;
            CoEInitCommands = new List<EcInfoCoEInitCommand>();
        }

        internal EcInfoSlave InformationSlave { get; private set; }

        public EcConfigSlave Configuration
        {
            get { return InformationSlave.Configuration; }
        }

        public bool SdoInfo { get; set; }
        public bool PdoAssign { get; set; }
        public bool PdoConfig { get; set; }
        public bool PdoUpload { get; set; }
        public bool CompleteAccess { get; set; }
        public bool SegmentedSdo { get; set; }
        public bool DiagHistory { get; set; }
        public string EdsFile { get; set; }
        public List<EcInfoCoEInitCommand> CoEInitCommands { get; private set; }

        internal static EcInfoMailboxCoE DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node, EcInfoSlave slave)
        {
            // Absent attributes read as false, except SegmentedSdo, which reads as true. An absent
            // EdsFile gives an empty string.
            var coe = new EcInfoMailboxCoE(slave)
            {
                SdoInfo = EcXmlUtility.GetBool(node, "@SdoInfo") ?? false,
                PdoAssign = EcXmlUtility.GetBool(node, "@PdoAssign") ?? false,
                PdoConfig = EcXmlUtility.GetBool(node, "@PdoConfig") ?? false,
                PdoUpload = EcXmlUtility.GetBool(node, "@PdoUpload") ?? false,
                CompleteAccess = EcXmlUtility.GetBool(node, "@CompleteAccess") ?? false,
                SegmentedSdo = EcXmlUtility.GetBool(node, "@SegmentedSdo") ?? true,
                DiagHistory = EcXmlUtility.GetBool(node, "@DiagHistory") ?? false,
                EdsFile = node.GetAttribute("EdsFile", "")
            };
            // Init commands are appended in document order to the list created by the constructor.
            EcInfoCoEInitCommand.DeserializeXml(serInfo, coe.CoEInitCommands, node.Select("InitCmd"));
            return coe;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("CoE");
            // The six flags are always written, so a false SegmentedSdo survives a round trip
            // despite its true default.
            EcXmlUtility.WriteAttr(writer, "SdoInfo", SdoInfo);
            EcXmlUtility.WriteAttr(writer, "PdoAssign", PdoAssign);
            EcXmlUtility.WriteAttr(writer, "PdoConfig", PdoConfig);
            EcXmlUtility.WriteAttr(writer, "PdoUpload", PdoUpload);
            EcXmlUtility.WriteAttr(writer, "CompleteAccess", CompleteAccess);
            EcXmlUtility.WriteAttr(writer, "SegmentedSdo", SegmentedSdo);
            // DiagHistory and EdsFile are written only when set, and their absence reads back as
            // false and empty.
            if (DiagHistory)
                EcXmlUtility.WriteAttr(writer, "DiagHistory", true);
            if (!string.IsNullOrEmpty(EdsFile))
                writer.WriteAttributeString("EdsFile", EdsFile);
            // Init commands come after all attributes, since the writer accepts no attribute once
            // a child element has started.
            foreach (var cmd in CoEInitCommands)
                cmd.SerializeToXml(writer);
            writer.WriteEndElement();
        }
    }
}
