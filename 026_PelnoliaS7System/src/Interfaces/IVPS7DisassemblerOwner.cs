using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Owner that supplies raw block binaries to the disassembler.
    /// </summary>
    public interface IVPS7DisassemblerOwner : IVPCompileManagerOwner, IVPCompilerOwner
    {
        /// <summary>
        /// Gets the block binary.
        /// </summary>
        /// <param name="blockType">Type of the block.</param>
        /// <param name="blockinstance">The block instance.</param>
        /// <returns>
        /// blockcode as byteArray
        /// </returns>
        byte[] GetBlockBinary(EVPBlockTypes blockType, int blockinstance);
    }
}
