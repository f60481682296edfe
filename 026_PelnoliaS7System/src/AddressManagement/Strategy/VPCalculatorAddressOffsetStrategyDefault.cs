using System;
using System.Collections.Generic;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.AddressManagement.Strategy
{
    /// <summary>
    /// Provides the default calculation logic for the address offset.
    /// </summary>
    public class VPCalculatorAddressOffsetStrategyDefault : IVPCalculatorAddressOffsetStrategy
    {
        /// <summary>
        /// Gets the supportd data types for this strategy 
        /// </summary>
        public IEnumerable<int> SupportedTypes { get { yield break; } }

        /// <summary>
        /// Calculates the byte offset of the source variable regarding 
        /// the predeccessor. 
        /// </summary>
        /// <param name="source">Objecte of type IVPAddressOwner which should be calculated</param>
        /// <param name="predeccessor">Objecte of type IVPAddressOwner that has been precede consequently source</param>
        /// <returns>AddressOffset of the source or ArgumentNullException if the source is null</returns>
        public double GetOffset(IVPAddressCalculatorItem source, IVPS7VariableEnumeratorItem predeccessor)
        {
            // The predecessor is ignored and the source is word aligned on its own. The as-cast
            // turns a source that is not an IVPAddressOwner into null, which then throws.
            return this.GetOffset(source as IVPAddressOwner);
        }

        /// <summary>
        /// Calculates the byte offset of the source variable regarding 
        /// the predeccessor. 
        /// </summary>
        /// <param name="source">Objecte of type IVPAddressOwner which should be calculated</param>
        /// <param name="predeccessor">Objecte of type IVPAddressOwner that has been precede consequently source</param>
        /// <returns>AddressOffset or ArgumentNullException if the source is null</returns>
        public double GetOffset(IVPAddressOwner source, IVPAddressOwner predeccessor)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The method parameter source is null");
            }
            if (predeccessor == null)
            {
                return this.GetOffset(source);
            }
            else
            {
                // The same mask of array, structure and block instance is used here as in the Bool
                // strategy, so the two agree on when alignment is forced.
                if (VPS7VariableAddressCalculator.IsAlignmentRequiered(source, predeccessor, S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array | S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure | S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockInstance))
                {
                    return VPS7VariableAddressCalculator.SetWordAlignment(source.AddressOffset);
                }
            }
            return this.GetOffset(source);
        }

        /// <summary>
        /// Calculates the byte offset of the source variable regarding 
        /// the predeccessor. 
        /// </summary>
        /// <param name="source">Objecte of type IVPAddressOwner which should be calculated</param>
        /// <returns>AddressOffset or ArgumentNullException if the source is null</returns>
        public double GetOffset(IVPAddressOwner source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The method parameter source is null");
            }
            // Every value without a predecessor-based rule is word aligned, even when no
            // predecessor is given.
            return VPS7VariableAddressCalculator.SetWordAlignment(source.AddressOffset);
        }
    }
}
