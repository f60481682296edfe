namespace EcEniEngine
{
    /// <summary>
    /// EoE helpers.
    /// </summary>
    internal static class EcEoEHelper
    {
        /// <summary>
        /// Writes the default MAC address of a slave: a locally administered address
        /// (02-00-00-00-xx-xx) that ends with the station address.
        /// </summary>
        public static void GenerateDefaultMacAddress(uint physAddr, byte[] macAddress)
        {
            if (macAddress == null || macAddress.Length < 6)
                return;
            macAddress[0] = 0x02;
            macAddress[1] = 0x00;
            macAddress[2] = 0x00;
            macAddress[3] = 0x00;
            macAddress[4] = (byte)(physAddr >> 8);
            macAddress[5] = (byte)physAddr;
        }
    }
}
