namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// A short description of a device
    /// </summary>
    public interface IVPDeviceBasicInfo
    {
        /// <summary>
        /// The device name
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// a short name
        /// </summary>
        string ShortInfo { get; }

        /// <summary>
        /// it should includes the device type and manufacture article number
        /// </summary>
        string IdInfo { get; }

        /// <summary>
        /// name of the device with prefix VPC_*_* or OSC_D*_*
        /// </summary>
        string DnsName { get; }

        /// <summary>
        /// Path to the image shown for the device.
        /// </summary>
        string ImageSource { get; }
    }
}
