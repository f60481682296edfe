/*
 * Byte codes 0 to 4 for protocol kinds; an unset byte reads as VAP.
 */
using System;

namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPProtocolTypes
    {
        public const Byte VAP = 0;
        public const Byte MPI = 1;
        public const Byte TCP_IP = 2;
        public const Byte FTP = 3;
        public const Byte EMULATOR = 4;
    }
}
