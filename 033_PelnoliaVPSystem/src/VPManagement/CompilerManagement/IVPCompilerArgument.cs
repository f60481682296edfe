namespace Pelnolia.VPSystem.VPManagement.CompilerManagement
{
    using Pelnolia.VPSystem.VPObjects;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    /// <summary>
    /// The interface of <see cref="IVPCompiler"/> parameter
    /// </summary>
    public interface IVPCompilerArgument
    {
        /// <summary>
        /// Error set during compilation; ErrorSource is the item it belongs to.
        /// </summary>
        IVPException Error { get; set; }

        IVPItem ErrorSource { get; }

        /// <summary>
        /// Saved Handel, optinal option 
        /// </summary>
        int ContextHandle { get; set; }
    }
}
