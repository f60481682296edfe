/*
 * Immutable value pairing an unsigned line number with its text; the debugger shows the text,
 * labelled by the number.
 */
using System;
using System.Diagnostics;

namespace Pelnolia.S7System.Types
{
    [DebuggerDisplay("{Text}", Name = "{Nr}")]
    public struct VPCodeLine
    {
        public UInt32 Nr { get; private set; }
        public String Text { get; private set; }

        /// <summary>
        /// Chaining to this() initializes the struct before its auto-properties are assigned.
        /// </summary>
        public VPCodeLine(UInt32 nr, String text)
            : this()
        {
            this.Nr = nr;
            this.Text = text;
        }
    }
}
