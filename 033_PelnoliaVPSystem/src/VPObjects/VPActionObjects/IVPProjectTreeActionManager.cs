namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Collections.ObjectModel;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Interface for copy, paste and manager the actions in the project tree that is visible for the user.
    /// </summary>
    public interface IVPProjectTreeActionManager
    {
        /// <summary>
        /// Gets the selected tree items.
        /// </summary>
        ObservableCollection<IVPTreeItem> SelectedTreeItems { get; }

        /// <summary>
        /// Gets the project tree action manager command provider.
        /// </summary>
        IVPProjectTreeActionManagerCommandProvider ProjectTreeActionManagerCommandProvider { get; }

        /// <summary>
        /// Gets the project tree action copy manager.
        /// </summary>
        IVPProjectTreeActionCopyManager ProjectTreeActionCopyManager { get; }

        /// <summary>
        /// Gets the project tree action paste manager.
        /// </summary>
        IVPProjectTreeActionPasteManager ProjectTreeActionPasteManager { get; }

        /// <summary>
        /// Gets the project tree action selection manager.
        /// </summary>
        IVPProjectTreeActionSelectionManager ProjectTreeActionSelectionManager { get; }

        /// <summary>
        /// Gets the multi selection validator.
        /// </summary>
        IVPProjectTreeMultiSelectionValidator ProjectTreeMultiSelectionValidator { get; }        
    }
}
