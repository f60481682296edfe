using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EcResources;
using Logger = EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    /// Helpers for syncing an editable list with a source list, moving entries, and comparing
    /// dictionaries or property sets.
    /// </summary>
    public class EcListHelper
    {
        /// <summary>
        /// Interface for items of an item list.
        /// </summary>
        public interface IItem
        {
            /// <summary>
            /// Returns the item as string.
            /// </summary>
            /// <returns></returns>
            string ToListItem();

            /// <summary>
            /// Returns the hash code.
            /// </summary>
            /// <returns></returns>
            int ToHashItem();
        }

        /// <summary>
        /// Interface for an item list.
        /// </summary>
        public interface IItemList
        {
            /// <summary>
            /// Returns the item at the specific position.
            /// </summary>
            /// <param name="idx"></param>
            /// <returns></returns>
            IItem Get(int idx);

            /// <summary>
            /// Returns the number of items in the list.
            /// </summary>
            /// <returns></returns>
            int Size();
        }

        /// <summary>
        /// Interface for an item list modifier.
        /// </summary>
        public interface IItemListModifier
        {
            /// <summary>
            /// Adds a new item to the list.
            /// </summary>
            /// <param name="items"></param>
            /// <param name="item"></param>
            /// <returns></returns>
            bool AddListItem(IItemList items, IItem item);

            /// <summary>
            /// Edits an item in the list.
            /// </summary>
            /// <param name="items"></param>
            /// <param name="item"></param>
            /// <returns></returns>
            bool EditListItem(IItem items, IItem item);

            /// <summary>
            /// Removes an item from the specified list.
            /// </summary>
            /// <param name="items"></param>
            /// <param name="item"></param>
            /// <returns></returns>
            bool RemoveListItem(IItemList items, IItem item);

            /// <summary>
            /// Check if two items are equal.
            /// </summary>
            /// <param name="src"></param>
            /// <param name="dst"></param>
            /// <returns></returns>
            bool EqualsListItem(IItem src, IItem dst);

            /// <summary>
            /// Updates the items in the destination list.
            /// </summary>
            /// <param name="src"></param>
            /// <param name="dst"></param>
            /// <returns></returns>
            bool UpdateListItems(IItem[] src, IItemList dst);
        }

        public static bool Update(IItemListModifier mod, IItemList src, IItemList dst)
        {
            bool modified;
            return Update(mod, src, dst, out modified);
        }

        /// <summary>
        /// Brings dst in line with src through mod: removes entries missing from src, adds new
        /// ones, edits changed ones, then reorders. Items are matched by their ToListItem string,
        /// not by reference. Returns false on a null argument or the first failing modifier call;
        /// modified reports whether any call changed dst.
        /// </summary>
        public static bool Update(IItemListModifier mod, IItemList src, 
            IItemList dst, out bool modified)
        {
            var srcAsList = (IItem[]) null;
            var dstAsList = (IItem[]) null;
            var srcItemToStrMap = (Dictionary<IItem, string>) null;
            var srcStrToItemMap = (Dictionary<string, IItem>) null;
            var dstItemToStrMap = (Dictionary<IItem, string>) null;
            var dstStrToItemMap = (Dictionary<string, IItem>) null;

            modified = false;

            // Validate parameter
            if (Logger.InternalError.AssertArgument(mod != null, 
                "EcListHelper.Update(): mod is null!")) return false;
            if (Logger.InternalError.AssertArgument(src != null, 
                "EcListHelper.Update(): src is null!")) return false;
            if (Logger.InternalError.AssertArgument(dst != null, 
                "EcListHelper.Update(): dst is null!")) return false;
            
            // Create arrays which really contains the items as list
            srcAsList = ItemListToArray(src);
            dstAsList = ItemListToArray(dst);

            // Check if both lists are empty -> nothing to do!
            if (srcAsList.Length == 0 && dstAsList.Length == 0) return true;

            // Check if both lists are similar -> nothing to do!
            if (srcAsList.Length == dstAsList.Length)
            {
                // Counts positions whose hashes match pairwise; only when every position matches
                // are the lists treated as identical and left untouched.
                var equals = srcAsList.Where((t, i) => t.ToHashItem() == dstAsList[i].ToHashItem()).Count();
                if (equals == srcAsList.Length) return true;
            }
            
            // Create item maps based on there string representations
            srcItemToStrMap = CreateItemMap(srcAsList);
            // Must run after the item-to-string map is built because it rewrites that map's
            // entries for duplicate strings.
            srcStrToItemMap = CreateItemMap(srcItemToStrMap);
            dstItemToStrMap = CreateItemMap(dstAsList);
            dstStrToItemMap = CreateItemMap(dstItemToStrMap);

            // 1st stage: Remove all items which are not part of source anymore
            foreach (var dstItem in dstAsList)
            {
                var itemStr = dstItemToStrMap[dstItem];
                if (!srcStrToItemMap.ContainsKey(itemStr))
                {
                    if (!mod.RemoveListItem(dst, dstItem))
                        return false; // Return if an error happened!
                    modified = true;
                }
            }

            // 2nd stage: Add all items which are not part of destination yet
            foreach (var src1 in srcAsList)
            {
                var itemStr = srcItemToStrMap[src1];
                if (!dstStrToItemMap.ContainsKey(itemStr))
                {
                    if (!mod.AddListItem(dst, src1))
                        return false; // Return if an error happened!
                    modified = true;
                }
            }

            // 3rd stage: Check the items
            // 3rd.1.a stage: Check if items are not equal, if so then edit elements
            foreach (var src1 in srcAsList)
            {
                var itemStr = srcItemToStrMap[src1];
                if (dstStrToItemMap.ContainsKey(itemStr))
                {
                    if (!mod.EqualsListItem(src1, dstStrToItemMap[itemStr]))
                    {
                        if (!mod.EditListItem(src1, dstStrToItemMap[itemStr]))
                            return false; // Return if an error happened!
                        modified = true;
                    }
                }
            } 

            // Refresh list
            dstAsList = ItemListToArray(dst);

            // 3rd.2 stage: Check if the order of elements has been changed
            if (!modified && (srcAsList.Length == dstAsList.Length))
            {
                // 3rd.2.a stage: Create helper structures
                var dstOrderMap = new Dictionary<string, int>();
                var items = (IItem[]) null;

                // 3rd.2.b stage: Create a lists of all elements including their order
                for (var i = 0; i < srcAsList.Length; i++)
                {
                    // Maps each source string to its position; e.g. source A,B,C gives A→0, B→1,
                    // C→2.
                    dstOrderMap.Add(srcItemToStrMap[srcAsList[i]], i);
                }

                // 3rd.2.c stage: Create a sorted "destination" list based on the "source"
                items = new IItem[srcAsList.Length];
                // Places each destination item at its source position; destination C,A,B becomes
                // A,B,C here.
                foreach (var dstItem in dstAsList)
                {
                    var itemStr = dstItemToStrMap[dstItem];
                    if (dstOrderMap.ContainsKey(itemStr))
                    {
                        var itemIdx = dstOrderMap[itemStr];
                        items[itemIdx] = dstItem;
                    }
                }

                // 3rd.2.d stage: Create list strings
                var builderSrc = items.Aggregate("", 
                    (current, dstItem) => current + dstItemToStrMap[dstItem] + ";");
                var builderDst = dstAsList.Aggregate("", 
                    (current, dstItem) => current + dstItemToStrMap[dstItem] + ";");

                // 3rd.2.e stage: Compare list strings for ordering
                if (!builderSrc.Equals(builderDst))
                {
                     // Passes the destination items rearranged into source order so the modifier
                     // can rewrite dst.
                     if (!mod.UpdateListItems(items, dst))
                         return false; // Return if an error happened!
                    modified = true;
                }
            }

            // Done status okay!
            return true;
        }

        private static Dictionary<IItem, string> CreateItemMap(IItem[] srcAsList)
        {
            return srcAsList.ToDictionary(s => s, s => s.ToListItem());
        }

        /// <summary>
        /// Builds the reverse lookup. Repeated strings get a suffix from their position in the
        /// duplicate list, e.g. a second and third "X" become "X_0" and "X_1", and the forward map
        /// is updated to the same key so lookups stay consistent.
        /// </summary>
        private static Dictionary<string, IItem> CreateItemMap(Dictionary<IItem, string> map1)
        {
            var duplicates = new List<IItem>();
            var srcItemToStrMap = map1;
            var dstStrToItemMap = new Dictionary<string, IItem>();

            foreach (var srcItem in srcItemToStrMap)
            {
                if (dstStrToItemMap.ContainsKey(srcItem.Value))
                {
                    duplicates.Add(srcItem.Key);
                }
                else
                {
                    dstStrToItemMap.Add(srcItem.Value, srcItem.Key);
                }
            }

            foreach (var duplicate in duplicates)
            {
                // IndexOf finds the first equal item, so this relies on the duplicate entries
                // being distinct by equality.
                var value = duplicate.ToListItem() + "_" + duplicates.IndexOf(duplicate);
                dstStrToItemMap.Add(value, duplicate);
                srcItemToStrMap[duplicate] = value;
            }

            return dstStrToItemMap;
        }

        public static IItem[] ItemListToArray(IItemList src)
        {
            // Validate parameter
            if (Logger.InternalError.AssertArgument(src != null, 
                "EcListHelper.ItemListToArray(): src is null!")) return null;
            
            // Size() is called again on each loop pass, so the list must not change size while it
            // is copied.
            var items = new IItem[src.Size()];

            for (var i = 0; i < src.Size(); i++)
            {
                items[i] = src.Get(i);
            }

            return items;
        }

        public static IItem FindItem(IItemList src, IItem item)
        {
            // Validate parameter
            if (Logger.InternalError.AssertArgument(src != null, 
                "EcListHelper.FindItem(): src is null!")) return null;
            if (Logger.InternalError.AssertArgument(item != null, 
                "EcListHelper.FindItem(): item is null!")) return null;

            return FindItem(src, item.ToListItem());
        }

        /// <summary>
        /// Linear search returning the first item whose list string equals itemStr, or null when
        /// none matches.
        /// </summary>
        public static IItem FindItem(IItemList src, string itemStr)
        {
            // Validate parameter
            if (Logger.InternalError.AssertArgument(src != null, 
                "EcListHelper.FindItem(): src is null!")) return null;
            if (Logger.InternalError.AssertArgument(itemStr != null, 
                "EcListHelper.FindItem(): itemStr is null!")) return null;

            for (var i = 0; i < src.Size(); i++)
            {
                var item = src.Get(i);
                if (itemStr.Equals(item.ToListItem()))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks whether item can move one step up (-1) or down (+1). When it can, the item and
        /// its neighbour are appended to movedItems, which must therefore accept additions.
        /// </summary>
        public static bool CanMoveItem(IList items, object item, int step, IList movedItems = null)
        {
            // Validate parameter
            if (Logger.InternalError.AssertListArgument(items, 
                "EcListHelper.CanMoveItem(): items is null!")) return false;
            if (Logger.InternalError.AssertArgument(item != null, 
                "EcListHelper.CanMoveItem(): item is null!")) return false;
            if (Logger.InternalError.AssertArgument(((step == -1) || (step == 1)), 
                "EcListHelper.CanMoveItem(): step is invalid!")) return false;
            if (Logger.InternalError.AssertArgument(((movedItems == null) || 
                    (!movedItems.IsFixedSize && !movedItems.IsReadOnly)),
                "EcListHelper.CanMoveItem(): movedItems is invalid!")) return false;
   
            var index = items.IndexOf(item);
            // Rejects an item not in the list and moves past either end, e.g. index 0 with step
            // -1.
            if ((index == -1) || ((index + step) < 0) || (items.Count <= (index + step)))
            {
                return false;
            }

            if ((index + step >= 0) && (index + step < items.Count))
            {
                if (movedItems != null)
                {
                    movedItems.Add(items[index]);
                    movedItems.Add(items[index + step]);
                }
                return true;
            }

            return false;
        }
        
        public static bool MoveItem(IList items, object item, int step)
        {
            // Validate parameter
            if (Logger.InternalError.AssertListArgument(items, 
                "EListHelper.MoveItem(): items is null!")) return false;
            if (Logger.InternalError.AssertArgument(item != null, 
                "EListHelper.MoveItem(): item is null!")) return false;
            if (Logger.InternalError.AssertArgument(((step == -1) || (step == 1)), 
                "EcListHelper.MoveItem(): step is invalid!")) return false;
            
            var index = items.IndexOf(item);

            if ((index == -1) || ((index + step) < 0) || (items.Count <= (index + step)))
            {
                return false;
            }

            // Swaps the item with its neighbour; only the first occurrence found by IndexOf is
            // moved.
            items[index] = items[index + step];
            items[index + step] = item;

            return true;
        }

        /// <summary>
        /// True when the maps differ in size, keys or values; equal counts plus every inMap key
        /// matching proves equality. Values are compared with Equals, so a null value in outMap
        /// throws.
        /// </summary>
        public static bool StringDictionaryChanged(Dictionary<string, string> inMap, 
            Dictionary<string, string> outMap)
        {
            // Validate parameter
            if (Logger.InternalError.AssertListArgument(inMap, 
                "EcListHelper.StringDictionaryChanged(): inMap is null!")) return false;
            if (Logger.InternalError.AssertListArgument(outMap, 
                "EcListHelper.StringDictionaryChanged(): outMap is null!")) return false;

            // Check if size is different
            if (inMap.Count != outMap.Count)
            {
                return true;
            }

            // Check if keys differs
            foreach (var key in inMap.Keys)
            {
                if (!outMap.ContainsKey(key))
                {
                    return true;
                }
                if (!outMap[key].Equals(inMap[key]))
                {
                    return true;
                }
            }

            // Did not change
            return false;
        }

        /// <summary>
        /// Replaces outMap's content with inMap's only when they differ in either direction,
        /// returning true in that case and false when already equal.
        /// </summary>
        public static bool CopyStringDictionary(Dictionary<string, string> inMap, 
            Dictionary<string, string> outMap)
        {
            // Validate parameter
            if (Logger.InternalError.AssertListArgument(inMap, 
                "EcListHelper.CopyStringDictionary(): inMap is null!")) return false;
            if (Logger.InternalError.AssertListArgument(outMap, 
                "EcListHelper.CopyStringDictionary(): outMap is null!")) return false;

            // Assume the maps are not equal
            var notEqual = false;

            // Check if keys differs
            foreach (var key in inMap.Keys)
            {
                if (!outMap.ContainsKey(key))
                {
                    notEqual = true;
                    break;
                }
                if (!outMap[key].Equals(inMap[key]))
                {
                    notEqual = true;
                    break;
                }
            }

            // Check if keys differs in other dictionary
            if (!notEqual)
            {
                foreach (var key in outMap.Keys)
                {
                    if (!inMap.ContainsKey(key))
                    {
                        notEqual = true;
                        break;
                    }
                    if (!inMap[key].Equals(outMap[key]))
                    {
                        notEqual = true;
                        break;
                    }
                }
            }

            // Check if not equal
            if (notEqual)
            {
                 // Do a deep clone
                outMap.Clear();
                foreach (var key in inMap.Keys)
                {
                    outMap.Add(key, inMap[key]);
                }
                
                // Return true
                return true;
            }
      
            // Maps are equal
            return false;
        }

        /// <summary>
        /// Null and empty lists count as the same, so null against an empty list is unchanged.
        /// Otherwise compares positionally through PropertiesEquals.
        /// </summary>
        public static bool PropertiesListChanged(IList entry1, IList entry2, string ignored = null)
        {
            // Check if lists are null or empty
            if (entry1 != null && entry1.Count == 0)
            {
                entry1 = null;
            }
            if (entry2 != null && entry2.Count == 0)
            {
                entry2 = null;
            }

            // Quick checks
            if (entry1 == null && entry2 == null)
                return false;
            if (entry1 == null)
                return true;
            if (entry2 == null)
                return true;

            // Check lists counts
            if (entry1.Count != entry2.Count)
            {
                return true;
            }

            // Check specific items
            for (var i = 0; i < entry1.Count; i++)
            {
                var item1 = entry1[i];
                var item2 = entry2[i];

                // Check items
                if (!PropertiesEquals(item1, item2, ignored))
                {
                    return true;
                }
            }

            // Lists doesn't change
            return false;
        }

        /// <summary>
        /// Compares the public properties of obj1's type by name against obj2; ignored is a
        /// comma-separated list of property names to skip. Properties missing on obj2 are skipped,
        /// nested lists are compared element by element, and other values by hash code only, so
        /// equal hashes count as equal.
        /// </summary>
        public static bool PropertiesEquals(object obj1, object obj2, string ignored = null)
        {
            // Validate parameter
            if (Logger.InternalError.AssertArgument(obj1 != null,
                "EcListHelper.PropertiesEquals: obj1 is null!")) return false;
            if (Logger.InternalError.AssertArgument(obj2 != null,
                "EcListHelper.PropertiesEquals: obj2 is null!")) return false;
            
            var type = obj1.GetType();
            var props = type.GetProperties();

            // Check if no properties exist; a string's only plain property is its length, so
            // strings are compared the same way
            if (props.Length == 0 || obj1 is string)
            {
                // Compare by hash codes
                return obj1.GetHashCode() == obj2.GetHashCode();
            }

            // Compare all properties
            var ignoredProps = (!String.IsNullOrEmpty(ignored)) ? ignored.Split(',') : null;
            foreach (var property in props)
            {
                // Check if a certain property should be ignored
                if ((ignoredProps != null) && ignoredProps.Any(p => p.Equals(property.Name)))
                {
                    // Ignore property
                    continue;
                }

                // Determine values from both property
                var prop1 = type.GetProperty(property.Name);
                var prop2 = obj2.GetType().GetProperty(property.Name);
                if (prop1 == null || prop2 == null ||
                    prop1.GetIndexParameters().Length > 0 || prop2.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                var val1 = prop1.GetValue(obj1, null);
                var val2 = prop2.GetValue(obj2, null);

                // Check if properties doesn't exist
                if (val1 == null && val2 == null)
                {
                    continue;
                }

                // Quick checks
                if (val1 == null || val2 == null)
                {
                    return false;
                }

                // Check if they are a lists
                var list1 = val1 as IList;
                var list2 = val2 as IList;

                // Are a lists?
                if (list1 != null && list2 != null)
                {
                    // The ignore list is not passed on, so nested items compare all their
                    // properties.
                    if (EcListHelper.PropertiesListChanged(list1, list2))
                    {
                        return false;
                    }
                }
                else if (val1.GetHashCode() != val2.GetHashCode())
                {
                    return false;
                }
            }

            // Both are equal
            return true;
        }
    }
}
