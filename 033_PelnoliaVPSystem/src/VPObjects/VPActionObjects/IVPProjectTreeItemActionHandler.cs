namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for copy, paste and delete items from the project tree.
    /// </summary>
    public interface IVPProjectTreeItemActionHandler
    {
        /// <summary>
        /// Determines whether the tree item can be copy to clipboard.
        /// </summary>
        /// <param name="treeItem">The tree item.</param>
        /// <returns>
        ///   <c>true</c> if [can node be copied to clipboard] [the specified tree item]; otherwise, <c>false</c>.
        /// </returns>
        bool CanNodeBeCopiedToClipboard(IVPTreeItem treeItem);

        /// <summary>
        /// Pastes a node from clipboard.
        /// </summary>
        /// <param name="treeItem">The tree item.</param>
        void PasteNodeFromClipboard(IVPTreeItem treeItem);

        /// <summary>
        /// Determines whether [can node be opened] [the specified tree item].
        /// </summary>
        /// <param name="treeItem">The tree item.</param>
        /// <returns>
        ///   <c>true</c> if [can node be opened] [the specified tree item]; otherwise, <c>false</c>.
        /// </returns>
        bool CanNodeBeOpened(IVPTreeItem treeItem);

        /// <summary>
        /// Opens a node.
        /// </summary>
        /// <param name="treeItem">The tree item.</param>
        void OpenNode(IVPTreeItem treeItem);

        /// <summary>
        /// Opens multiple nodes.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        /// <returns>
        ///   <c>true</c> if successful; otherwise <c>false</c>..
        /// </returns>
        bool OpenNodes(IList<IVPTreeItem> selectedItems);

        /// <summary>
        /// Determines whether [can node be pasted from clipboard] [the specified tree item].
        /// </summary>
        /// <param name="treeItem">The tree item.</param>
        /// <returns>
        ///   <c>true</c> if [can node be pasted from clipboard] [the specified tree item]; otherwise, <c>false</c>.
        /// </returns>
        bool CanNodeBePastedFromClipboard(IVPTreeItem treeItem);        

        /// <summary>
        /// Determines whether [can node delete] [the specified tree item].
        /// </summary>
        /// <param name="treeItem">The tree item.</param>
        /// <returns>
        ///   <c>true</c> if [can node delete] [the specified tree item]; otherwise, <c>false</c>.
        /// </returns>
        bool CanNodeDelete(IVPTreeItem treeItem);

        /// <summary>
        /// Deletes the node.
        /// </summary>
        /// <param name="treeItem">The tree item.</param>
        /// <param name="projectTreeActionDeleteArguments">The project tree action delete arguments.</param>
        void DeleteNode(IVPTreeItem treeItem, IVPProjectTreeActionDeleteArguments projectTreeActionDeleteArguments);

        /// <summary>
        /// Deletes multiple nodes.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        /// <returns>
        ///   <c>true</c> if successful; otherwise <c>false</c>.
        /// </returns>
        bool DeleteNodes(IList<IVPTreeItem> selectedItems);

        /// <summary>
        /// Copies the nodes to clipboard.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        /// <returns><c>true</c> if successful; otherwise <c>false</c>.</returns>
        bool CopyNodesToClipboard(IList<IVPTreeItem> selectedItems);
    }
}
