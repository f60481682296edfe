/*
 * Flattens an S7 variable tree into a lazy sequence of enumerator items, expanding array elements
 * and structure fields. ExtractVariable creates a root item and passes it to ExtractCurrentItem,
 * which dispatches by data type. Plain arrays go to ExtractArrayFields and arrays of structures to
 * ExtractArrayStructFields. Structures and variables with sub-items go to SyncronizeSubLevels,
 * which calls back into ExtractCurrentItem for deeper levels. Each item is linked to a parent and
 * to the previously created item, and gets an IndexArray of subscripts and a numeric Index;
 * GetCaption turns the links into dotted and bracketed names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;

using Pelnolia.S7System.AddressManagement;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Extension
{
    public static class VPS7VariableEnumeratorExtension
    {
        #region Methods

        /// <summary>
        /// The owner's VariableEnumerator is passed only when the owner implements
        /// IVPS7VariableEnumeratorOwner, otherwise null. The parent goes through an as-cast, so a
        /// parent that is not a VPS7VariableEnumerationItem of the same TVariable arrives as null.
        /// </summary>
        public static IVPS7VariableEnumeratorItem CreateEnumeratorItem<TVariable>(this TVariable variable, IVPS7VariableEnumeratorItem parent, IVPS7VariableEnumeratorItem predeccessor) where TVariable : IVPS7VariableEnumeratorSource => new VPS7VariableEnumerationItem<TVariable>(((variable.Owner as IVPS7VariableEnumeratorOwner)?.VariableEnumerator), parent as VPS7VariableEnumerationItem<TVariable>, variable, predeccessor);

        /// <summary>
        /// Flattens a variable that is an enumerator source (see ExtractVariable); any other variable yields nothing.
        /// </summary>
        public static IEnumerable<IVPS7VariableEnumeratorItem> EnumerateVariable(this IVPS7Variable variable)
        {
            return variable is IVPS7VariableEnumeratorSource source ? source.ExtractVariable<IVPS7VariableEnumeratorSource>() : Enumerable.Empty<IVPS7VariableEnumeratorItem>();
        }

        public static IEnumerable<IVPS7VariableEnumeratorItem> ExtractVariable<TVariable>(this IVPS7VariableEnumeratorSource variable) where TVariable : IVPS7VariableEnumeratorSource
        {
            IVPS7VariableEnumeratorItem enumItem = CreateEnumeratorItem(variable, null, null);

            if (variable.DataType == null)
            {
                yield break;
            }

            // Only a scalar root is yielded itself; a structure or array root serves only as
            // parent for the items ExtractCurrentItem produces.
            if (!variable.DataType.DataTypeSpecification.IsStructure && !variable.DataType.DataTypeSpecification.IsArray)
            {
                yield return enumItem;
            }

            foreach (IVPS7VariableEnumeratorItem item in ExtractCurrentItem<TVariable>(variable, enumItem))
            {
                yield return item;
            }
        }

        /// <summary>
        /// Creates one item per direct sub-item, chaining each to the previous sibling as
        /// predecessor. After each sub-item it descends through ExtractCurrentItem, so nested items
        /// follow their container depth-first.
        /// </summary>
        internal static IEnumerable<IVPS7VariableEnumeratorItem> SyncronizeSubLevels<TVariable>(this IVPS7VariableEnumeratorItem parent, IEnumerable<IVPS7VariableEnumeratorSource> subitems) where TVariable : IVPS7VariableEnumeratorSource
        {

            IVPS7VariableEnumeratorItem predeccessorItem = parent;
            IVPS7VariableEnumeratorItem enumItem;
            // The offset is applied only to the first sub-item, whose predecessor is still the
            // parent.
            int indexFactor = CalculateIndexFactor(predeccessorItem);

            foreach (IVPS7VariableEnumeratorSource subItem in subitems)
            {
                enumItem = CreateEnumeratorItem(subItem, parent, predeccessorItem);
                if (enumItem == null)
                {
                    continue;
                }

                enumItem.IndexArray = predeccessorItem.IndexArray;
                // A negative predecessor Index is copied unchanged. Otherwise numbering continues
                // from the predecessor: with parent Index 3 and indexFactor 0, three sub-items get
                // 4, 5 and 6.
                if (predeccessorItem.Index < 0)
                {
                    enumItem.Index = predeccessorItem.Index;
                }
                else
                {
                    enumItem.Index = (predeccessorItem == parent ? indexFactor : 0) + predeccessorItem.Index + 1;
                }
                
                // The predecessor advances before descending, so items from nested levels do not
                // shift the numbering of later siblings.
                predeccessorItem = enumItem;
                

                if (subItem.DataType == null)
                {
                    // A sub-item without a data type ends the whole level: its item is created and
                    // linked but not yielded, and later siblings are not enumerated.
                    break;
                }

                if (!subItem.DataType.DataTypeSpecification.IsStructure && !subItem.DataType.DataTypeSpecification.IsArray)
                {
                    yield return enumItem;
                }

                foreach (IVPS7VariableEnumeratorItem item in ExtractCurrentItem<TVariable>(subItem, enumItem))
                {
                    yield return item;
                }
            }
        }
        internal static IEnumerable<IVPS7VariableEnumeratorItem> ExtractCurrentItem<TVariable>(this IVPS7VariableEnumeratorSource variable, IVPS7VariableEnumeratorItem item) where TVariable : IVPS7VariableEnumeratorSource
        {
            if (variable?.DataType == null)
            {
                yield break;
            }

            if (variable.DataType.DataTypeSpecification.IsArray) //array
            {
                if (variable.DataType.OfType != null && variable.DataType.OfType.DataTypeSpecification.IsStructure) // arraystruct
                {
                    foreach (
                        IVPS7VariableEnumeratorItem subItem in ExtractArrayStructFields<TVariable>(item))
                    {
                        yield return subItem;
                    }
                    
                }
                else //arraybase
                {
                    foreach (
                        IVPS7VariableEnumeratorItem subItem in

                            ExtractArrayFields<TVariable>(item))
                    {
                        yield return subItem;
                    }
                }
            }
            else if (variable.DataType.DataTypeSpecification.IsStructure) //struct
            {
                // The extra item sits beside the current one, with the same parent and the current
                // item as predecessor. The cast throws InvalidCastException if the variable is not
                // a TVariable.
                if (variable.Owner is IVPCodeUnitDBInterface && VPS7VariableAddressCalculator.IsPointerMapping(variable) && variable.HasSubItems == false)
                {
                    // add absolute address item
                    yield return CreateEnumeratorItem((TVariable)variable, item.Parent, item);
                }

                if (variable.HasSubItems)
                {
                    foreach (IVPS7VariableEnumeratorItem subItem in SyncronizeSubLevels<TVariable>(item, variable.SubItems))
                    {
                        yield return subItem;
                    }
                }
            }
            else
            {
                // base
                if (variable.HasSubItems)
                {
                    // A variable that is neither structure nor array produces items here only
                    // through its sub-items; its own item was already yielded by the caller.
                    foreach (IVPS7VariableEnumeratorItem subItem in SyncronizeSubLevels<TVariable>(item, variable.SubItems))
                    {
                        yield return subItem;
                    }
                }
            }
        }

        /// <summary>
        /// Recursively adds every subscript tuple of the parent's array to encapsulate, in
        /// row-major order with the last rank varying fastest. Rank is 1-based and indexes LBounds
        /// and UBounds directly. For Array[1..2, 0..1] it adds [1,0], [1,1], [2,0], [2,1]. Returns
        /// false only when parent or encapsulate is null; an empty bound range adds nothing but
        /// returns true.
        /// </summary>
        internal static bool EncapsulateArrayFields<TVariable>(IVPS7VariableEnumeratorItem parent, byte rank, IList<int> arr, ICollection<int[]> encapsulate) where TVariable : IVPS7VariableEnumeratorSource
        {
            if (parent != null && encapsulate != null)
            {
                for (int inc = parent.Variable.DataType.LBounds[rank]; inc <= parent.Variable.DataType.UBounds[rank]; inc++)
                {
                    int[] tmp = new int[(int)parent.Variable.DataType.RankCount];
                    if (arr != null)
                    {
                        // Copies the subscripts already chosen for the outer ranks; position
                        // rank-1 is overwritten just below.
                        for (int i = 0; i < rank; i++)
                        {
                            tmp[i] = arr[i];
                        }
                    }

                    tmp[rank - 1] = inc;

                    if (rank < parent.Variable.DataType.RankCount)
                    {
                        EncapsulateArrayFields<TVariable>(parent, (byte)(rank + 1), tmp, encapsulate);
                    }
                    else
                    {
                        encapsulate.Add(tmp);
                    }
                }

                return true;
            }

            return false;
        }

        internal static IEnumerable<IVPS7VariableEnumeratorItem> ExtractArrayFields<TVariable>(this IVPS7VariableEnumeratorItem parent) where TVariable : IVPS7VariableEnumeratorSource
        {
            IVPS7VariableEnumeratorItem predeccessorItem = parent;

            if (parent?.Variable.DataType == null)
            {
                yield break;
            }

            // A STRING is returned as one item rather than one item per element.
            if (parent.Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRING)
            {
                yield return parent;
            }
            else
            {
                IVPS7VariableEnumeratorItem enumItem;

                List<int[]> indexList = new List<int[]>();
                if (EncapsulateArrayFields<TVariable>(parent, 1, null, indexList))
                {
                    int indexFactor = CalculateIndexFactor(predeccessorItem);

                    // Only positions below indexList.Count produce an item. For Array[1..3] with
                    // indexFactor 0, the items get IndexArray [1], [2], [3] and Index 0, 1, 2.
                    for (int item = 0; item <= parent.Variable.DataType.Capacity; item++)
                    {
                        if (item < indexList.Count)
                        {
                            // Every element item wraps the array variable itself; elements differ
                            // only in IndexArray and Index.
                            enumItem = CreateEnumeratorItem((TVariable)parent.Variable, parent, predeccessorItem);
                            predeccessorItem = enumItem;
                            enumItem.IndexArray = indexList[item];
                            enumItem.Index = indexFactor + item;

                            yield return enumItem;
                        }

                        // no endless loop. a single codeunit can not have more with 65535 word parameters in total.
                        // => 524280 bytes maximum (65535*8) 
                        // => 512 Array[0..4095] of Byte => 8 bit unit => 524288 bits
                        if (item > 0x7fff8)
                        {
                            yield break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits the structure's fields once per array element, each tagged with that element's
        /// subscript tuple, and descends into each field. count gives a running 1-based Index
        /// across all elements. For Array[0..1] of a structure with fields a and b, the fields get
        /// 1, 2, 3 and 4.
        /// </summary>
        internal static IEnumerable<IVPS7VariableEnumeratorItem> ExtractArrayStructFields<TVariable>(this IVPS7VariableEnumeratorItem parent) where TVariable : IVPS7VariableEnumeratorSource
        {
            // count all fields in array
            int count = 0;

            IVPS7VariableEnumeratorItem predeccessorItem = parent;
            if (parent?.Variable.DataType == null)
            {
                yield break;
            }

            List<int[]> indexList = new List<int[]>();
            if (!EncapsulateArrayFields<TVariable>(parent, 1, null, indexList))
            {
                yield break;
            }

            // absolute adress container
            if (predeccessorItem.Owner is IVPCodeUnitDBInterface && VPS7VariableAddressCalculator.IsPointerMapping(predeccessorItem.Variable) && predeccessorItem.Variable.SubItems.Any() == false)
            {
                // add absoulte adress
                yield return CreateEnumeratorItem((TVariable)predeccessorItem.Variable, parent.Parent , predeccessorItem);
            }


            // Unlike ExtractArrayFields, this loop stops below Capacity.
            for (int vector = 0; vector < parent.Variable.DataType.Capacity; vector++)
            {
                if (vector < indexList.Count)
                {
                    foreach (IVPS7VariableEnumeratorSource subItem in parent.Variable.SubItems)
                    {
                        IVPS7VariableEnumeratorItem enumItem = CreateEnumeratorItem((TVariable)subItem, parent, predeccessorItem);
                        predeccessorItem = enumItem;
                        enumItem.IndexArray = indexList[vector];
                        enumItem.Index = ++count;
                        
                        // A field with a null data type is still created and becomes the
                        // predecessor, but is not yielded.
                        if (subItem.DataType != null && !subItem.DataType.DataTypeSpecification.IsStructure && !subItem.DataType.DataTypeSpecification.IsArray)
                        {
                            yield return enumItem;
                        }

                        foreach (IVPS7VariableEnumeratorItem item in ExtractCurrentItem<TVariable>(subItem, enumItem))
                        {
                            // Raising count to the highest nested Index makes the next field
                            // number continue after everything produced beneath the current one.
                            if (count < item.Index)
                            {
                                count = item.Index;
                            }

                            yield return item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a display path from the parent's Caption. Under a structure it is "Parent.Name",
        /// for a field of an array of structures "Parent[i, j].Name", and for a plain array element
        /// "Parent[i, j]". Without a parent the variable name is returned.
        /// </summary>
        internal static string GetCaption(this IVPS7VariableEnumeratorItem enumItem)
        {
            if (enumItem == null)
            {
                return string.Empty;
            }

            string result = enumItem.Variable.Name;

            if (enumItem.Parent != null )
            {
                if (enumItem.Parent.Variable.DataType.DataTypeSpecification.IsStructure)
                {
                    result = enumItem.Parent.Caption + "." + enumItem.Variable.Name;
                }
                else if (enumItem.Parent.Variable.DataType.DataTypeSpecification.IsArray)
                {
                    string index = string.Empty;
                    if (enumItem.Parent.Variable.DataType.OfType != null && enumItem.Parent.Variable.DataType.OfType.DataTypeSpecification.IsStructure)
                    {
                        if (enumItem.IndexArray != null && enumItem.IndexArray.Length > 0)
                        {
                            // Appending ", t" per subscript and then stripping the leading
                            // separator turns IndexArray [1, 2] into "1, 2"; a null or empty
                            // IndexArray leaves "[]".
                            index = enumItem.IndexArray.Aggregate(index, (current, t) => current + string.Format(", {0}", t));
                        }

                        if (index.StartsWith(", "))
                        {
                            index = index.Remove(0, 2);
                        }

                        result = enumItem.Parent.Caption + "[" + index + "]." + enumItem.Variable.Name;
                    }
                    else
                    {
                        if (enumItem.IndexArray != null && enumItem.IndexArray.Length > 0)
                        {
                           index = enumItem.IndexArray.Aggregate(index, (current, t) => current + string.Format(", {0}", t));
                        }

                        if (index.StartsWith(", "))
                        {
                            index = index.Remove(0, 2);
                        }

                        result = enumItem.Parent.Caption + "[" + index + "]";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the offset added to the first sub-item Index when the predecessor lies inside an
        /// array. It is nonzero only when the parent reports ContentOfArray, the predecessor has
        /// subscripts, and a containing array variable is found. factor is Capacity for
        /// ARRAY_OF_TYPE, the sub-item count for a structure with sub-items, and 1 otherwise.
        /// </summary>
        private static int CalculateIndexFactor(IVPS7VariableEnumeratorItem predeccessorItem)
        {
            int indexFactor = 0;
            if (predeccessorItem.Variable.Parent?.ContentOfArray() == true)
            {
                if (predeccessorItem.IndexArray?.Length > 0)
                {
                    IVPS7VariableEnumeratorSource containerArrayBase = predeccessorItem.Variable.Parent.GetParentArrayVariable();
                    if (containerArrayBase != null)
                    {
                        int factor = 1;
                        if (predeccessorItem.Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
                        {
                            factor = (int)predeccessorItem.Variable.DataType.Capacity;
                        }
                        else if (predeccessorItem.Variable.DataType.DataTypeSpecification.IsStructure && predeccessorItem.Variable.HasSubItems)
                        {
                            factor = predeccessorItem.Variable.SubItems.Count();
                        }

                        // The last subscript, taken relative to the containing array's first lower
                        // bound, is scaled by factor. For example, IndexArray [5] with LBounds[1]
                        // = 3 and four sub-items gives (5 - 3) * 4 = 8. The loop adds factor once
                        // per position from Length-2 down to 1, so only tuples of three or more
                        // subscripts gain extra offset.
                        indexFactor = ((predeccessorItem.IndexArray[(predeccessorItem.IndexArray.Length - 1)] - containerArrayBase.DataType.LBounds[1]) * factor);
                        for (int inc = predeccessorItem.IndexArray.Length - 2; inc > 0; inc--)
                        {
                            indexFactor = indexFactor + factor;
                        }
                    }
                }
            }

            return indexFactor;
        }
        #endregion
    }
}
