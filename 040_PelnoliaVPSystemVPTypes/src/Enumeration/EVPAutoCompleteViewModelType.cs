/*
 * Bit flags for auto-complete entries.
 */
using System;

namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    [Flags]
    public enum EVPAutoCompleteViewModelType
    {
        Group = 0x00000001,
        Operand = 0x00000002,
        Name = 0x00000004,
        DisplayFormat = 0x00000008,
        Datatype = 0x00000010,
        Scope = 0x00000020,
        /// <summary>
        /// Datatype | Scope is 0x30, so a value with both bits set equals TargetTableId, and
        /// HasFlag(TargetTableId) is true only when both are present.
        /// </summary>
        TargetTableId = Datatype | Scope,
        OperandType = 0x00000040,
    }
}
