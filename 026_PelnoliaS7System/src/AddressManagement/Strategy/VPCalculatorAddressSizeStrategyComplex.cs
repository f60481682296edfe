using System;
using System.Collections.Generic;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.AddressManagement.Strategy
{
    /// <summary>
    /// Provides a calculation logic of complex datatypes.
    /// </summary>
    public class VPCalculatorAddressSizeStrategyComplex : IVPCalculatorAddressSizeStrategy
    {
        /// <summary>
        /// Provides the supported data type of this stragety.
        /// </summary>
        public IEnumerable<int> SupportedTypes
        {
            get
            {
                // All four structure and list kinds share one rule: a size of 0 unless pointer
                // mapped.
                yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCT;
                yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.LIST;
                yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCT_S7_1200;
                yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.LIST_S7_1200;
            }
        }

        /// <summary>
        /// Calculates the byte size of the datatype object. 
        /// </summary>
        /// <param name="dataType">The datatype for calculating the size.</param>
        /// <returns>Size of the datatype in bytes.</returns>
        public double GetSize(IVPS7DataType dataType)
        {
            if (dataType == null)
            {
                throw new ArgumentNullException("The method parameter dataType is null");
            }
            // Structures return 0 here, so their size does not come from this method.
            return 0;
        }

        /// <summary>
        /// Calculates the byte size of the object.
        /// </summary>
        /// <param name="source">The input object, which contains the datatype.</param>
        /// <returns>Size of the datatype in bytes (if the variable  is not a pointer mapping variable )</returns>
        public double GetSize(IVPAddressOwner source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The method parameter source is null");
            }
            // A pointer-mapped structure or list takes 6 bytes; otherwise the size is 0.
            return VPS7VariableAddressCalculator.IsPointerMapping(source) ? 6 : this.GetSize(source.DataType);
        }
    }
}
