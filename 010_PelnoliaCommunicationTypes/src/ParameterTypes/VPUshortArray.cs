/*
 * Holds a UInt16 array as a parameter with TypeCode.Object and sub type UShortArray, the pair
 * VPParamFactory maps to this class.
 */
using System;

using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet ein UInt16-Array.
    /// </summary>
    public class VPUshortArray : VPParam<UInt16[]>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.UShortArray;

        /// <inheritdoc />
        public override UInt16[] TryCast(object value)
        {
            // A reference cast, so the caller's array is stored; an int[] or other type throws
            // InvalidCastException.
            if (value != null)
                return (UInt16[])value;

            // Null gives an empty ushort array.
            return new ushort[] { };
        }
    }
}
