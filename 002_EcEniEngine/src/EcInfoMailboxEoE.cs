using System.Collections.Generic;
using System.Net;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// EoE (Ethernet over EtherCAT) support of a slave and its IP settings.
    /// </summary>
    public class EcInfoMailboxEoE
    {
        public EcInfoMailboxEoE(EcInfoSlave slave)
        {
            InformationSlave = slave;
            // Six zero bytes until a valid address is read, so MacAddress is never null after
            // construction.
            MacAddress = new byte[6];
            EoEInitCommands = new List<EcInfoEoEInitCommand>();
        }

        internal EcInfoSlave InformationSlave { get; private set; }

        public EcConfigSlave Configuration
        {
            get { return InformationSlave.Configuration; }
        }

        public bool IpSupported { get; set; }
        public bool MacSupported { get; set; }
        public bool TimeStampSupported { get; set; }
        public bool VirtualSwitchPortEnabled { get; set; }
        public bool IpAddressAssigned { get; set; }
        public bool EoESetIpRequest { get; set; }
        public bool UserdefinedMacAddress { get; set; }
        public byte[] MacAddress { get; set; }
        public IPAddress IpAddress { get; set; }
        public IPAddress SubnetMask { get; set; }
        public IPAddress DefaultGateway { get; set; }
        public IPAddress DnsServerIpAddress { get; set; }
        public string DnsName { get; set; }
        public List<EcInfoEoEInitCommand> EoEInitCommands { get; private set; }

        /// <summary>
        /// Null when the element is absent or its text is not a valid IP address.
        /// </summary>
        static IPAddress ParseIp(XPathNavigator node, string xpath)
        {
            IPAddress address;
            var text = EcXmlUtility.GetText(node, xpath);
            return text != null && IPAddress.TryParse(text, out address) ? address : null;
        }

        internal static EcInfoMailboxEoE DeserializeXml(XPathNavigator node, EcInfoSlave slave)
        {
            // The capability flags come from attributes, while IpAssigned, SetIpRequest and
            // UserdefinedMac are child elements. Each reads as false when absent.
            var eoe = new EcInfoMailboxEoE(slave)
            {
                IpSupported = EcXmlUtility.GetBool(node, "@IP") ?? false,
                MacSupported = EcXmlUtility.GetBool(node, "@MAC") ?? false,
                TimeStampSupported = EcXmlUtility.GetBool(node, "@TimeStamp") ?? false,
                VirtualSwitchPortEnabled = EcXmlUtility.GetBool(node, "@VirtualSwitchPort") ?? false,
                IpAddressAssigned = EcXmlUtility.GetBool(node, "IpAssigned") ?? false,
                EoESetIpRequest = EcXmlUtility.GetBool(node, "SetIpRequest") ?? false,
                UserdefinedMacAddress = EcXmlUtility.GetBool(node, "UserdefinedMac") ?? false,
                IpAddress = ParseIp(node, "IpAddress"),
                SubnetMask = ParseIp(node, "SubnetMask"),
                DefaultGateway = ParseIp(node, "DefaultGateway"),
                DnsServerIpAddress = ParseIp(node, "DnsServer"),
                DnsName = EcXmlUtility.GetText(node, "DnsName")
            };
            // A MAC address is taken only if it decodes to exactly six bytes; otherwise the zero
            // address from the constructor stays.
            var mac = EcXmlUtility.ParseHexBinary(EcXmlUtility.GetText(node, "MacAddress"));
            if (mac != null && mac.Length == 6)
                eoe.MacAddress = mac;
            var it = node.Select("InitCmd");
            while (it.MoveNext())
                eoe.EoEInitCommands.Add(EcInfoEoEInitCommand.DeserializeXml(it.Current));
            return eoe;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            // The capability attributes must be written before the first child element.
            writer.WriteStartElement("EoE");
            EcXmlUtility.WriteAttr(writer, "IP", IpSupported);
            EcXmlUtility.WriteAttr(writer, "MAC", MacSupported);
            EcXmlUtility.WriteAttr(writer, "TimeStamp", TimeStampSupported);
            if (VirtualSwitchPortEnabled)
                EcXmlUtility.WriteAttr(writer, "VirtualSwitchPort", true);
            // Init commands are written ahead of the IP settings. The reader selects each setting
            // by element name, so this order does not matter when reading back.
            foreach (var cmd in EoEInitCommands)
                cmd.SerializeToXml(writer);
            EcXmlUtility.WriteElement(writer, "IpAssigned", IpAddressAssigned);
            EcXmlUtility.WriteElement(writer, "SetIpRequest", EoESetIpRequest);
            EcXmlUtility.WriteElement(writer, "UserdefinedMac", UserdefinedMacAddress);
            EcXmlUtility.WriteElement(writer, "MacAddress", MacAddress);
            EcXmlUtility.WriteElement(writer, "IpAddress", IpAddress);
            EcXmlUtility.WriteElement(writer, "SubnetMask", SubnetMask);
            EcXmlUtility.WriteElement(writer, "DefaultGateway", DefaultGateway);
            EcXmlUtility.WriteElement(writer, "DnsServer", DnsServerIpAddress);
            EcXmlUtility.WriteElement(writer, "DnsName", DnsName);
            writer.WriteEndElement();
        }
    }
}
