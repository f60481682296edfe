/*
 * Display strings for port kinds; TCPIP holds a slash.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPPortTypeNames
    {
        public const string COM = "COM";
        public const string TCPIP = "TCP/IP";
        public const string FTP = "FTP";
    }
}
