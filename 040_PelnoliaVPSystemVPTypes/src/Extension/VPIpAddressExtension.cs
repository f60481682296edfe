using System.Net;

namespace Pelnolia.VPSystem.VPTypes.Extension
{
    /// <summary>
    /// Subnet arithmetic on IPv4 addresses.
    /// </summary>
    public static class VPIpAddressExtension
    {
        /// <summary>
        /// Tells whether both addresses lie in the same subnet of the given mask.
        /// </summary>
        public static bool IsInSameSubnet(this IPAddress address, IPAddress other, IPAddress subnetMask)
        {
            uint mask = ToUInt32(subnetMask);
            return (ToUInt32(address) & mask) == (ToUInt32(other) & mask);
        }

        /// <summary>
        /// Gets the first host address of the address's subnet: the network address plus one.
        /// </summary>
        public static IPAddress GetFirstUsableIpAddress(this IPAddress address, IPAddress subnetMask)
        {
            return FromUInt32((ToUInt32(address) & ToUInt32(subnetMask)) + 1U);
        }

        /// <summary>
        /// Gets the address that lies the given count above this one.
        /// </summary>
        public static IPAddress IncrementIpAddress(this IPAddress address, uint count)
        {
            return FromUInt32(ToUInt32(address) + count);
        }

        private static uint ToUInt32(IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }

        private static IPAddress FromUInt32(uint value)
        {
            return new IPAddress(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }
    }
}
