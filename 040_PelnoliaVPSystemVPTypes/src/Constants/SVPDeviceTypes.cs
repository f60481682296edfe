/*
 * Byte codes for device kinds; DEFAULT is 0, the value of an unset byte.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPDeviceTypes
    {
        public const byte DEFAULT = 0;
        public const byte PLC = 1;
        public const byte EXTERN_DEVICE = 2;
        public const byte HMI = 3;
    }
}
