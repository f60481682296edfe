namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for a container for commands
    /// </summary>
    public interface IVPCommandGroup : IVPCommand
    {
        /// <summary>
        /// Gets the <see cref="IVPCommand"/> with the specified identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        IVPCommand this[EVPSystemCommandIdentifier identifier] { get; }

        /// <summary>
        /// Gets the <see cref="IVPCommand"/> with the specified identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        IVPCommand this[int identifier] { get; }

        /// <summary>
        /// Gets the commands of the group
        /// </summary>
        /// <value>
        /// The collection of the commands.
        /// </value>
        IVPCommands Commands { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has commands.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has commands; otherwise, <c>false</c>.
        /// </value>
        bool HasCommands { get; }

        /// <summary>
        /// Holds the group type used by IVPCommandManager.GetCommandGroup to find this group.
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// When set, at most one command of the group is meant to be checked at a time.
        /// </summary>
        bool IsSingleCheckGroup { get; set; }

        bool IsInitialGroup { get; }

        bool HasMainQuickCommands { get; }
        IEnumerable<IVPCommand> MainMenuCommands { get; }
        IEnumerable<IVPCommand> MainQuickCommands { get; }
        bool HasProjectToolbarCommands { get; }
        IEnumerable<IVPCommand> ProjectToolbarCommands { get; }
        bool HasCatalogToolbarCommands { get; }
        IEnumerable<IVPCommand> CatalogToolbarCommands { get; }
        bool HasQuickCommands { get; }
        IEnumerable<IVPCommand> QuickCommands { get; }

        /// <summary>
        /// The commands of the group that are bound to routed input handling.
        /// </summary>
        IEnumerable<IVPCommand> RoutedCommands { get; }
    }
}
