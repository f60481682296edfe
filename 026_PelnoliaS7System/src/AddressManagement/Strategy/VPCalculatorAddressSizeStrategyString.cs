using System;
using System.Collections.Generic;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.AddressManagement.Strategy
{
    /// <summary>
    /// Provides a calculation logic of the string datatypes.
    /// </summary>
    public class VPCalculatorAddressSizeStrategyString : IVPCalculatorAddressSizeStrategy
    {
        /// <summary>
        /// Provides the supported data type of this stragety.
        /// </summary>
        public IEnumerable<int> SupportedTypes { get { yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.STRING; } }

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
            // Characters times element size, plus 2 bytes; a capacity of 10 with size 1 gives 12
            // bytes.
            return dataType.Size * (double)dataType.Capacity + 2;
        }

        /// <summary>
        /// Calculates the byte size of the object.
        /// </summary>
        /// <param name="source">The input object, which contains the datatype.</param>
        /// <returns>Size of the string datatypen in bytes (if the variable  is not a pointer mapping variable ).</returns>
        public double GetSize(IVPAddressOwner source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The method parameter source is null");
            }
            // A pointer-mapped string takes 6 bytes, whatever its capacity.
            return VPS7VariableAddressCalculator.IsPointerMapping(source) ? 6 : this.GetSize(source.DataType);
        }
    }
}
