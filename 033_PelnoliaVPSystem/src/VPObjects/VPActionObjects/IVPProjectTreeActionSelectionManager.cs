namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface which supports the selection of items in the project tree, multiselect, etc.
    /// </summary>
    public interface IVPProjectTreeActionSelectionManager
    {
        /// <summary>
        /// Adds the specified tree items which are supporting multiselect to a list.
        /// </summary>
        /// <param name="treeItems">The selected tree items.</param>
        void AddTreeItemToMultiSelection(IList<IVPTreeItem> treeItems);    

        /// <summary>
        /// Selects the tree item.
        /// </summary>
        /// <param name="treeItem">The selected tree item.</param>
        void SelectTreeItem(IVPTreeItem treeItem);

        /// <summary>
        /// Clears the selection from the project tree.
        /// </summary>
        void ClearProjectTreeSelection();
    }
}
