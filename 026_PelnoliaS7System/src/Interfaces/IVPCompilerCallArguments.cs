using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Identifies the block to compile and the action to perform, and collects the errors the
    /// compiler reports.
    /// </summary>
    public interface IVPCompilerCallArguments : IVPCompilerArgument
    {
        /// <summary>
        /// Gets the block which is the source of the compile call.
        /// </summary>
        S7Block.S7Block Source { get; }

        /// <summary>
        /// Gets the compiler action to process.
        /// </summary>
        EVPCompilerAction Action { get; }

        /// <summary>
        /// Gets the errors reported by the compiler.
        /// </summary>
        VPCompilerErrorList CompilerErrors { get; }
    }
}
