/*
 * UInt16 codes for operand kinds; DATABRICK is 10, the rest run from 256 up.
 */
using System;

namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPOperantTypes
    {
        public const UInt16 UNKNOWN = 0;
        public const UInt16 DATABRICK = 10;
        public const UInt16 OUTPUT = 256;
        public const UInt16 INPUT = 257;
        public const UInt16 MEMORY = 258;
        public const UInt16 COUNTER = 259;
        public const UInt16 TIMER = 260;
        public const UInt16 PROCESSOUTPUT = 261;
        public const UInt16 PROCESSINPUT = 262;
        public const UInt16 DATA_INDTANCE_BLOCK = 263;
        public const UInt16 LOCALDATA = 264;
        /// <summary>
        /// 265 to 270 have no name here, so VAT at 271 is not the number after LOCALDATA.
        /// </summary>
        public const UInt16 VAT = 271;
    }
}
