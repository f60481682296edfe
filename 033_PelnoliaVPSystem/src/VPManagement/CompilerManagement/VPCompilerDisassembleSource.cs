/*
 * Carries one disassembly job: the raw binary block with its type and number, the target instance
 * to fill, an overwrite flag and any resulting error.
 */
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement.CompilerManagement
{
    public class VPCompilerDisassembleSource<TType> where TType : IVPDisassembleTarget
    {
        public byte[] BinaryCache { get; set; }
        public byte BlockType { get; set; }
        public ushort BlockNumber { get; set; }

        public TType DisassembleInstance { get; set; }
        public bool IsOverwrite { get; set; }

        public IVPException Error { get; set; }
    }
}
