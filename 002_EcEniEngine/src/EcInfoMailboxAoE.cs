using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// AoE (ADS over EtherCAT) support of a slave and its init commands.
    /// </summary>
    public class EcInfoMailboxAoE
    {
        /// <summary>
        /// The slave is kept for reference only. Commands are added by the reader or the caller.
        /// </summary>
        public EcInfoMailboxAoE(EcInfoSlave slave)
        {
            InformationSlave = slave;
            AoEInitCommands = new List<EcInfoAoEInitCommand>();
        }

        internal EcInfoSlave InformationSlave { get; private set; }

        public List<EcInfoAoEInitCommand> AoEInitCommands { get; private set; }

        internal static EcInfoMailboxAoE DeserializeXml(XPathNavigator node, EcInfoSlave slave)
        {
            var aoe = new EcInfoMailboxAoE(slave);
            // Every InitCmd child is read in document order and written back in list order.
            var it = node.Select("InitCmd");
            while (it.MoveNext())
                aoe.AoEInitCommands.Add(EcInfoAoEInitCommand.DeserializeXml(it.Current));
            return aoe;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("AoE");
            foreach (var cmd in AoEInitCommands)
                cmd.SerializeToXml(writer);
            writer.WriteEndElement();
        }
    }
}
