namespace EcEniEngine
{
    /// <summary>
    /// AoE helpers.
    /// </summary>
    internal static class EcAoEHelper
    {
        /// <summary>
        /// Default AMS net id of a slave: the station address in the first two bytes (high byte
        /// first) and ".1.1" as in locally assigned net ids, e.g. 1001 gives 3.233.0.0.1.1.
        /// </summary>
        public static byte[] GenerateDefaultNetId(uint physAddr)
        {
            return new byte[] { (byte)(physAddr >> 8), (byte)physAddr, 0, 0, 1, 1 };
        }
    }
}
