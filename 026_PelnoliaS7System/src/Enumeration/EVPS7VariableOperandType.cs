/*
 * Ushort operand kinds: block types in the low range, relative-addressable areas at 0x0100 to
 * 0x0108, timer and counter instances at 0x0109 and 0x010a, and the symbol table at 0x010f.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPS7VariableOperandType : ushort
    {
        UnKnown = 0x0000,

        // absolute addressable
        OrganisationBlock = 0x0008,
        FunctionBlock = 0x000E,
        FunctionCall = 0x000C,
        DataBlock = 0x000A,
        SystemFunctionCall = 0x000D,
        SystemFunctionBlock = 0x000F,

        // relative addressable
        Input = 0x0101,
        Output = 0x0100,
        PInput = 0x0106,
        POutput = 0x0105,
        Memory = 0x0102,
        Counter = 0x0103,
        Timer = 0x0104,
        DataInstanceBlock = 0x0107,
        Local = 0x0108,
        /// <summary>
        /// Listed with the relative group, but its value 0x00aa lies outside that group's 0x01xx
        /// range.
        /// </summary>
        ParameterBlock = 0x00aa,

        // IEC and S7 timer/counter instances
        TimeCounter = 0x0109,
        S7TimeCounter = 0x010a,

        // not addressable
        SymbolTable = 0x010f,
    }
}
