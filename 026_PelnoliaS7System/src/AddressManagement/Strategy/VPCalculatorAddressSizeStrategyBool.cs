using System;
using System.Collections.Generic;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.AddressManagement.Strategy
{
    /// <summary>
    /// Provides a calculation logic of the Bool datatype
    /// </summary>
    public class VPCalculatorAddressSizeStrategyBool : IVPCalculatorAddressSizeStrategy
    {
        /// <summary>
        /// Provides the supported data type of this stragety.
        /// </summary>
        public IEnumerable<int> SupportedTypes { get { yield return (int)S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL; } }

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

            // The count is divided by 10, so a count of 3 gives 0.3. Integer division is avoided
            // by the cast to double.
            return (double)dataType.Count / 10d;
        }

        /// <summary>
        /// Calculates the byte size of the object.
        /// </summary>
        /// <param name="source">The input object, which contains the datatype.</param>
        /// <returns>Size of the datatype in bytes.</returns>
        public double GetSize(IVPAddressOwner source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The method parameter source is null");
            }
            // There is no pointer-mapping check here, unlike the other size strategies; a Bool
            // always takes its count-based size.
            return GetSize(source.DataType);
        }

    }
}
