/*
 * Settable text data of a network device: type, description, MAC address and the IPv4 settings,
 * all held as strings.
 */
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    public interface IVPDeviceInfo
    {
        string Type { get; set; }
        string Description { get; set; }
        string Mac { get; set; }
        string IpV4 { get; set; }
        string SubNetMask { get; set; }
        string GateWay { get; set; }
    }
}
