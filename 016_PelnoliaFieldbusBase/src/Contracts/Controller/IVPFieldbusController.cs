using System.Net;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;

namespace Pelnolia.Fieldbus.Base.Contracts.Controller
{
    /// <summary>
    /// Fieldbus controller on the Ethernet interface of a device. IpAddress and SubnetMask are
    /// declared again so that they name one member for both base interfaces.
    /// </summary>
    public interface IVPFieldbusController : IVPEthernetIpControllerInterface, IVPDeviceEthernetInterface
    {
        new IPAddress IpAddress { get; set; }

        new IPAddress SubnetMask { get; set; }

        ushort DiagnosticAddress { get; set; }

        string InterfaceName { get; set; }
    }
}
