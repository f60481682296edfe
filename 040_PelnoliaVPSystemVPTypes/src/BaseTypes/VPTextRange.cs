using System;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// A range of text offsets from FirstOffset to LastOffset; LastOffset may lie before FirstOffset.
    /// </summary>
    public class VPTextRange
    {
        public VPTextRange(int firstOffset, int lastOffset)
        {
            FirstOffset = firstOffset;
            LastOffset = lastOffset;
        }

        public int FirstOffset { get; }

        public int LastOffset { get; }

        /// <summary>
        /// Gets the number of characters in the range, whatever its direction.
        /// </summary>
        public int AbsoluteLength => Math.Abs(LastOffset - FirstOffset);
    }
}
