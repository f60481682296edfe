/*
 * Byte codes for an item's load and edit state.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPItemStatus
    {
        public const byte UNKNOWN = 0;

        public const byte EMPTY = 1;

        public const byte LOADING = 2;

        public const byte UNCHANGED = 3;

        public const byte ADDED = 4;

        public const byte CHANGED = 5;

        public const byte DELETED = 6;

        /// <summary>
        /// 16 and 32 miss the low bits used by 0 to 6: CHANGED | SAVED is 21, and 21 &amp; 15 gives
        /// 5 back.
        /// </summary>
        public const byte SAVED = 16;

        public const byte INCONSISTENT = 32;
    }
}
