using System.Collections.Generic;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// AoE part of a slave for the ENI: its AMS net id and the init commands of the ESI and the user.
    /// </summary>
    public class EcDependencyMailboxAoE
    {
        public EcDependencyMailboxAoE(EcInfoMailboxAoE info)
        {
            Information = info;
            AoEInitCommands = new List<EcDependencyAoEInitCommand>();
        }

        public EcInfoMailboxAoE Information { get; set; }

        public List<EcDependencyAoEInitCommand> AoEInitCommands { get; private set; }

        /// <summary>
        /// Net id set by the user; null when the default of the station address is used.
        /// </summary>
        public byte[] NetId { get; set; }

        public bool UserdefinedNetId { get; set; }

        internal void Update(EcConfigSlave slave)
        {
            AoEInitCommands.Clear();
            if (Information == null)
                return;
            foreach (var cmd in Information.AoEInitCommands)
                AoEInitCommands.Add(new EcDependencyAoEInitCommand(cmd) { Timeout = slave.Settings.MailboxAccessTimout });
        }

        internal void GenerateXml(XmlWriter writer, uint physAddr)
        {
            // The defaults can keep AoE out of the ENI altogether.
            if (Information == null || EcEniEngineDefaults.DisableAoeInEni)
                return;
            writer.WriteStartElement("AoE");
            if (AoEInitCommands.Count > 0)
            {
                writer.WriteStartElement("InitCmds");
                foreach (var cmd in AoEInitCommands)
                    cmd.GenerateXml(writer);
                writer.WriteEndElement();
            }
            var netId = UserdefinedNetId && NetId != null ? NetId : EcAoEHelper.GenerateDefaultNetId(physAddr);
            writer.WriteElementString("NetId", string.Join(".", netId));
            writer.WriteEndElement();
        }
    }
}
