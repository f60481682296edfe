using System.Net;
using System.Net.Sockets;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// Parsing of IPv4 addresses.
    /// </summary>
    public static class VPIpAddress
    {
        /// <summary>
        /// Parses an IPv4 address as <see cref="IPAddress.TryParse(string, out IPAddress)"/> does (so a
        /// single number such as "5" gives 0.0.0.5), but refuses IPv6 addresses.
        /// </summary>
        public static bool TryParse(string text, out IPAddress address)
        {
            if (text != null && IPAddress.TryParse(text, out address) && address.AddressFamily == AddressFamily.InterNetwork)
            {
                return true;
            }

            address = null;
            return false;
        }
    }
}
