/*
 * Native-callable cdecl callback that takes a block type and number and returns a bool.
 */
using System.Runtime.InteropServices;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate bool BlockSupplierDelegate(byte blockTyp, ushort blockNumber);
}
