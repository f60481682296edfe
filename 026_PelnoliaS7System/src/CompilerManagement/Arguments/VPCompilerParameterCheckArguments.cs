/*
 * Arguments for checking a block call's parameters: the action is fixed to CheckParameter, and the
 * called block is kept alongside the calling block, which becomes Source, and the code line.
 */
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.CompilerManagement.Enumeration;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    /// <summary>
    /// Arguments:
    /// Syntaxüberprüfung für Methodenaufrufe
    /// </summary>
    public class VPCompilerParameterCheckArguments : VPCompilerSyntaxCheckArguments
    {
        public S7Block.S7Block CalledBlock { get; set; }

        public VPCompilerParameterCheckArguments(S7Block.S7Block block, S7Block.S7Block calledBlock, string codeLine)
            : base(block, EVPCompilerAction.CheckParameter, codeLine)
        {
            CalledBlock = calledBlock;
        }
    }
}
