/*
 * Extends the compiler manager with block lookup by block type and instance number, for either a
 * calling compiler or a compiler owner, and maps a compiler to its owner. Calls can be made
 * synchronously or asynchronously.
 */
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using System.Threading.Tasks;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPCompilerManagerS7System : IVPCompilerManager
    {
        byte[] GetBlockBinary(IVPCompiler caller, EVPBlockTypes blockType, int blockinstance);
        S7Block.S7Block GetBlock(IVPCompiler caller, EVPBlockTypes blockType, int blockinstance);
        S7Block.S7Block GetBlock(IVPS7CompilerOwner owner, EVPBlockTypes blockType, int blockinstance);
        /// <summary>
        /// Looks up a block from a code line; createWhenNotExists defaults to true when omitted.
        /// </summary>
        S7Block.S7Block GetBlock(IVPS7CompilerOwner owner, string codeLine, bool createWhenNotExists = true);
        IVPS7CompilerOwner GetCompilerOwner(IVPCompiler caller);
        bool Call(IVPCompilerCallArguments arg);
        Task<bool> CallAsync(IVPCompilerCallArguments arg);
    }
}
