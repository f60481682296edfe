namespace Pelnolia.VPSystem.VPManagement.CompilerManagement
{
    using System;
    using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
    using Pelnolia.VPSystem.VPObjects;

    public interface IVPCompilerManager
    {
        /// <summary>
        /// Gets or sets the identifier of the <see cref="IVPCompilerManager"/>
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid Id { get; set; }

        /// <summary>
        /// Determines whether the specified owner is registered.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <returns></returns>
        bool IsRegistered(VPItem owner);

        /// <summary>
        /// Registers the specified owner.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <returns></returns>
        bool Register(VPItem owner);
        /// <summary>
        /// Registers the owner together with a library configuration node.
        /// </summary>
        bool Register(VPItem owner, IVPConfigurationNode libary);

        /// <summary>
        /// Unregisters the specified owner.
        /// </summary>
        /// <param name="project">The owner.</param>
        /// <returns></returns>
        bool Unregister(VPItem project);

        /// <summary>
        /// Gets the <see cref="IVPCompiler"/> with the specified type.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="type">The type id.</param>
        /// <returns>compiler or null</returns>
        IVPCompiler GetCompileControllerByType(VPItem owner, int type);
    }
}
