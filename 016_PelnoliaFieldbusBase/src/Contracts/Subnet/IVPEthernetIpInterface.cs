using System.Net;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;

namespace Pelnolia.Fieldbus.Base.Contracts.Subnet
{
    /// <summary>
    /// Member of an Ethernet IP subnet, identified on the subnet by its IP address.
    /// </summary>
    public interface IVPEthernetIpInterface : IVPSubnetInterface
    {
        IPAddress IpAddress { get; set; }

        /// <summary>
        /// Device that holds the interface.
        /// </summary>
        IVPDevice OwnerDevice { get; }
    }
}
