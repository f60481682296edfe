using System.Net;

namespace Pelnolia.Fieldbus.Base.Contracts.Subnet
{
    /// <summary>
    /// Controller of an Ethernet IP subnet; the subnet proposes addresses from its network.
    /// </summary>
    public interface IVPEthernetIpControllerInterface : IVPEthernetIpInterface
    {
        IPAddress SubnetMask { get; }

        IPAddress RouterAddress { get; set; }
    }
}
