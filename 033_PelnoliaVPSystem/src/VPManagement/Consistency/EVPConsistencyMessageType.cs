/*
 * Bit flags that classify a consistency message, held in a uint so that several kinds can be
 * combined with bitwise OR and tested with a mask.
 */
using System;
namespace Pelnolia.VPSystem.VPManagement.Consistency
{
	[Flags]
	public enum EVPConsistencyMessageType : uint
    {
        /// <summary>
        /// Valid is zero, so HasFlag(Valid) is true for every value; test for it by comparing for
        /// equality instead.
        /// </summary>
        Valid = 0x00000000,
		CompileRequired = 0x00000001,
		BlockHeader = 0x00000010,
		BlockInterfaceTimeStamp = 0x00000020,
		BlockInterfaceRelation = 0x00000040,
		BlockInterfaceVariable = 0x00000080,
		BlockInterfaceReference = 0x00000100,
		BlockInterfaceDifferentTimeStamp = 0x00000200,
		BlockInterfaceDifferentParameters = 0x00000400,
        BlockInterfaceVariableName = 0x00000800,
		BlockCode = 0x00001000,
		BlockCodeCall = 0x00002000,
		BlockCodeAddress = 0x00004000,
		Recursion = 0x00008000,
		SymbolChanged = 0x00010000,
		SymbolNameUnUnique = 0x00020000,
		SymbolAddressUnUnique = 0x00040000,
        /// <summary>
        /// This is bit 24. Bits 21 to 23 are unused.
        /// </summary>
        Other = 0x01000000,
        /// <summary>
        /// These five flags use bits 1 to 3 and bits 19 to 20, which the values above leave free;
        /// for example, CompileRequired | CompileError gives 0x3.
        /// </summary>
        CompileError = 0x00000002,
        NameError = 0x00000004,
        MultipleSymbolEntry = 0x00000008,
        SymbolTable_NameError = 0x00080000,
        SymbolTable_AddressError = 0x00100000,
        // Names the S7 system's validators use for the kinds above.
        Information = Valid,
        Dependent = CompileRequired,
        ConsistencySymbolUsageChanged = SymbolChanged,
        ConsistencyErrorSymbolNameUnique = SymbolNameUnUnique,
        ConsistencyErrorSymbolAddressUnique = SymbolAddressUnUnique
    }

}
