using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;

namespace EcViewModel.ItemVM
{
  /// <summary>
  /// Chooses which item to select after a list is rebuilt, based on the last user action.
  /// </summary>
  public class ListSelectionHelper
  {
    public enum ELastAction
    {
      [UsedImplicitly] EUnknown,
      EAddedItem,
      EMovedItem,
      EDeletedItem,
      EUpdatedItem
    }

    /// <summary>
    /// ToListSelectionItem gives the key used to match items between the old and new lists.
    /// </summary>
    public interface IItem
    {
      string ToListSelectionItem();
      void UpdateListSelectionItem(IItem item);
    }

    public ELastAction LastAction { get; set; }
    public object SelectedItem { get; set; }
    public bool SupportUpdateListSelection { get; set; }

    /// <summary>
    /// Returns false only when items were updated in place, meaning the caller should keep its list
    /// and selection; otherwise SelectedItem holds the item to select, possibly null.
    /// </summary>
    public bool Update(IEnumerable<IItem> src, IEnumerable<IItem> dst, IItem selectedItem)
    {
      SelectedItem = null;

      if (src == null)
        return true;

      List<IItem> srcItems = src.ToList();
      List<IItem> dstItems = dst.ToList();

      // Added an item: At the beginning we added an item and selected a new one
      // even if the old one is already selected
      if (LastAction == ELastAction.EAddedItem)
      {
        LastAction = ELastAction.EUnknown;

        // Find the new item and select it
        foreach (IItem dstItem in dstItems)
        {
          // The added item is the first new item whose key is missing from the old list; if none
          // is found the index fallback below is used.
          if (FindItem(srcItems, dstItem) == null)
          {
            SelectedItem = dstItem;
            return true;
          }
        }

        // We should never get here
      }

      // Moved an element in the list
      if (LastAction == ELastAction.EMovedItem)
      {
        LastAction = ELastAction.EUnknown;

        // With no selection, a move selects nothing.
        if (selectedItem == null) return true;
        IItem found = FindItem(dstItems, selectedItem);

        if (found != null)
        {
          SelectedItem = found;
          return true;
        }
      }

      // Update a collection that contains the same items but some of them have new state.
      // In this case where update items we don't want to reselect item on changed
      // because it breaks smooth list scrolling.
      if (SupportUpdateListSelection && LastAction == ELastAction.EUpdatedItem)
      {
        // We can use this mode only if number of items doesn't change
        if (srcItems.Count == dstItems.Count)
        {
          LastAction = ELastAction.EUnknown;

          for (int i = 0; i < srcItems.Count; i++)
            srcItems[i].UpdateListSelectionItem(dstItems[i]);

          return false;
        }
      }

      UpdateByIndex(srcItems, dstItems, selectedItem);
      return true;
    }

    private void UpdateByIndex(List<IItem> src, List<IItem> dst, IItem selectedItem)
    {
      SelectedItem = null;

      if (src == null)
      {
        LastAction = ELastAction.EUnknown;
        return;
      }

      // Keeps the selection at the same position; after a delete it moves one up, for example
      // removing the selected item at index 3 selects new index 2.
      int index = selectedItem == null ? -1 : src.IndexOf(selectedItem);

      // Deleted an item first
      if ((index != -1) && (LastAction == ELastAction.EDeletedItem))
        index--;

      if ((index != -1) && (index < dst.Count))
        SelectedItem = dst[index];

      // Select first item
      if ((SelectedItem == null) && (dst.Count > 0))
        SelectedItem = dst[0];

      LastAction = ELastAction.EUnknown;
    }

    private IItem FindItem(IEnumerable<IItem> src, IItem item)
    {
      string keyItem = item.ToListSelectionItem();

      foreach (var srcItem in src)
      {
        string keySrcItem = srcItem.ToListSelectionItem();
        if (keyItem.Equals(keySrcItem)) return srcItem;
      }

      return null;
    }

    /// <summary>
    /// Copies every readable source property to a same-named destination property with a
    /// non-private setter and compatible type, skipping names listed in ignored.
    /// </summary>
    public static void CopyItemProperties(IItem source, IItem destination, string[] ignored = null)
    {
      // Check all getter/setter pairs with the same name and type
      IEnumerable<Tuple<PropertyInfo, PropertyInfo>> propertyList =
        from srcProp in source.GetType().GetProperties()
        let targetProperty = destination.GetType().GetProperty(srcProp.Name)
        where srcProp.CanRead && targetProperty != null &&
          targetProperty.GetSetMethod(true) != null &&
          !targetProperty.GetSetMethod(true).IsPrivate &&
          targetProperty.PropertyType.IsAssignableFrom(srcProp.PropertyType)
        select new Tuple<PropertyInfo, PropertyInfo>(srcProp, targetProperty);

      foreach (var props in propertyList)
      {
        if ((ignored != null) && ignored.Any(p => p.Equals(props.Item1.Name))) continue;
        props.Item2.SetValue(destination, props.Item1.GetValue(source, null), null);
      }
    }
  }
}
