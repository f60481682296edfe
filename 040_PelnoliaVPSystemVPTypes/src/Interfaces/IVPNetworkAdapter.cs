/*
 * Settable description of a network adapter: MAC and broadcast MAC, current IPv4 and IPv6
 * addresses, subnet mask, a down flag and an order id.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    public interface IVPNetworkAdapter
    {
        string BroadcastMac { get; set; }
        string Description { get; set; }
        bool IsDown { get; set; }
        string ActualIpV4Address { get; set; }
        string ActualIpV6Address { get; set; }
        string SubnetMask { get; set; }
        string MacAddress { get; set; }
        short OrderId { get; set; }
        /// <summary>
        /// Full address lists, kept beside the single current addresses above.
        /// </summary>
        List<string> IpV4Addresses { get; set; }
        List<string> IpV6Addresses { get; set; }
    }
}
