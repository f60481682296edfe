/*
 * Decides whether a tree item may join the current multi-selection, and finds selected items that
 * sit under other items. ValidateMultiSelection checks in order: a missing item, an empty
 * selection, an owner without multi-select support, a duplicate, a CPU-device comparison against
 * the first selected item, and the owner's own CanMultiselectItem verdict. Any exception is logged
 * and reported as Error. The CPU comparison walks each element's owner chain up to the nearest CPU
 * device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    public class VPProjectTreeMultiSelectionValidator : IVPProjectTreeMultiSelectionValidator
    {
        public EVPProjectTreeMultiSelectionVerification ValidateMultiSelection(IList<IVPTreeItem> selectedTreeItems, IVPTreeItem treeItem)
        {
            try
            {
                // Checked first, so a null target gives Error even when the selection is empty.
                if (treeItem == null)
                {
                    return EVPProjectTreeMultiSelectionVerification.Error;
                }

                // A null list throws here and the catch turns it into Error; an empty list gives
                // Startup.
                if (selectedTreeItems.Any())
                {
                    if (treeItem.ItemUI != null)
                    {
                        if (treeItem.ItemUI.ItemUIOwner is IVPTreeItemMultiselect possibleSelectableItem)
                        {
                            if (!selectedTreeItems.Contains(treeItem))
                            {
                                // Only the first selected item is compared; the helper returns
                                // true when both resolve to the same CPU object, and false leads
                                // to DifferentS7Project.
                                if (!HasDifferentS7Projects(selectedTreeItems.FirstOrDefault(), treeItem))
                                {
                                    return EVPProjectTreeMultiSelectionVerification.DifferentS7Project;
                                }

                                // The owner's CanMultiselectItem receives the whole current
                                // selection.
                                return possibleSelectableItem.CanMultiselectItem(selectedTreeItems) ? EVPProjectTreeMultiSelectionVerification.Ok : EVPProjectTreeMultiSelectionVerification.IllegalCombination;
                            }
                            return EVPProjectTreeMultiSelectionVerification.AlreadyAdded;
                        }
                    }
                    return EVPProjectTreeMultiSelectionVerification.Error;
                }
                return EVPProjectTreeMultiSelectionVerification.Startup;
            }
            catch (Exception error)
            {
                VPLoggingFunctions.Error(this, $"Error during multi selection validation:{error}");
                return EVPProjectTreeMultiSelectionVerification.Error;
            }
        }

        private bool HasDifferentS7Projects(IVPTreeItem selectedItem, IVPTreeItem targetItem)
        {
            // True only when both owners are IVPElement and GetCpuDeviceOwner yields the same
            // reference for both; two elements with no CPU ancestor both give null and also count
            // as equal. Any non-element owner gives false.
            if (selectedItem?.ItemUI?.ItemUIOwner is IVPElement selectedElement)
            {
                if (targetItem?.ItemUI?.ItemUIOwner is IVPElement targetElement)
                {
                    var selectedCpu = GetCpuDeviceOwner(selectedElement);
                    var targetCpu = GetCpuDeviceOwner(targetElement);

                    if (ReferenceEquals(selectedCpu, targetCpu))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private IVPCpuDevice GetCpuDeviceOwner(IVPElement owner)
        {
            if (owner == null)
            {
                return null;
            }

            // The search starts at the element's owner, so the element itself is never returned
            // even if it is a CPU device.
            var tmpOwner = ((IVPItem)owner).ItemOwner;

            // Stops at a CPU device, at null, or at an item that reports itself as its own owner,
            // which keeps a self-owned root from looping forever. Returns null when no CPU device
            // is found.
            while (tmpOwner != null && !(tmpOwner is IVPCpuDevice) && !tmpOwner.Equals(tmpOwner.ItemOwner))
            {
                tmpOwner = tmpOwner.ItemOwner;
            }

            return tmpOwner as IVPCpuDevice;
        }

        public void GetElementsWhichAreAChildOfElementsWithSubItems(IList<IVPTreeItem> selectedItems, IList<IVPTreeItem> itemsToTestForSelectedItems, IList<IVPTreeItem> itemsWhichAreAChildOfAHigherElement)
        {
            // Results go into the caller's list. Example: selected {B, C}, test [A] with A's
            // children [B, D] and D's children [C]: B is added, the recursion runs on [D] with
            // [C], C is added, giving [B, C].
            foreach (IVPTreeItem testTreeItem in itemsToTestForSelectedItems.Where(x => x.TreeItems.Any()).ToList())
            {
                foreach (IVPTreeItem selectedItem in selectedItems)
                {
                    if (testTreeItem.TreeItems.Contains(selectedItem))
                    {
                        itemsWhichAreAChildOfAHigherElement.Add(selectedItem);
                    }
                }
                var tmpTreeItemWithSubItems = (testTreeItem.TreeItems.OfType<IVPTreeItem>().Where(x => x.TreeItems.Any())).ToList();
                if (tmpTreeItemWithSubItems.Any())
                {
                    // Only selected items not yet collected are passed down, and only children
                    // that are IVPTreeItem with children of their own are descended into.
                    GetElementsWhichAreAChildOfElementsWithSubItems(selectedItems.Except(itemsWhichAreAChildOfAHigherElement).ToList(), tmpTreeItemWithSubItems, itemsWhichAreAChildOfAHigherElement);
                }
            }
        }
    }
}
