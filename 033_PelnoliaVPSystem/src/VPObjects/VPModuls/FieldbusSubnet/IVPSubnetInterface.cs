namespace Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet
{
    /// <summary>
    /// One device's attachment point on a subnet. OwnerDeviceName identifies the device behind the
    /// attachment, and SubnetInterfaceName names the attachment itself. Both are read-only through
    /// this contract.
    /// </summary>
    public interface IVPSubnetInterface
    {
        /// <summary>
        /// Gets the name of the subnet interface.
        /// </summary>
        /// <value>
        /// The name of the subnet interface.
        /// </value>
        string SubnetInterfaceName { get; }

        /// <summary>
        /// Gets the name of the owner device.
        /// </summary>
        /// <value>
        /// The name of the owner device.
        /// </value>
        string OwnerDeviceName { get; }
    }
}
