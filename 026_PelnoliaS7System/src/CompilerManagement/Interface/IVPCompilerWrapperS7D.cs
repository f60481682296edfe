/*
 * Adds recompiling to the S7C contract: ReCompileInit takes two block supplier callbacks, and
 * ReCompileBlockV2 writes a block's text into a StringBuilder whose capacity the caller passes.
 */
using System.Text;
using Pelnolia.S7System.CompilerManagement.Arguments;

namespace Pelnolia.S7System.CompilerManagement.Interface
{
    public interface IVPCompilerWrapperS7D : IVPCompilerWrapperS7C
    {
        bool ReCompileInit(int instanceHandle, BlockSupplierDelegate callbackAwl, BlockSupplierDelegate callbackMc7);

        bool ReCompileBlockV2(int instanceHandle, byte blockTyp, ushort blockNumber, bool useProjectVarNames, 
            StringBuilder blockReturn, int blockReturnSizeByte, out int errorMessagesReturn);

        bool ReCompileExit(int instanceHandle);
    }
}
