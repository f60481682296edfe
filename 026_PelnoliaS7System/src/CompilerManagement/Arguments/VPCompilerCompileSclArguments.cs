/*
 * Arguments for an SCL compile request. They reuse the shared compile arguments with false as the
 * second value, switch the action to CompileScl, and carry the SCL text in AsciiSource.
 */
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    public class VPCompilerCompileSclArguments : VPCompilerCompileArguments, IVPCompileAsciiArgument
    {
        public string AsciiSource { get; set; }

        public VPCompilerCompileSclArguments(S7Block.S7Block block)
            : base(block, false)
        {
            Action = EVPCompilerAction.CompileScl;
        }
    }
}
