/*
 * Expands the slot and subslot ranges declared on module and submodule references into flat lists
 * of (slot number, item) pairs, the default entries. Each range is walked inclusively, adding one
 * entry per number, and flags on the referenced item record how it was placed. For submodules,
 * fixed placements take precedence over used ones and both over allowed ones, and the result is
 * sorted by subslot number; module entries keep insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public static class VPGsdmlParserHelper
    {
        /// <summary>
        /// Within one reference a subslot number gets at most one entry: fixed numbers first, then
        /// used numbers not fixed, then allowed numbers neither fixed nor used. Example: fixed
        /// 1..1, used 1..3 and allowed 1..5 give subslot 1 as fixed, 2 and 3 as used, and 4 and 5
        /// as allowed. Duplicates coming from different references are all kept.
        /// </summary>
        public static List<Tuple<int, VPSubModuleItem>> CreateDefaultSubModuleEntries(List<VPSubModuleItemRef> subModuleItemRefs)
        {
            List<Tuple<int, VPSubModuleItem>> defaultSubModuleItems = new List<Tuple<int, VPSubModuleItem>>();
            foreach (VPSubModuleItemRef item in subModuleItemRefs)
            {
                List<ulong> fixedInsubSlots = new List<ulong>();
                List<ulong> usedInSubslots = new List<ulong>();
                // Only Ranges is checked for null; FixedInSubSlots, UsedInSubSlots and
                // AllowedInSubSlots themselves must be non-null, as must the list passed in.
                if (item.FixedInSubSlots.Ranges != null && item.FixedInSubSlots.Ranges.Any())
                {
                    foreach (var range in item.FixedInSubSlots.Ranges)
                    {
                        for (ulong i = range.Item1; i <= range.Item2; i++)
                        {
                            // The flags are written inside the loop, so a category whose ranges
                            // add no entries leaves them untouched, and each later category
                            // overwrites what an earlier one set.
                            item.SubModuleReference.UsedInSubslot = true;
                            item.SubModuleReference.FixedInSubslot = true;
                            fixedInsubSlots.Add(i);
                            defaultSubModuleItems.Add(new Tuple<int, VPSubModuleItem>((int)i, item.SubModuleReference));
                        }
                    }
                }
                if (item.UsedInSubSlots.Ranges != null && item.UsedInSubSlots.Ranges.Any())
                {
                    foreach (var range in item.UsedInSubSlots.Ranges)
                    {
                        for (ulong i = range.Item1; i <= range.Item2; i++)
                        {
                            if (!fixedInsubSlots.Contains(i))
                            {
                                item.SubModuleReference.UsedInSubslot = true;
                                item.SubModuleReference.FixedInSubslot = false;
                                usedInSubslots.Add(i);
                                defaultSubModuleItems.Add(new Tuple<int, VPSubModuleItem>((int)i, item.SubModuleReference));
                            }
                        }
                    }
                }
                if (item.AllowedInSubSlots.Ranges != null && item.AllowedInSubSlots.Ranges.Any())
                {
                    foreach (var range in item.AllowedInSubSlots.Ranges)
                    {
                        for (ulong i = range.Item1; i <= range.Item2; i++)
                        {
                            if (!fixedInsubSlots.Contains(i) && !usedInSubslots.Contains(i))
                            {
                                item.SubModuleReference.FixedInSubslot = false;
                                defaultSubModuleItems.Add(new Tuple<int, VPSubModuleItem>((int)i, item.SubModuleReference));
                            }
                        }
                    }
                }
            }

            // List.Sort is not stable, so entries sharing a subslot number, for example from two
            // references, may end in any order.
            defaultSubModuleItems.Sort(new ModuleSubSlotNumberComparer());
            return defaultSubModuleItems;
        }

        /// <summary>
        /// Same expansion for modules, with only fixed and used ranges: fixed slots set IsMandatory
        /// to true, used slots not already fixed set it to false, and the list is returned
        /// unsorted.
        /// </summary>
        public static List<Tuple<int, VPModuleItem>> CreateDefaultModuleEntries(List<VPModuleItemRef> moduleItemReferences)
        {
            List<Tuple<int, VPModuleItem>> defaultModuleItems = new List<Tuple<int, VPModuleItem>>();
            foreach (VPModuleItemRef item in moduleItemReferences)
            {
                List<ulong> fixedInSlots = new List<ulong>();
                if (item.FixedInSlots.Ranges != null && item.FixedInSlots.Ranges.Any())
                {
                    foreach (var range in item.FixedInSlots.Ranges)
                    {
                        for (ulong i = range.Item1; i <= range.Item2; i++)
                        {
                            fixedInSlots.Add(i);
                            VPModuleItem moduleItem = item.ModuleReference;
                            moduleItem.IsMandatory = true;
                            defaultModuleItems.Add(new Tuple<int, VPModuleItem>((int)i, moduleItem));
                        }
                    }
                }
                if (item.UsedInSlots.Ranges != null && item.UsedInSlots.Ranges.Any())
                {
                    foreach (var range in item.UsedInSlots.Ranges)
                    {
                        for (ulong i = range.Item1; i <= range.Item2; i++)
                        {
                            if (!fixedInSlots.Contains(i))
                            {
                                VPModuleItem moduleItem = item.ModuleReference;
                                moduleItem.IsMandatory = false;
                                defaultModuleItems.Add(new Tuple<int, VPModuleItem>((int)i, moduleItem));
                            }
                        }
                    }
                }
            }
            return defaultModuleItems;
        }

        private class ModuleSubSlotNumberComparer : IComparer<Tuple<int, VPSubModuleItem>>
        {
            /// <summary>
            /// Orders pairs by slot number alone and returns -1, 0 or 1; the items are never
            /// compared.
            /// </summary>
            public int Compare(Tuple<int, VPSubModuleItem> x, Tuple<int, VPSubModuleItem> y)
            {
                if (x.Item1 < y.Item1)
                {
                    return -1;
                }
                else if (x.Item1 == y.Item1)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
    }
}
