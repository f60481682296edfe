/*
 * UInt16 codes for program languages.
 */
using System;

namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPProgramLanguageTypeConstants
    {
        /// <summary>
        /// Unknown is UInt16.MaxValue, not 0: an unset UInt16 reads as AWL, so an unknown language
        /// has to be set to 65535 explicitly.
        /// </summary>
        public const UInt16 UNKNOWN = 65535;
        public const UInt16 AWL = 0;
        public const UInt16 FUP = 1;
        public const UInt16 KOP = 2;
        public const UInt16 CFC = 16;
        public const UInt16 SCL_ST = 32;
        public const UInt16 GRAPH = 48;
        public const UInt16 AWLFAKE = 4096;
    }
}
