using System;
using System.Collections.Generic;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.AddressManagement.Strategy
{
    /// <summary>
    /// Provides a calculation logic of the default datatypes.
    /// </summary>
    public class VPCalculatorAddressSizeStrategyDefault : IVPCalculatorAddressSizeStrategy
    {
        /// <summary>
        /// Gets the supportd data types for this strategy 
        /// </summary>
        public IEnumerable<int> SupportedTypes { get { yield break; } }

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
            // Only the types listed below get a size; any other type, for example Bool, String or
            // an array, falls to the default case and gets 0.
            switch (dataType.Type)
            {
                case S7DataTypeBaseDefinition.EVPS7DataTypes.ANY:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.WORD:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.CHAR:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.INT:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DINT:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.REAL:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME_OF_DAY:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.POINTER:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.TIMER:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.COUNTER:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_OB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_FC:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_FB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_DB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SFC:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SFB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SDB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_UDT:
                    // Element size times count, so a type of size 2 with count 5 gives 10 bytes. A
                    // count of 0 gives 0.
                    return dataType.Size * dataType.Count;
                default:
                    return 0;
            }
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
            return this.GetSize(source.DataType);
        }
    }
}
