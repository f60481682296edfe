using System;
using System.Collections.Generic;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.AddressManagement.Strategy
{
    /// <summary>
    /// Provides a calculation logic of the arrays
    /// </summary>
    public class VPCalculatorAddressSizeStrategyArray : IVPCalculatorAddressSizeStrategy
    {
        /// <summary>
        /// Provides the supported data type of this stragety.
        /// </summary>
        public IEnumerable<int> SupportedTypes { get { yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE; } }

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
            // Returns 0 here, so the array size does not come from this method.
            return 0;
        }

        /// <summary>
        /// Calculates the byte size of the object.
        /// </summary>
        /// <param name="source">The input object, which contains the datatype.</param>
        /// <returns>Size of the object in bytes..</returns>
        public double GetSize(IVPAddressOwner source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The method parameter source is null");
            }
            // Only pointer mapping gives an array a non-zero size here (6 bytes); otherwise the
            // result is 0.
            return VPS7VariableAddressCalculator.IsPointerMapping(source) ? 6 : this.GetSize(source.DataType);
        }
    }
}
