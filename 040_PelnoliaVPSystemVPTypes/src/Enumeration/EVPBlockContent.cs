/*
 * Kinds of content in the block tree; Unknown is 0, the default.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPBlockContent
    {
        Unknown = 0,
        Block = 1,
        BlockFolder = 2,
        SystemBlockMainFolder = 3,
        SystemBlockUserFolder = 4,
        MotionControlMainFolder = 5,
        MotionControlUserFolder = 6,
    }
}
