namespace EcEniEngine
{
    /// <summary>
    /// Identity of a configured slave: vendor and the ESI device it was created from.
    /// </summary>
    public class EcConfigSlaveId
    {
        public uint VendorId { get; set; }
        public string VendorName { get; set; }
        public string EsiFileName { get; set; }

        /// <summary>
        /// Device node of the ESI and the files it references (not stored).
        /// </summary>
        public EcDeviceData DeviceData { get; set; }
    }
}
