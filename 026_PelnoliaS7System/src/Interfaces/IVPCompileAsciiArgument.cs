using Pelnolia.VPSystem.VPManagement.CompilerManagement;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Compile arguments that carry ASCII source text. If the owner does not deliver ASCII code
    /// itself, the call is refused.
    /// </summary>
    public interface IVPCompileAsciiArgument : IVPCompilerCallArguments
    {
        /// <summary>
        /// Gets or sets the ascii source. This source will be compiled in case of call match. If the compiler owner does not provide
        /// automatic ascii code delivery, the compile call will be refused (a fallback delivery might be possible by specifying the askey code
        /// within the <see cref="IVPCompilerCallArguments.Source"/>).
        /// </summary>
        /// <value>The ascii source.</value>
        string AsciiSource { get; set; }
    }
}
