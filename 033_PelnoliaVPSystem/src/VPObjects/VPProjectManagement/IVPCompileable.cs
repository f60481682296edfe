namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
    /// <summary>
    /// Represents the interface to compile all class impementations defined in the VpObjects namespace
    /// </summary>
    public interface IVPCompileable
	{
		/// <summary>
		/// Returns the ctx area for the item
		/// </summary>
		EVPCompilerArea ContextArea { get; }

        /// <summary>
        /// Compiles the instancec
        /// </summary>
        /// <returns>true if no error otherwise false</returns>
        bool Compile(bool isRecompile);

        /// <summary>
        /// Is called before a instance (inherited Idevice) is compiled.
        /// </summary>
        bool OnBeforeCompile(bool isRecompile);

        /// <summary>
        /// Is called after a instance (inherited Idevice) is compiled.
        /// </summary>
        bool OnAfterCompile(bool isRecompile);
	}
}
