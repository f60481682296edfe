using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// The Mailbox element of the ESI: the supported mailbox protocols.
    /// </summary>
    public class EcInfoMailbox
    {
        public EcInfoMailbox(EcInfoSlave slave)
        {
            InformationSlave = slave;
        }

        internal EcInfoSlave InformationSlave { get; private set; }

        /// <summary>
        /// Null means the attribute was absent, and it is written back only when set.
        /// </summary>
        public bool? DataLinkLayer { get; set; }
        public EcInfoMailboxCoE CoE { get; set; }
        public EcInfoMailboxSoE SoE { get; set; }
        public EcInfoMailboxEoE EoE { get; set; }
        public EcInfoMailboxAoE AoE { get; set; }
        public EcInfoMailboxFoE FoE { get; set; }
        public EcInfoMailboxVoE VoE { get; set; }

        /// <summary>
        /// The slave maps its mailbox state into the process image (MBoxState FMMU).
        /// </summary>
        public bool MboxStateSupported
        {
            // This is worked out from the slave's FMMUs on each call and is not stored, so it
            // needs InformationSlave.
            get { return InformationSlave.Fmmus.Any(f => f.Type == EcFmmuType.EMboxstate); }
        }

        internal static EcInfoMailbox DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node, EcInfoSlave slave)
        {
            var mailbox = new EcInfoMailbox(slave) { DataLinkLayer = EcXmlUtility.GetBool(node, "@DataLinkLayer") };
            // Only the first element of each protocol is read.
            var protocol = node.SelectSingleNode("CoE");
            if (protocol != null)
                mailbox.CoE = EcInfoMailboxCoE.DeserializeXml(serInfo, protocol, slave);
            protocol = node.SelectSingleNode("SoE");
            if (protocol != null)
                mailbox.SoE = EcInfoMailboxSoE.DeserializeXml(serInfo, protocol, slave);
            protocol = node.SelectSingleNode("EoE");
            if (protocol != null)
                mailbox.EoE = EcInfoMailboxEoE.DeserializeXml(protocol, slave);
            protocol = node.SelectSingleNode("AoE");
            if (protocol != null)
                mailbox.AoE = EcInfoMailboxAoE.DeserializeXml(protocol, slave);
            // FoE and VoE carry no content, so only their presence is kept and they are written as
            // empty elements.
            if (node.SelectSingleNode("FoE") != null)
                mailbox.FoE = new EcInfoMailboxFoE();
            if (node.SelectSingleNode("VoE") != null)
                mailbox.VoE = new EcInfoMailboxVoE();
            return mailbox;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            // Reading looks each protocol up by name, so input order does not matter. The order
            // written here is the element order of the output.
            writer.WriteStartElement("Mailbox");
            EcXmlUtility.WriteOptionalBoolAttr(writer, "DataLinkLayer", DataLinkLayer);
            if (AoE != null)
                AoE.SerializeToXml(writer);
            if (EoE != null)
                EoE.SerializeToXml(writer);
            if (CoE != null)
                CoE.SerializeToXml(writer);
            if (FoE != null)
                writer.WriteElementString("FoE", "");
            if (SoE != null)
                SoE.SerializeToXml(writer);
            if (VoE != null)
                writer.WriteElementString("VoE", "");
            writer.WriteEndElement();
        }
    }
}
