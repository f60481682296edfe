/*
 * Byte sub-type codes 0 to 12 for values; SYSTEM is 0, so an unset byte reads as SYSTEM.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPValueBaseSubTypeConstants
    {
        public const byte SYSTEM = 0;
        public const byte BYTEARRAY = 1;
        public const byte STRING80 = 2;
        public const byte VALUE_ARRAY = 3;
        public const byte USHORT_ARRAY = 4;
        public const byte FILE_LIST = 5;
        public const byte DEVICE_INFO_ARRAY = 6;
        public const byte NETWORK_DEVICE_ARRAY = 7;
        public const byte REQUEST_INFO = 8;
        public const byte STATUS_CALLIG_INFO = 9;
        public const byte MEMORY_DATA = 10;
        public const byte B_STACK_ARRAY = 11;
        /// <summary>
        /// A new sub-type would take 13, the next free number; reusing one of 0 to 12 would make
        /// two sub-types read the same.
        /// </summary>
        public const byte DIAGNOSTIC_BUFFER = 12;
    }
}
