/*
 * Two distinct byte codes that mark a password as one for reading or for writing.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPPasswordModus
    {
        public const byte READ = 0x52;
        public const byte WRITE = 0x57;
    }
}
