namespace Pelnolia.Fieldbus.Base.Contracts.Subnet
{
    /// <summary>
    /// Device of an Ethernet IP subnet that is no controller.
    /// </summary>
    public interface IVPEthernetIpDeviceInterface : IVPEthernetIpInterface
    {
    }
}
