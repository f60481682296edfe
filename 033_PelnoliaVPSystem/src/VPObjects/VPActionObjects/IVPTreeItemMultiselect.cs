namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for multiselect actions in the project tree for file based items.
    /// </summary>
    public interface IVPTreeItemMultiselect
    {
        /// <summary>
        /// Determines whether this instance can multiselect the specified  item.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        /// <returns>
        ///   <c>true</c> if this instance can multiselect the item; otherwise, <c>false</c>.
        /// </returns>
        bool CanMultiselectItem(IList<IVPTreeItem> selectedItems);
    }
}
