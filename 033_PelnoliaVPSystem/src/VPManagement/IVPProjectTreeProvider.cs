using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Gives access to the items of the project tree view. TreeBusinessItems returns only business
    /// items such as devices and folders. TreeItems does a deep search and also returns UI tree
    /// nodes, so its result is typed as object.
    /// </summary>
    public interface IVPProjectTreeProvider
    {
        /// <summary>
        /// Gets the VPItems from the project tree view.
        /// Gets a evaluated list of tree item elements, which are IVPITem instances or 
        /// hierachy folder instances e.g ControllerFolderItem or catalog folder.
        /// All tree item entries like slots or any other instances are filtered
        /// and not in the list. Especially bus system entries are filtered.
        /// So e.g 'device' instances are only what you get,
        /// all the other object instances are not in the result list.
        /// </summary>
        /// <value>
        /// The tree business items.
        /// </value>
        IEnumerable<IVPItem> TreeBusinessItems { get; }

        /// <summary>
        /// Determines whether the item exists as child.
        /// </summary>
        /// <param name="itemUiOwner"><see cref="IVPItemUIOwner"/> which should be checked whether it is child.</param>
        /// <returns>
        ///   <c>true</c> if exist; otherwise, <c>false</c>.
        /// </returns>
        bool CheckItem(IVPItemUIOwner itemUiOwner);

        /// <summary>
        /// Eval all tree items like IVPItems ore UITreNodes.
        /// </summary>
        /// <param name="itemUiOwner"><see cref="IVPItemUIOwner"/> which should be evaluated, whether it is child.</param>
        /// <returns>All tree items found after a deep search.</returns>
        IEnumerable<object> TreeItems(IVPItemUIOwner itemUiOwner);
    }
}
