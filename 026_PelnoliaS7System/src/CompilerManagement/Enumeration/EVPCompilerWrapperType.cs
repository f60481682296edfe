/*
 * Wrapper kind returned by IVPCompilerWrapper.WrapperType, with Undefined as the zero default.
 */
namespace Pelnolia.S7System.CompilerManagement.Enumeration
{
    public enum EVPCompilerWrapperType
    {
        Undefined = 0,
        S7CompilerAwl = 1,
        S7Disassemble = 2,
        S7BlockStatus = 3,
        S7Import = 4,
        S7CompilerScl = 5
    }
}
