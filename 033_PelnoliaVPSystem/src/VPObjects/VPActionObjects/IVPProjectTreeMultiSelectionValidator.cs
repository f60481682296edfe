namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Collections.Generic;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Interface for validation multiselect in the project tree.
    /// </summary>
    public interface IVPProjectTreeMultiSelectionValidator
    {
        /// <summary>
        /// Validates the multi selection.
        /// </summary>
        /// <param name="selectedTreeItems">The selected tree items.</param>
        /// <param name="treeItem">The tree item.</param>
        /// <returns>Returns the verification status.</returns>
        EVPProjectTreeMultiSelectionVerification ValidateMultiSelection(IList<IVPTreeItem> selectedTreeItems, IVPTreeItem treeItem);

        /// <summary>
        /// Gets the elements which are a child of elements with sub items.
        /// </summary>
        /// <param name="selectedItems">The selected tree items.</param>
        /// <param name="itemsToTestForSelectedItems">The items to test for selected items.</param>
        /// <param name="itemsWhichAreAChildOfAHigherElement">The tree items which are a child of a higher element and therefore should be skipped.</param>
        void GetElementsWhichAreAChildOfElementsWithSubItems(
            IList<IVPTreeItem> selectedItems,
            IList<IVPTreeItem> itemsToTestForSelectedItems,
            IList<IVPTreeItem> itemsWhichAreAChildOfAHigherElement);
    }
}
