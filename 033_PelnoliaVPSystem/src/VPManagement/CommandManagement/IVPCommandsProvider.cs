namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for provide the contained commands
    /// </summary>
    public interface IVPCommandsProvider
    {
        /// <summary>
        /// Gets the parent command for all the map commands.
        /// example ProjectCommands -> MainCommand 
        /// </summary>
        /// <value>
        /// The parent command .
        /// </value>
        IVPCommand MainCommand { get; }

        /// <summary>
        /// Gets List of child command of a specified instance.
        /// example MainCommand ->  ProjectCommands
        /// </summary>
        /// <value>
        /// The child commands.
        /// </value>
        IVPCommands Commands { get; }
    }

}
