/*
 * Declares the address operations an Ethernet IP subnet offers: checking whether an address is
 * free or unique among its interfaces, proposing a free address, and testing whether two addresses
 * share a subnet.
 */
using System.Net;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Fieldbus.Base.Subnet.Ethernet
{
    public interface IVPEthernetIpSubnet : IVPSubnet
    {
        bool IsIpAddressFreeInsideSubnet(IPAddress ipAddress);

        IPAddress GetNextFreeIpAddress();

        VPValidationResult CheckIfIpIsInSameSubnet(IPAddress firstIpAddress, IPAddress secondIpAddress,
            IPAddress subnetMask);

        VPValidationResult CheckIfAddressIsUniqueWithinPnBus(IPAddress address);
    }
}
