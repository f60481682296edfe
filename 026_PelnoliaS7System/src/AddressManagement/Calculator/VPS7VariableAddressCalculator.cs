/*
 * Assigns byte addresses to the enumerated items of an S7 variable block and keeps the address
 * offsets of their variables, parent structures and arrays in step. CalculateAbsoluteAddress walks
 * the items in order and carries a running offset. Each item is aligned through the offset
 * strategy provider, placed, and the offset then moves on by the item's size. Runs of items that
 * sit behind an IN_OUT pointer mapping are laid out from zero by CalculateRelativeAddress. In the
 * outer layout such a run takes up only one S7 pointer. The static helpers hold the alignment,
 * rounding and pointer-mapping checks that the strategies and this walk rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.AddressManagement.Provider;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.S7System.AddressManagement.Calculator
{
    public class VPS7VariableAddressCalculator : IVPAddressCalculator
    {
        /// <summary>
        /// Context flags that mark a predecessor as composite (array, structure or block instance);
        /// the owner overload of IsAlignmentRequiered tests the predecessor's ContextFlag against
        /// this value.
        /// </summary>
        private const S7DataTypeBaseDefinition.EVPDatatypeContextMask SelectionMask =
            S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array |
            S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure |
            S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockInstance;

        /// <summary>
        /// Sort rank of each declaration group, lower first. VPVariableGroupComparer orders by this
        /// rank, so a group name missing from the table cannot be ranked.
        /// </summary>
        internal static Dictionary<string, int> GroupSorts = new Dictionary<string, int>
        {
            {"IN", 1},
            {"RETURN", 2},
            {"OUT", 3},
            {"IN_OUT", 4},
            {"STAT", 5},
            {"TEMP", 6},
            {"CONST", 7},
            {"VAR", 8}
        };


        /// <summary>
        /// Shared calculator; the constructor is private, and the walk calls back into its own
        /// interface members through this field.
        /// </summary>
        public static IVPAddressCalculator Instance = new VPS7VariableAddressCalculator();

        /// <summary>
        /// Orders items by the GroupSorts rank of their group, and by Variable.Sequence inside one
        /// group; null items sort before non-null ones.
        /// </summary>
        internal class VPVariableGroupComparer : IComparer<IVPS7VariableEnumeratorItem>
        {
            public int Compare(IVPS7VariableEnumeratorItem? x, IVPS7VariableEnumeratorItem? y)
            {
                if (x == null)
                {
                    if (y == null) return 0;
                    return -1;
                }
                if (y == null) return 1;

                // An item whose group name is not in GroupSorts sorts before the other item, and x
                // is checked first, so if both names are unknown the result is -1.
                if (!GroupSorts.ContainsKey(x.GroupName)) return -1;
                if (!GroupSorts.ContainsKey(y.GroupName)) return 1;

                if (x.GroupName.Equals(y.GroupName)) return x.Variable.Sequence.CompareTo(y.Variable.Sequence);
                return GroupSorts[x.GroupName].CompareTo(GroupSorts[y.GroupName]);
            }
        }

        /// <summary>
        /// Orders array element items: shorter IndexArray first, then element by element (for
        /// example [1,2] before [1,3]), and the flat Index decides full ties or a missing
        /// IndexArray.
        /// </summary>
        private class VPEnumeratorItemArrayIndexComparer : IComparer<IVPS7VariableEnumeratorItem>
        {
            public int Compare(IVPS7VariableEnumeratorItem? x, IVPS7VariableEnumeratorItem? y)
            {
                if (x == null)
                {
                    if (y == null) return 0;
                    return -1;
                }
                if (y == null) return 1;

                if (x.IndexArray != null && y.IndexArray != null)
                {
                    if (x.IndexArray.Length < y.IndexArray.Length) return -1;
                    if (x.IndexArray.Length > y.IndexArray.Length) return 1;
                    for (var count = 0; count < x.IndexArray.Length; count++)
                    {
                        var compare = x.IndexArray[count].CompareTo(y.IndexArray[count]);
                        // Equal leading indices move on to the next dimension; only a tie on the
                        // last dimension falls back to the flat Index.
                        if (compare == 0 && count < x.IndexArray.Length - 1) continue;
                        if (compare == 0) return x.Index.CompareTo(y.Index);
                        return compare;
                    }
                }

                return x.Index.CompareTo(y.Index);
            }
        }

        private VPS7VariableAddressCalculator()
        {
        }

        /// <summary>
        /// Lays out the items from offset 0, writing AddressOffset on each item and on the
        /// variables it maps. At the end it asks every enumerator source of the owner to validate
        /// its offset. Empty input returns at once without validating.
        /// </summary>
        void IVPAddressCalculator.CalculateAbsoluteAddress(IEnumerable<IVPS7VariableEnumeratorItem> sources)
        {
            var currentAddressOffset = 0.0;
            IVPS7VariableEnumeratorSource? currentSource = null;
            IVPS7VariableEnumeratorItem? currentItem = null;
            var source = sources.ToList();
            if (source.Count == 0) return;

            var lastGroupName = string.Empty;

            // The first RETURN item is taken out and put back right after the last top-level IN
            // item, so it gets its address before OUT and the later groups. If there is no such IN
            // item, FindLastIndex gives -1 and the +1 puts it at index 0.
            if (source.Any(item => item.GroupName == "RETURN"))
            {
                var retItem = source.FirstOrDefault(item => item.GroupName == "RETURN");
                if (retItem != null && source.Remove(retItem))
                {
                    var inIndex = source.FindLastIndex(item =>
                        "IN".Equals(item.Variable.GroupName)
                        && item.Variable.Parent == null) + 1;
                    if (inIndex < 0) inIndex = 0;
                    source.Insert(inIndex, retItem);
                }
            }

            for (var count = 0; count < source.Count; count++)
            {
                var item = source[count];
                var predeccessorItem = item.GetPredeccessorItem;

                // lastGroupName is only ever set to "TEMP", so the offset restarts at 0 once, at
                // the first TEMP item, and TEMP addresses count from zero again.
                if (item.Variable.GroupName == "TEMP" && !item.Variable.GroupName.Equals(lastGroupName))
                {
                    lastGroupName = "TEMP";
                    currentAddressOffset = 0;
                }

                // A predecessor link leads into the pointer-mapping branch. Here the predecessor
                // takes the aligned running offset, the items behind it are addressed relative to
                // it, and the outer offset grows by one pointer only.
                if (predeccessorItem != null)
                {
                    var predSource = GetParentOfPointerMapping(predeccessorItem.Variable);
                    // The predecessor may have no pointer ancestor while it is itself
                    // pointer-mapped. If the current item is not pointer-mapped, or is a
                    // pointer-mapped DATE_AND_TIME, the current item's pointer ancestor is used as
                    // the mapping root instead.
                    if (predSource == null
                        && (!IsPointerMapping(item.Variable) &&
                            IsPointerMapping(predeccessorItem.Variable)
                            || IsPointerMapping(item.Variable) &&
                            item.Variable.DataType.DataTypeSpecification.Type ==
                            S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME &&
                            IsPointerMapping(predeccessorItem.Variable)))
                    {
                        predSource = GetParentOfPointerMapping(item.Variable);
                    }

                    if (IsPointerMapping(item.Variable)
                        || IsPointerMapping(predeccessorItem.Variable.RootParent ?? predeccessorItem.Variable) ||
                        predSource != null)
                    {
                        // A provisional offset is set first because the offset strategy reads the
                        // item's own AddressOffset. Its aligned result is then written to the item
                        // and to its variable.
                        predeccessorItem.AddressOffset = currentAddressOffset;
                        currentAddressOffset = Instance.CalculateOffset(predeccessorItem, currentItem);
                        predeccessorItem.AddressOffset = currentAddressOffset;
                        predeccessorItem.Variable.AddressOffset = currentAddressOffset;
                        List<IVPS7VariableEnumeratorItem> skipList = new();

                        // Gather the items that belong to this mapping. For a pointer ancestor
                        // these are its vectors or its leaf sub-item items; otherwise they are
                        // found through the root parent, the item's parent or the item's own
                        // variable.
                        if (predSource != null)
                        {
                            if (predSource.HasSubItems)
                                MakeMappingSkipList(source.Skip(count).ToList(), predSource, skipList);

                            predeccessorItem.Variable.AddressOffset = currentAddressOffset;
                            predSource.AddressOffset = currentAddressOffset;
                        } else if (predeccessorItem.Variable.RootParent != null &&
                                   predeccessorItem.Variable != predeccessorItem.Variable.RootParent)
                        {
                            // Below an FB or SFB instance, only the items of this same variable
                            // are skipped. The item's offset is set again when it is handled as a
                            // pointer and its whole byte differs from the running one, for example
                            // 12.0 against 14.0.
                            if (IsPointerMapping(item.Variable) &&
                                (predeccessorItem.Variable.RootParent.DataType.Type ==
                                 S7DataTypeBaseDefinition.EVPS7DataTypes.FB ||
                                 predeccessorItem.Variable.RootParent.DataType.Type ==
                                 S7DataTypeBaseDefinition.EVPS7DataTypes.SFB))
                            {
                                skipList.AddRange(source.Skip(count).Where(sourceItem =>
                                    sourceItem.Variable == item.Variable).ToList());
                                predeccessorItem.Variable.AddressOffset = currentAddressOffset;
                                if (item.DataType.HandleAsPointer &&
                                    (long)item.AddressOffset != (long)currentAddressOffset)
                                    item.AddressOffset = currentAddressOffset;
                            }
                            else
                            {
                                // Below any other root, every remaining item that shares the
                                // predecessor's root parent is laid out as one block. The root
                                // takes the pointer position.
                                skipList.AddRange(source.Skip(count).Where(sourceItem =>
                                    sourceItem.Variable.RootParent == predeccessorItem.Variable.RootParent).ToList());

                                predeccessorItem.Variable.RootParent.AddressOffset = currentAddressOffset;
                            }
                        } else if (item.Parent != null)
                        {
                            // A parent with sub items gives its mapped leaf items; otherwise all
                            // remaining items with the same parent item are skipped together.
                            if (item.Parent.Variable.HasSubItems)
                            {
                                MakeMappingSkipList(source.Skip(count).ToList(), item.Parent.Variable, skipList);
                            }
                            else
                            {
                                skipList.AddRange(source.Skip(count).Where(sourceItem => sourceItem.Parent == item.Parent));
                            }

                            predeccessorItem.Variable.AddressOffset = currentAddressOffset;
                        }
                        else
                        {
                            skipList.AddRange(source.Skip(count).Where(sourceItem =>
                                sourceItem.Variable == item.Variable).ToList());
                            predeccessorItem.Variable.AddressOffset = currentAddressOffset;
                        }

                        // A single skipped item whose variable is a pointer is not laid out
                        // relatively and the loop index stays as it is. Otherwise
                        // CalculateRelativeAddress returns the skip-list length n and count moves
                        // by n-1, so with the loop's ++ it ends n items further on. This assumes
                        // the skipped items follow in the list from position count.
                        if (skipList.Count != 1 || !skipList[0].Variable.DataTypeAsPointer)
                        {
                            count += Instance.CalculateRelativeAddress(predeccessorItem.Variable, skipList) - 1;
                        }

                        // The whole mapped block uses only one S7 pointer's worth of bytes in the
                        // outer layout.
                        currentAddressOffset += S7DataTypeBaseDefinition.DT_S7_POINTER.SizeInByte;
                        currentSource = predeccessorItem.Variable;
                        currentItem = predeccessorItem;
                        continue;
                    }
                }
                // The earlier offset is kept so that a change can be reported after the new
                // address has been worked out.
                var origin = item.AddressOffset;
                item.AddressOffset = currentAddressOffset;

                // An item with no predecessor link is aligned against the last placed variable's
                // root parent (or that variable itself if it has none). A linked item is aligned
                // against the last placed item.
                currentAddressOffset =
                    predeccessorItem == null
                        ? Instance.CalculateOffset(item, currentSource?.RootParent ?? currentSource)
                        : Instance.CalculateOffset(item, currentItem);

                item.AddressOffset = currentAddressOffset;

                SetStructureAddressMapping(item, currentSource);

                // Here the size is looked up with the item as an address owner. The relative walk
                // instead sizes by the item's data type.
                currentAddressOffset += Instance.GetSize(item);

                currentSource = item.Variable;
                currentItem = item;
                // Address is only raised when the offset changed at the tenths level: 3.0 to 4.0
                // gives 30 against 40 and raises it, while 3.0 to 3.04 gives 30 both times and
                // does not.
                if ((int)(origin * 10) != (int)(item.AddressOffset * 10)) item.RaisePropertyChanged(p => p.Address);
            }

            // Uses the owner of the first item after the RETURN move; every enumerator source in
            // the owner's union of variables is then validated.
            foreach (var variable in
                source.First().Variable.Owner.UnionOfVariables().OfType<IVPS7VariableEnumeratorSource>())
                variable.ValidateAddressOffset();
        }

        /// <summary>
        /// Lays out the given items one after another from offset 0, the same way as the plain step
        /// of the absolute walk, but sized by data type. It returns how many items it placed so
        /// that the caller can step over them. The structVariable argument is not read.
        /// </summary>
        int IVPAddressCalculator.CalculateRelativeAddress(IVPS7VariableEnumeratorSource structVariable,
            IEnumerable<IVPS7VariableEnumeratorItem> sources)
        {
            var currentAddressOffset = 0.0;
            IVPS7VariableEnumeratorSource? currentSource = null;
            IVPS7VariableEnumeratorItem? currentItem = null;
            var source = sources.ToList();

            for (var count = 0; count < source.Count; count++)
            {
                var item = source[count];

                var origin = item.AddressOffset;
                item.AddressOffset = currentAddressOffset;

                currentAddressOffset =
                    item.GetPredeccessorItem == null
                        ? Instance.CalculateOffset(item, currentSource?.RootParent ?? currentSource)
                        : Instance.CalculateOffset(item, currentItem);

                item.AddressOffset = currentAddressOffset;

                SetStructureAddressMapping(item, currentSource);

                currentAddressOffset += Instance.GetSize(item.DataType);

                currentSource = item.Variable;
                currentItem = item;
                if ((int)(origin * 10) != (int)(item.AddressOffset * 10)) item.RaisePropertyChanged(p => p.Address);
            }

            return source.Count;
        }

        /// <summary>
        /// Both CalculateOffset overloads pass the pair to the strategy provider, which picks the
        /// aligned offset for the source according to its predecessor.
        /// </summary>
        double IVPAddressCalculator.CalculateOffset(IVPAddressCalculatorItem source, IVPS7VariableEnumeratorItem predeccessor)
        {
            return VPAddressOffsetCalculatorStrategyProvider.Instance[source, predeccessor];
        }

        double IVPAddressCalculator.CalculateOffset(IVPAddressOwner source, IVPAddressOwner predeccessor)
        {
            return VPAddressOffsetCalculatorStrategyProvider.Instance[source, predeccessor];
        }

        /// <summary>
        /// A calculator source has the summed sizes of its variable vectors, each sized as an
        /// address owner.
        /// </summary>
        double IVPAddressCalculator.GetSize(IVPAddressCalculatorSource source)
        {
            return source.VariableVectors.Sum(vector => Instance.GetSize(vector));
        }

        double IVPAddressCalculator.GetSize(IVPAddressOwner source)
        {
            return VPAddressSizeCalculatorStrategyProvider.Instance[source];
        }

        /// <summary>
        /// Picks the size strategy by data type kind and lets it measure this data type.
        /// </summary>
        double IVPAddressCalculator.GetSize(IVPS7DataType source)
        {
            return VPAddressSizeCalculatorStrategyProvider.Instance[source.Type].GetSize(source);
        }

        /// <summary>
        /// Fills skipList with the items that make up a mapped source, depth-first. If the source
        /// has variable vectors, these alone are added; otherwise every leaf sub item adds its
        /// matching items from sourceList, and sub items that have sub items of their own are
        /// walked recursively.
        /// </summary>
        private static void MakeMappingSkipList(IList<IVPS7VariableEnumeratorItem> sourceList,
            IVPS7VariableEnumeratorSource variableSource, List<IVPS7VariableEnumeratorItem> skipList)
        {
            var variableList = variableSource.VariableVectors.ToList();
            if (variableList.Count > 0)
            {
                skipList.AddRange(variableList);
                return;
            }

            foreach (var subItem in variableSource.SubItems)
            {
                if (subItem.HasSubItems)
                {
                    MakeMappingSkipList(sourceList, subItem, skipList);
                }
                else
                {
                    List<IVPS7VariableEnumeratorItem> lisOfSorceItems =
                        sourceList.Where(sourceItem => sourceItem.Variable == subItem).ToList();

                    // Elements of an ARRAY_OF_TYPE source are sorted into index order, so the
                    // relative layout follows element order rather than the list order.
                    if (variableSource.DataType.DataTypeSpecification.Type ==
                        S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
                        lisOfSorceItems.Sort(new VPEnumeratorItemArrayIndexComparer());

                    skipList.AddRange(lisOfSorceItems);
                }
            }
        }

        /// <summary>
        /// Returns the nearest ARRAY_OF_TYPE among the source and its ancestors, starting with the
        /// source itself, or null when there is none.
        /// </summary>
        private static IVPS7VariableEnumeratorSource? FindParentArray(IVPS7VariableEnumeratorSource? source)
        {
            if (source == null) return null;

            if (source.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE) return source;
            return FindParentArray(source.Parent);
        }

        /// <summary>
        /// Carries an item's computed AddressOffset to the variables that should share it: an array
        /// element's variable, an array predecessor or a structure parent for the first element or
        /// first sub item, and otherwise the item's own variable.
        /// </summary>
        private static void SetStructureAddressMapping(IVPS7VariableEnumeratorItem? item,
            IVPS7VariableEnumeratorSource? predeccessorVar)
        {
            if (item == null) return;

            // Array element items only pass their offset on when they are the first element of the
            // enclosing array; all other elements return here.
            if (item.Variable.Parent != null && item.IndexArray != null && item.IndexArray.Length > 0)
            {
                if (item.Variable.Parent.DataType != null)
                {
                    var parentArray =
                        FindParentArray(item.Variable.Parent) ??
                        item.Variable.Parent;

                    // The first element has every index equal to its dimension's lower bound, read
                    // from LBounds starting at entry 1. For Array[2..5, 0..3] only [2,0] matches.
                    // More than six dimensions never count as first.
                    var isFirstItem = item.IndexArray.Length switch
                    {
                        1 => item.IndexArray[0] == parentArray.DataType.LBounds[1],
                        2 => item.IndexArray[0] == parentArray.DataType.LBounds[1] &&
                             item.IndexArray[1] == parentArray.DataType.LBounds[2],
                        3 => item.IndexArray[0] == parentArray.DataType.LBounds[1] &&
                             item.IndexArray[1] == parentArray.DataType.LBounds[2] &&
                             item.IndexArray[2] == parentArray.DataType.LBounds[3],
                        4 => item.IndexArray[0] == parentArray.DataType.LBounds[1] &&
                             item.IndexArray[1] == parentArray.DataType.LBounds[2] &&
                             item.IndexArray[2] == parentArray.DataType.LBounds[3] &&
                             item.IndexArray[3] == parentArray.DataType.LBounds[4],
                        5 => item.IndexArray[0] == parentArray.DataType.LBounds[1] &&
                             item.IndexArray[1] == parentArray.DataType.LBounds[2] &&
                             item.IndexArray[2] == parentArray.DataType.LBounds[3] &&
                             item.IndexArray[3] == parentArray.DataType.LBounds[4] &&
                             item.IndexArray[4] == parentArray.DataType.LBounds[5],
                        6 => item.IndexArray[0] == parentArray.DataType.LBounds[1] &&
                             item.IndexArray[1] == parentArray.DataType.LBounds[2] &&
                             item.IndexArray[2] == parentArray.DataType.LBounds[3] &&
                             item.IndexArray[3] == parentArray.DataType.LBounds[4] &&
                             item.IndexArray[4] == parentArray.DataType.LBounds[5] &&
                             item.IndexArray[5] == parentArray.DataType.LBounds[6],
                        _ => false
                    };
                    if (!isFirstItem) return;
                    // A variable that is itself an array gives nothing when the predecessor is
                    // another element whose first index is not at the lower bound.
                    if (item.Variable.DataType.DataTypeSpecification.IsArray
                        && item.GetPredeccessorItem?.IndexArray?.Length > 0
                        && item.GetPredeccessorItem?.IndexArray[0] != parentArray.DataType.LBounds[1])
                        return;
                    if (!item.Variable.DataTypeAsPointer)
                    {
                        item.Variable.AddressOffset = item.AddressOffset;
                        var predecessor = item.GetPredeccessorItem;
                        if (predecessor != null && predecessor.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE) predecessor.Variable.AddressOffset = item.AddressOffset;
                    }

                    return;
                }
            }
            else if (item.Variable.Parent != null && !item.Variable.Parent.DataTypeAsPointer && item.Variable.Parent.HasSubItems && item.Variable.Parent.SubItems.ToArray()[0] == item.Variable)
            {
                item.Variable.Parent.AddressOffset = item.AddressOffset;
            }

            // A scalar item always writes its offset to its variable when its parent's element
            // type is not a structure, or when any part of that chain is null. Arrays, structures
            // and members of structured element types only write it when the last placed variable
            // is a different one.
            if (item.Variable.DataType?.DataTypeSpecification.Type !=
                S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE &&
                item.Variable.DataType?.DataTypeSpecification.IsStructure != true &&
                (!item.Variable.Parent?.DataType?.OfType?.IsStructure ?? true))
                item.Variable.AddressOffset = item.AddressOffset;
            else if (predeccessorVar != null && predeccessorVar != item.Variable)
                item.Variable.AddressOffset = item.AddressOffset;
        }

        /// <summary>
        /// Moves the address up to the next even whole byte when it is not already even: 3.5
        /// becomes 4 and 5.0 becomes 6, while 4.0 stays.
        /// </summary>
        public static double SetWordAlignment(double address)
        {
            for (; address % 2 > 0; address = (int)address + 1)
            {
            }

            return address;
        }

        /// <summary>
        /// Same loop with a step of 4: 5.2 goes to 6 and then on to 8, while 8.0 stays.
        /// </summary>
        public static double SetDoubleWordAlignment(double address)
        {
            for (; address % 4 > 0; address = (int)address + 1)
            {
            }

            return address;
        }

        /// <summary>
        /// Rounds any fractional address up to the next whole byte, for example 3.2 to 4, while 3.0
        /// stays.
        /// </summary>
        public static double SetByteAlignment(double address)
        {
            for (; address % 1 > 0; address = (int)address + 1)
            {
            }

            return address;
        }

        /// <summary>
        /// Only a fraction whose tenths round to above 7 moves up a byte. 12.8 becomes 13, while
        /// 12.7 and 12.75 stay as they are.
        /// </summary>
        public static double CheckByteBound(double address)
        {
            if (Math.Round((address - (int)address) * 10) > 7) address = (int)address + 1;
            return address;
        }

        /// <summary>
        /// Sums TotalSizeInByte over the variables that have a data type and applies the byte-bound
        /// rounding to the total. A null list gives 0.
        /// </summary>
        public static double CalcAdressOffset<TVariable>(IEnumerable<TVariable>? list) where TVariable : IVPS7Variable
        {
            return list == null
                ? 0
                : CheckByteBound(
                    list.Where(v => v.DataType != null).Sum(variable => variable.TotalSizeInByte));
        }

        /// <summary>
        /// Composite types (array, structure, FB, SFB, UDT) start on an even byte: 5.3 becomes 6.
        /// Multi-byte types and strings also go to an even byte, and one-byte types go to the next
        /// whole byte (3.4 becomes 4). Under a composite parent the address is then made even as
        /// well, so a one-byte value at 3.0 moves to 4.
        /// </summary>
        public static double CheckAlignment(IVPS7DataType? datatype, double address, IVPAddressOwner? parent)
        {
            if (datatype == null) return address;

            if (datatype.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE ||
                datatype.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE ||
                datatype.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.FB ||
                datatype.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.SFB ||
                datatype.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.UDT)
            {
                while (address % 2 > 0)
                    address = (int)address + 1;
                return address;
            }

            if (datatype.DataTypeSpecification.SizeInByte > 1 ||
                datatype.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRING)
                while (address % 2 > 0)
                    address = (int)address + 1;
            if (datatype.DataTypeSpecification.SizeInByte == 1 && Math.Abs(address - (int)address - 0.0) > 0)
                address = (int)address + 1;
            if (parent != null &&
                (parent.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE ||
                 parent.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE ||
                 parent.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.FB ||
                 parent.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.SFB ||
                 parent.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.UDT))
                while (address % 2 > 0)
                    address = (int)address + 1;

            return address;
        }

        /// <summary>
        /// Array vectors whose element type is wider than one byte, or whose predecessor belongs to
        /// another variable, start on an even byte. Otherwise a vector that follows one-byte
        /// elements of the same variable keeps its offset.
        /// </summary>
        public static double CheckVectorAlignment(IVPAddressCalculatorItem vector, IVPS7VariableEnumeratorItem predeccessor)
        {
            if (vector == null)
                throw new ArgumentNullException("The method parameter vector is null");
            if (predeccessor == null)
                throw new ArgumentNullException("The method parameter predeccessor is null");
            if (vector.Variable.DataType.OfType == null) throw new ArgumentNullException("The array parameter Parent is not a array type");
            if (vector.Variable.DataType.OfType.DataTypeSpecification.SizeInByte > 1) return SetWordAlignment(vector.AddressOffset);

            if (predeccessor.Variable != vector.Variable) return SetWordAlignment(vector.AddressOffset);
            return vector.AddressOffset;
        }

        /// <summary>
        /// Prüft ob die übergebene Variable gemapped werden muss. Der eigene Datentyp muss hierzu eine Pointertype sein.
        /// </summary>
        public static bool IsPointerMapping(IVPAddressOwner? source)
        {
            // Only IN_OUT variables of type array, string, structure, UDT or DATE_AND_TIME count
            // as pointer-mapped.
            if (source?.DataType == null) return false;

            return ("IN_OUT".Equals(source.GroupName)) && (source.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE ||
                                                           source.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRING ||
                                                           source.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE ||
                                                           source.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.UDT ||
                                                           source.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME);
        }

        /// <summary>
        /// Prüft ob der Parent der übergebenen Variable eine Pointerstruktur ist
        /// </summary>
        /// <param name="source">Variable die geprüft werden soll.</param>
        /// <returns>Struktur die eine Pointer Datentyp ist oder null</returns>
        public static IVPS7VariableEnumeratorSource? GetParentOfPointerMapping(IVPS7VariableEnumeratorSource? source)
        {
            // The source itself is not checked, only its parents, starting with the direct parent
            // and going up to the nearest one whose data type is a pointer.
            if (source?.Parent != null)
            {
                return source.Parent.DataTypeAsPointer
                    ? source.Parent
                    : GetParentOfPointerMapping(source.Parent);
            }

            return null;
        }

        /// <summary>
        /// Adds one rule to the owner overload: a member of a structure parent needs alignment when
        /// its parent differs from the predecessor's parent.
        /// </summary>
        public static bool IsAlignmentRequiered(IVPAddressCalculatorItem source, IVPS7VariableEnumeratorItem predeccessor, S7DataTypeBaseDefinition.EVPDatatypeContextMask selectionMask = S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array | S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure | S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockInstance )
        {
            if (source == null) return false;
            if (predeccessor == null) return false;

            var result = IsAlignmentRequiered((IVPAddressOwner)source, (IVPAddressOwner)predeccessor,
                S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array |
                S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure |
                S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockInstance);
            if (source.Variable.Parent?.DataType?.IsStructure == true)
                result |= source.Variable.Parent != predeccessor.Variable.Parent;
            return result;
        }

        /// <summary>
        /// Checked if the current item need a adresscalculation to avoid a address overlapping
        /// </summary>
        /// <param name="source">current item to check</param>
        /// <param name="predeccessor">The predecessor of the curren item</param>
        /// <returns>if true then it need a address recalculation otherwhise false alligment not needed</returns>
        public static bool IsAlignmentRequiered(IVPAddressOwner source, IVPAddressOwner predeccessor,
            S7DataTypeBaseDefinition.EVPDatatypeContextMask selectionMask =
                S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array |
                S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure |
                S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockInstance)
        {
            // Alignment is needed after a change of group, unless the predecessor is in RETURN. It
            // is also needed after a composite predecessor (array, structure or block instance
            // context) that has no AT flag.
            if (source == null) return false;
            if (predeccessor == null) return false;
            return (!predeccessor.GroupName.Equals(source.GroupName) && !predeccessor.GroupName.Equals("RETURN")) ||
                   (((int)predeccessor.DataType.DataTypeSpecification.ContextFlag & (int)SelectionMask) > 0 &&
                    ((int)predeccessor.DataType.DataTypeSpecification.ContextFlag &
                     (int)S7DataTypeBaseDefinition.EVPDatatypeContextMask.AT) == 0);
        }
    }
}
