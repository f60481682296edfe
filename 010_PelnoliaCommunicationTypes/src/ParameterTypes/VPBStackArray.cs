/*
 * Wraps a sequence of IVPBStackEntryAnswer items as a parameter with TypeCode.Object and sub type
 * BStackArray. VPParamFactory uses that same pair to create it.
 */
using System;
using System.Collections.Generic;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.Communication.Core.Interfaces.ComponentStatus;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet eine Bstack-Array
    /// </summary>
    class VPBStackArray : VPParam<IEnumerable<IVPBStackEntryAnswer>>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.BStackArray;

        /// <inheritdoc />
        public override IEnumerable<IVPBStackEntryAnswer> TryCast(object value)
        {
            // A non-null value is cast, not converted, so any other type throws
            // InvalidCastException, and VPParam.SetValue records that as ErrorCode -3.
            if (value != null)
                return (IEnumerable<IVPBStackEntryAnswer>) value;

            // Null gives an empty array, so callers can enumerate without a null check.
            return new IVPBStackEntryAnswer[0];
        }
    }
}
