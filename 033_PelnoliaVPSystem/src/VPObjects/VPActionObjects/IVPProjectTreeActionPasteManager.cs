namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Interface which supports handling the paste to the project tree.
    /// </summary>
    public interface IVPProjectTreeActionPasteManager
    {
        /// <summary>
        /// Gets or sets a value indicating whether to show the paste bulk operation.
        /// </summary>
        bool ShowPasteBulkOperationOptionForCodeUnits { get; set; }

        /// <summary>
        /// Gets the bulk option.
        /// </summary>
        EVPProjectTreeActionPasteBulkOperationOption TreeActionPasteBulkOperationOptionForCodeUnits { get; set; }

        /// <summary>
        /// Gets or sets the bulk option of system blocks.
        /// </summary>
        EVPProjectTreeActionPasteBulkOperationOption TreeActionPasteBulkOperationOptionForSystemBlocks { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the paste bulk operation.
        /// </summary>
        bool ShowPasteBulkOperationOptionForSystemBlocks { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the DIs should be pasted as well.
        /// </summary>
        bool ShouldPasteDIs { get; set; }

        /// <summary>
        /// Gets the xml which represents the item data objects.
        /// </summary>        
        /// <returns>Returns the interface.</returns>
        IVPProjectTreeActionInformation GetItemDataObjectsFromClipboard();

        /// <summary>
        /// Gets the xml which represents the item data objects.
        /// </summary>
        /// <returns>Returns the interface.</returns>
        IVPProjectTreeActionInformation GetItemDataObjectsFromLocalStorage();

        /// <summary>
        /// Gets the project tree action copy manager.
        /// </summary>
        IVPProjectTreeActionCopyManager ProjectTreeActionCopyManager { get; }
    }
}
