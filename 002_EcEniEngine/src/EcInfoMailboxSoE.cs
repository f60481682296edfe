using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// SoE (servo drive profile over EtherCAT) support of a slave and its init commands.
    /// </summary>
    public class EcInfoMailboxSoE
    {
        public EcInfoMailboxSoE(EcInfoSlave slave)
        {
            InformationSlave = slave;
            SoEInitCommands = new List<EcInfoSoEInitCommand>();
            // One channel unless the ESI declares more.
            ChannelCount = 1;
        }

        internal EcInfoSlave InformationSlave { get; private set; }

        public EcConfigSlave Configuration
        {
            get { return InformationSlave.Configuration; }
        }

        /// <summary>
        /// Number of drive channels (at least 1).
        /// </summary>
        public uint ChannelCount { get; set; }

        public List<EcInfoSoEInitCommand> SoEInitCommands { get; private set; }

        internal static EcInfoMailboxSoE DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node, EcInfoSlave slave)
        {
            var soe = new EcInfoMailboxSoE(slave);
            // An absent or zero ChannelCount keeps the default of 1, so the count never drops
            // below 1 through reading.
            var count = EcXmlUtility.GetUint(node, "@ChannelCount");
            if (count.HasValue && count.Value > 0)
                soe.ChannelCount = count.Value;
            EcInfoSoEInitCommand.DeserializeXml(serInfo, soe.SoEInitCommands, node.Select("InitCmd"));
            return soe;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("SoE");
            // Always written, even when it is the default 1.
            EcXmlUtility.WriteAttr(writer, "ChannelCount", ChannelCount);
            foreach (var cmd in SoEInitCommands)
                cmd.SerializeToXml(writer);
            writer.WriteEndElement();
        }
    }
}
