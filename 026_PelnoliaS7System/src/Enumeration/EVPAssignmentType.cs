/*
 * Combinable access flags for direction, start or end, and width.
 */
using System;

namespace Pelnolia.S7System.Enumeration
{
    [Flags]
    public enum EVPAssignmentType
    {
        None = 0x0000,

        Read = 0x0001,
        Write = 0x0002,

        Start = 0x0004,
        End = 0x0008,

        Byte = 0x0010,
        Word = 0x0020,
        DWord = 0x0040,

        ReadWrite = Read | Write,
        ByteRead = Read | Byte,
        ByteWrite = Write | Byte,
        
        ByteReadWrite = ReadWrite | Byte,

        /// <summary>
        /// 0x7E is every defined bit except Read, so ByteReadWrite (0x13) &amp; MaskNoRead gives
        /// 0x12, ByteWrite; MaskNoWrite (0x7D) clears Write the same way.
        /// </summary>
        MaskNoRead = 0x007E,
        MaskNoWrite = 0x007D
    }
}
