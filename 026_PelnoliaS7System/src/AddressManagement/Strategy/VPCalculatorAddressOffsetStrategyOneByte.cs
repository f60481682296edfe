/*
 * Computes the address offset of BYTE and CHAR items by adjusting the item's stored offset for
 * alignment against the item before it. The enumerator-item overload adds array checks to those of
 * the address-owner overload, and both end by passing the stored offset through CheckAlignment.
 * Without a predecessor, all alignment branches are skipped.
 */
using System;
using System.Collections.Generic;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.AddressManagement.Provider;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.AddressManagement.Strategy
{
    public class VPCalculatorAddressOffsetStrategyOneByte : IVPCalculatorAddressOffsetStrategy
    {
        public IEnumerable<int> SupportedTypes
        {
            get
            {
                yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE;
                yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.CHAR;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first that applies wins: word alignment after an
        /// array, structure or block instance, then vector alignment when the item's own variable
        /// is an array, then word alignment when an array was just left inside a structure.
        /// </summary>
        public double GetOffset(IVPAddressCalculatorItem source, IVPS7VariableEnumeratorItem predeccessor)
        {
            if(source == null) { throw new ArgumentNullException("The method parameter source is null"); }

            if (predeccessor != null)
            {
                //Arrays & structs need to be word aligned
                if (Calculator.VPS7VariableAddressCalculator.IsAlignmentRequiered(source, predeccessor,
                    S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array | S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure | S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockInstance))
                {
                    return Calculator.VPS7VariableAddressCalculator.SetWordAlignment(source.AddressOffset);
                }

                // Wenn hier ein ARRAY vorwärts abgeschreitet wird ....
                if (source.Variable.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
                {
                    return Calculator.VPS7VariableAddressCalculator.CheckVectorAlignment(source, predeccessor);
                }

                // Wenn hier ein ARRAY abgeschreitet wurde ....
                if (predeccessor.Variable.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE
                    && source.Variable.RootParent?.DataType?.IsStructure == true)
                {
                    return Calculator.VPS7VariableAddressCalculator.SetWordAlignment(source.AddressOffset);
                }
            }
            return Calculator.VPS7VariableAddressCalculator.CheckAlignment(source.DataType,
                GetOffset((IVPAddressOwner)source), predeccessor);
        }

        /// <summary>
        /// Works like the enumerator-item overload but has only the array, structure and
        /// block-instance word-alignment check before CheckAlignment.
        /// </summary>
        public double GetOffset(IVPAddressOwner source, IVPAddressOwner predeccessor)
        {
            if(source == null) { throw new ArgumentNullException("The method parameter source is null"); }

            if (predeccessor != null)
            {
                //Arrays & structs need to be word aligned
                if (Calculator.VPS7VariableAddressCalculator.IsAlignmentRequiered(source, predeccessor,
                    S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array | S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure | S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockInstance))
                {
                    return Calculator.VPS7VariableAddressCalculator.SetWordAlignment(source.AddressOffset);
                }
            }
            return Calculator.VPS7VariableAddressCalculator.CheckAlignment(source.DataType,
                GetOffset(source), predeccessor);
        }

        /// <summary>
        /// Returns the stored AddressOffset unchanged; both other overloads start from this value.
        /// </summary>
        public double GetOffset(IVPAddressOwner source)
        {
            if(source == null) { throw new ArgumentNullException("The method parameter source is null"); }

            return source.AddressOffset;
        }
    }
}
