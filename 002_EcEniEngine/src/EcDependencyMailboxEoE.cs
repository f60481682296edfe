using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// EoE init commands of a slave for the ENI: the IP parameter request built from the EoE
    /// settings, then the commands of the ESI.
    /// </summary>
    public class EcDependencyMailboxEoE
    {
        public EcDependencyMailboxEoE(EcInfoMailboxEoE info)
        {
            Information = info;
            EoEInitCommands = new List<EcDependencyEoEInitCommand>();
        }

        public EcInfoMailboxEoE Information { get; set; }

        public List<EcDependencyEoEInitCommand> EoEInitCommands { get; private set; }

        internal void Update(EcConfigSlave slave)
        {
            EoEInitCommands.Clear();
            if (Information == null)
                return;
            var timeout = slave.Settings.MailboxAccessTimout;
            // The IP parameter request comes first, followed by the ESI commands in their order.
            if (Information.EoESetIpRequest)
            {
                var cmd = new EcInfoEoEInitCommand
                {
                    Fixed = true,
                    Comment = "set ip parameter",
                    Data = BuildIpParameterRequest(slave.Settings.PhysAddr),
                    Transition = new List<EcTransitionType> { EcTransitionType.EPs }
                };
                EoEInitCommands.Add(new EcDependencyEoEInitCommand(cmd) { Timeout = timeout });
            }
            foreach (var cmd in Information.EoEInitCommands)
                EoEInitCommands.Add(new EcDependencyEoEInitCommand(cmd) { Timeout = timeout });
        }

        /// <summary>
        /// EoE header (frame type 2: set IP parameter request) followed by the flags and the
        /// parameters that are set (ETG.1000.6 EoE).
        /// </summary>
        byte[] BuildIpParameterRequest(uint physAddr)
        {
            var mac = Information.MacAddress;
            // Without a user-defined MAC, one is derived from the physical address.
            if (!Information.UserdefinedMacAddress)
            {
                mac = new byte[6];
                EcEoEHelper.GenerateDefaultMacAddress(physAddr, mac);
            }
            // Flag bits: 0x01 MAC, 0x02 IP, 0x04 mask, 0x08 gateway, 0x10 DNS server, 0x20 DNS
            // name.
            uint flags = 0x01; // MAC included
            var body = new List<byte>(mac);
            if (Information.IpAddressAssigned)
            {
                flags |= AddAddress(body, Information.IpAddress, 0x02);
                flags |= AddAddress(body, Information.SubnetMask, 0x04);
                flags |= AddAddress(body, Information.DefaultGateway, 0x08);
                flags |= AddAddress(body, Information.DnsServerIpAddress, 0x10);
            }
            else
            {
                // Four zeroed addresses keep the body layout fixed when no IP is assigned: 6 bytes
                // of MAC, then 16 bytes of addresses.
                body.AddRange(new byte[16]);
            }
            if (!string.IsNullOrEmpty(Information.DnsName))
            {
                flags |= 0x20;
                var name = Encoding.ASCII.GetBytes(Information.DnsName);
                // The name is cut or zero-padded to exactly 32 bytes.
                body.AddRange(name.Take(32));
                body.AddRange(new byte[32 - System.Math.Min(32, name.Length)]);
            }
            // The frame type byte is followed by three zero bytes, then 4 bytes of flags in host
            // byte order.
            var data = new List<byte> { (byte)EcEniSlaveEoe.EEoeFrameType.EIpParameterRequest, 0, 0, 0 };
            data.AddRange(System.BitConverter.GetBytes(flags));
            data.AddRange(body);
            return data.ToArray();
        }

        static uint AddAddress(List<byte> body, IPAddress address, uint flag)
        {
            var bytes = address == null ? new byte[4] : address.GetAddressBytes();
            body.AddRange(bytes.Length == 4 ? bytes.Reverse() : new byte[4]);
            return address == null ? 0 : flag;
        }

        internal void GenerateXml(XmlWriter writer)
        {
            if (Information == null)
                return;
            writer.WriteStartElement("EoE");
            if (EoEInitCommands.Count > 0)
            {
                writer.WriteStartElement("InitCmds");
                foreach (var cmd in EoEInitCommands)
                    cmd.GenerateXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
