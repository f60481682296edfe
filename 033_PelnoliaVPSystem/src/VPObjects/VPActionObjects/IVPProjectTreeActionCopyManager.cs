namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Describes the copy actions.
    /// </summary>
    public interface IVPProjectTreeActionCopyManager
    {
        /// <summary>
        /// Copies to clipboard.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        ///   <c>true</c> if successful; otherwise <c>false</c>..
        /// </returns>
        Task<bool> CopyToClipboard(IVPTreeItem item);

        /// <summary>
        /// Copies the selected tree items to clipboard.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        /// <returns>
        ///   <c>true</c> if successful; otherwise <c>false</c>..
        /// </returns>
        Task<bool> CopyToClipboard(IList<IVPTreeItem> selectedItems);

        /// <summary>
        /// Copies to storage.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        /// <returns>
        ///   <c>true</c> if successful; otherwise <c>false</c>..
        /// </returns>
        Task<bool> CopyToStorage(IList<IVPTreeItem> selectedItems);

        /// <summary>
        /// Gets or sets the project tree action copy information local storage.
        /// </summary>
        IVPProjectTreeActionCopyInformation ProjectTreeActionCopyInformationLocalStorage { get; set; }
    }
}
