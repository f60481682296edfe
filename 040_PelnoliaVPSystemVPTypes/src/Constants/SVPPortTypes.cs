/*
 * UInt16 codes 0 to 7 for port kinds; UNKNOWN is 0, the value of an unset field.
 */
using System;

namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPPortTypes
    {
        public const UInt16 UNKNOWN = 0;
        public const UInt16 SERIAL = 1;
        public const UInt16 ETHERNET = 2;
        public const UInt16 NETLINK = 3;
        public const UInt16 SIMATECNET = 4;
        public const UInt16 EMULATOR = 5;
        /// <summary>
        /// FTP here is 6, while SVPProtocolTypes.FTP is 3, so the two sets can't be swapped by
        /// number.
        /// </summary>
        public const UInt16 FTP = 6;
        public const UInt16 NETLINKPRO = 7;
    }
}
