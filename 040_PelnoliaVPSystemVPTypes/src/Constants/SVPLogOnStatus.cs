/*
 * Byte results of a log-on; UNKNOWN is 0, the value of an unset byte.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPLogOnStatus
    {
        public const byte UNKNOWN = 0;

        public const byte SUCCSESS = 1;

        public const byte FAILED = 2;
    }
}
