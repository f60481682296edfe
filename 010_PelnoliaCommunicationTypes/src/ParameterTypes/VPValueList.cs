/*
 * Wraps a sequence of IVPValue as a parameter with TypeCode.Object and sub type ValueArray, the
 * pair VPParamFactory uses to create it.
 */
using System;
using System.Collections.Generic;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet eine Liste von Werten.
    /// </summary>
    public class VPValueList : VPParam<IEnumerable<IVPValue>>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.ValueArray;

        /// <inheritdoc />
        public override IEnumerable<IVPValue> TryCast(object value)
        {
            // Cast only; a value of another type throws InvalidCastException, which SetValue
            // records as ErrorCode -3.
            if (value != null)
                return (IEnumerable<IVPValue>) value;

            // Null gives an empty List rather than null.
            return new List<IVPValue>();
        }
    }
}
