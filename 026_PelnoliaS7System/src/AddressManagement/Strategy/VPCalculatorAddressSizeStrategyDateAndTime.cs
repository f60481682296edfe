using System;
using System.Collections.Generic;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.AddressManagement.Strategy
{
    /// <summary>
    /// Provides a calculation logic of the DateAndTime datatype
    /// </summary>
    public class VPCalculatorAddressSizeStrategyDateAndTime : IVPCalculatorAddressSizeStrategy
    {
        /// <summary>
        /// Provides the supported data type of this stragety.
        /// </summary>
        public IEnumerable<int> SupportedTypes { get { yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME; } }

        /// <summary>
        /// Calculates the byte size of the datatype object. 
        /// </summary>
        /// <param name="dataType">The datatype for calculating the size.</param>
        /// <returns>Size of the data type in bytes.</returns>
        public double GetSize(IVPS7DataType dataType)
        {
            if (dataType == null)
            {
                throw new ArgumentNullException("The method parameter dataType is null");
            }
            // A fixed size of 8 bytes, whatever the count or capacity of the type.
            return 8;
        }

        /// <summary>
        /// Calculates the byte size of the object.
        /// </summary>
        /// <param name="source">The input object, which contains the datatype.</param>
        /// <returns>Size of the object in bytes.</returns>
        public double GetSize(IVPAddressOwner source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The method parameter source is null");
            }
            // A pointer-mapped variable takes 6 bytes instead of its own type size. The same rule
            // is used in the array, complex and string strategies.
            return VPS7VariableAddressCalculator.IsPointerMapping(source) ? 6 : this.GetSize(source.DataType);
        }

    }
}
