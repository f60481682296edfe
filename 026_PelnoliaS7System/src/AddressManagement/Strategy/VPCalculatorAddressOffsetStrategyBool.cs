using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.Contracts.Variables;

namespace Pelnolia.S7System.AddressManagement.Strategy
{
    /// <summary>
    /// Provides a calculation logic for the objects of type bit.
    /// </summary>
    public class VPCalculatorAddressOffsetStrategyBool : IVPCalculatorAddressOffsetStrategy
    {
        /// <summary>
        /// Provides the supported data type of this stragety.
        /// </summary>
        public IEnumerable<int> SupportedTypes { get { yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL; } }

        /// <summary>
        /// Calculates the byte offset of the source variable regarding 
        /// the predeccessor. 
        /// </summary>
        /// <param name="source">Address owner which should be calculated</param>
        /// <param name="predeccessor">Objecte of type IVPAddressOwner that has been precede consequently source</param>
        /// <returns>AddressOffset on success, otherwise a ArgumentNullException is raised.</returns>
        public double GetOffset(IVPAddressCalculatorItem source, IVPS7VariableEnumeratorItem predeccessor)
        {
            // Every overload rejects a null source before any other step, so the later lookups on
            // source.Variable are never reached with a null source.
            if (source == null)
            {
                throw new ArgumentNullException("The method parameter source is null");
            }
            // With no predecessor there is nothing to align against, so the plain offset of the
            // source is used unchanged.
            if (predeccessor == null)
            {
                return GetOffset(source);
            }
            else
            {
                // The alignment test runs first, so a Bool after an array, structure or block
                // instance starts at a word boundary even when it is itself an array element.
                if (VPS7VariableAddressCalculator.IsAlignmentRequiered(source, predeccessor, S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array | S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure | S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockInstance))
                {
                    return VPS7VariableAddressCalculator.SetWordAlignment(source.AddressOffset);
                }
                else if (source.Variable.DataType?.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
                {
                    // For Bool array elements the vector alignment gives the base result, which
                    // the checks below may still move.
                    double result = VPS7VariableAddressCalculator.CheckVectorAlignment(source, predeccessor);

                    //bool Variables in Arrays:
                    if (predeccessor.Variable == source.Variable && 
                        (source as IVPAddressVectorItem).IndexArray?.Length > 1 &&
                        (predeccessor as IVPAddressVectorItem).IndexArray?.Length > 1)
                    {
                        // Only the last index is compared with the lower bound of the last
                        // dimension.
                        int? test = (source as IVPAddressVectorItem).IndexArray?.Last();

                        // The lower bound is read from the last rank, RankCount - 1. A last index
                        // at that bound starts a new row, unless the variable has no root parent.
                        if (test != source.Variable.DataType.LBounds[(byte)(source.Variable.DataType.RankCount - 1)] ||
                            source.Variable.RootParent == null)
                        {
                            // The leading indices are summed, leaving out the last one. Equal sums
                            // mean the same row, so the bit packing continues in the current byte.
                            int? sumOfIndicesSource = (source as IVPAddressVectorItem).IndexArray?.Take((source as IVPAddressVectorItem).IndexArray.Length - 1).Sum();
                            // The length of the source index array is also used to cut the
                            // predecessor's indices, so both sums cover the same number of
                            // dimensions.
                            int? sumOfIndicesPred = (predeccessor as IVPAddressVectorItem).IndexArray?.Take((source as IVPAddressVectorItem).IndexArray.Length - 1).Sum();
                            if (sumOfIndicesSource == sumOfIndicesPred)
                            {
                                return VPS7VariableAddressCalculator.CheckByteBound(result);
                            }
                        }
                        // A new row, or a row change, moves to the next whole byte. The cast drops
                        // the fraction, so 3.5 becomes 4.
                        return (int)result + 1;
                    }

                    // One-dimensional arrays, and elements of different variables, only get the
                    // byte-bound check.
                    return VPS7VariableAddressCalculator.CheckByteBound(result);
                }
                else if (source.Variable.Parent?.DataType?.IsStructure == true && predeccessor.Variable.Parent?.DataType?.IsStructure == true && predeccessor.Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE
                    && source.Variable.Parent.Equals(predeccessor.Variable.Parent))
                {
                    // A Bool after an array inside the same structure parent starts on a word
                    // boundary.
                    return VPS7VariableAddressCalculator.SetWordAlignment(source.AddressOffset);
                }
                else if (source.Variable.Parent?.DataType?.OfType?.IsStructure == true && (predeccessor.Variable.Parent?.DataType?.IsStructure == true || 
                    predeccessor.Variable.Parent?.DataType?.OfType?.IsStructure == true))
                {
                    // If the last indices differ, the aligned offset is returned; otherwise the
                    // checks below continue.
                    if(VerifyBoolWordAlignment(source, predeccessor, out double wordAlignment))
                    {
                        return wordAlignment;
                    }                    
                } 
                // This applies when the parent is an array of structures and the item before the
                // source is a structure or an array of structures.
                if (source.Variable.Parent?.DataType?.OfType?.IsStructure == true && (source.GetPredeccessorItem?.Variable?.DataType?.IsStructure == true ||
                    source.GetPredeccessorItem?.Variable?.DataType?.OfType?.IsStructure == true))
                {
                    // e.g. struct with array(0 .. 1) of Bool
                    // --> Struct
                    // ----> Array[0]: Bool     --> Byte offset is zero
                    // ----> Array[1]. Bool     --> Byte offset is zero
                    if ((source as IVPAddressVectorItem).IndexArray?.Length != 0 && 
                        (source as IVPAddressVectorItem).IndexArray?.First() == source.GetPredeccessorItem.DataType.LBounds[1])
                    {
                        return VPS7VariableAddressCalculator.SetWordAlignment(source.AddressOffset);
                    }
                }
                // Both earlier items must have an AddressPath containing "[", so this check only
                // applies inside runs of array elements.
                if ((source.GetPredeccessorItem as IVPAddressVectorItem)?.AddressPath.Contains("[") == true)
                {
                    if ((predeccessor.GetPredeccessorItem as IVPAddressVectorItem)?.AddressPath.Contains("[") == true)
                    {
                        if (VerifyBoolWordAlignment(source, predeccessor, out double wordAlignment))
                        {
                            return wordAlignment;
                        }
                    }
                }
            }

            // All cases that no branch handled fall back to the plain byte-bound offset.
            return GetOffset(source);
        }

        /// <summary>
        /// Returns true and a word-aligned offset only when both items are indexed and their last
        /// indices differ. Otherwise it returns false, and wordAlignment stays the unaligned source
        /// offset.
        /// </summary>
        private static bool VerifyBoolWordAlignment(IVPAddressCalculatorItem source, IVPS7VariableEnumeratorItem predeccessor, out double wordAlignment)
        {
            wordAlignment = source.AddressOffset;

            // A null index array counts as length 0, which turns off the alignment.
            int indexLenghtSource = (source as IVPAddressVectorItem).IndexArray?.Length ?? 0;
            int indexLenghtPred = (predeccessor as IVPAddressVectorItem).IndexArray?.Length ?? 0;

            if (indexLenghtSource != 0 && indexLenghtPred != 0)
            {
                // e.g. struct with array(0 .. 1, 0 .. 1) of Bool
                //  --> Array[1,0]: Bool  --> source.ByteOffset is zero
                //  --> Array[1,1]: Bool  --> source.ByteOffset is zero
                if ((source as IVPAddressVectorItem).IndexArray?.Last() != (predeccessor as IVPAddressVectorItem).IndexArray?.Last())
                {
                    wordAlignment = VPS7VariableAddressCalculator.SetWordAlignment(source.AddressOffset);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calculates the byte offset of the source variable regarding 
        /// the predeccessor. 
        /// </summary>
        /// <param name="source">Objecte of type IVPAddressOwner which should be calculated</param>
        /// <param name="predeccessor">Objecte of type IVPAddressOwner that has been precede consequently source</param>
        /// <returns>AddressOffset of the source object</returns> 
        public double GetOffset(IVPAddressOwner source, IVPAddressOwner predeccessor)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The method parameter source is null");
            }
            if (predeccessor == null)
            {
                return GetOffset(source);
            }
            else
            {
                // This overload only applies the shared word-alignment rule; the Bool array and
                // structure cases are handled only in the overload that takes enumerator items.
                if (VPS7VariableAddressCalculator.IsAlignmentRequiered(source, predeccessor, S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array | S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure | S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockInstance))
                {
                    return VPS7VariableAddressCalculator.SetWordAlignment(source.AddressOffset);
                }
            }
            return GetOffset(source);
        }

        /// <summary>
        /// Calculates the byte offset of the source variable regarding 
        /// the predeccessor. 
        /// </summary>
        /// <param name="source">Objecte of type IVPAddressOwner which should be calculated</param>
        /// <returns>AddressOffset of the source</returns>
        public double GetOffset(IVPAddressOwner source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The method parameter source is null");
            }
            // Unlike the default strategy, a Bool is not word aligned on its own; only the
            // byte-bound check is applied.
            return VPS7VariableAddressCalculator.CheckByteBound(source.AddressOffset);
        }
    }
}
