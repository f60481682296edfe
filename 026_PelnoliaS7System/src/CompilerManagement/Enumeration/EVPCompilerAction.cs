/*
 * Names compiler-related actions such as registering, compiling, checks, connecting, disassembly,
 * monitoring, SCL line mapping and import; values are implicit from 0 in order, so inserting a
 * member renumbers every member after it.
 */
namespace Pelnolia.S7System.CompilerManagement.Enumeration
{
    public enum EVPCompilerAction
    {
        Register,
        Compile,
        CheckSyntax,
        CheckParameter,
        CheckRegion,
        Connect,
        Disconnect,
        Disassemble,
        MonitoringPrepare,
        MonitoringParseData,
        CheckJumpMark,
        CheckSymbol,
        CheckInitialValue,
        ClearBuffer,
        CompileScl,
        CreateSclToStlLineMapping,
        CreateStlAscii,
        RegisterScl,
        CheckCallParameterStruct,
        ByteOffsetOfLineAbsolute,
        ReadStationInfo,
        ReadSymbolInfo,
        Parse,
        Import,
        ImportDisconnect
    }
}
