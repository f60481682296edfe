using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Describes the target of a compile call. Set Error to a helpful message when the call fails.
    /// </summary>
    public interface IVPCompilerTargetArguments
    {
        /// <summary>
        /// Gets or sets the exception. In case if the argument is changed, the value can be changed to specify a helpful error message for the failed compile call.
        /// </summary>
        /// <value>The exception.</value>
        IVPException Error { get; set; }

        /// <summary>
        /// Gets the compiler owner. For example a cpu device or the project.
        /// </summary>
        /// <value>The compiler owner.</value>
        VPItem CompilerOwner { get; }

        /// <summary>
        /// Gets the type of the targeted compiler which will be used for compilation.
        /// </summary>
        /// <value>The type of the compiler.</value>
        EVPS7CompilerType CompilerType { get; }
    }
}
