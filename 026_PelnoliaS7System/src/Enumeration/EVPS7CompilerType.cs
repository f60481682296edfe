/*
 * Compiler kinds grouped by value range: compilers from 0x01, disassembly from 0x1000, monitoring
 * at 0x2000, import from 0x3000, and two user-defined groups at 0x0100 and 0x0200; within each
 * group the low part counts up per variant.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPS7CompilerType
    {
        // compiler
        Awl = 0x01,
        Sdb = 0x02,
        Scl = 0x03,
        Cfc = 0x04,

        // disassemble
        Disassemble = 0x1000,
        DisassembleAwl = 0x1001,
        DisassembleSdb = 0x1002,

        // monitoring
        Monitoring = 0x2000,

        // import
        SimaticImport = 0x3000,
        LibraryImport = 0x3001,

        // user defined
        Userdefined1 = 0x0100,
        Userdefined2 = 0x0101,
        Userdefined3 = 0x0102,
        Userdefined4 = 0x0103,

        // user defined
        Userdefined5 = 0x0200,
        Userdefined6 = 0x0201,
        Userdefined7 = 0x0202,
        Userdefined8 = 0x0203
    }
}
