/*
 * Wraps a single IVPBlockStatusCallingInfo as a parameter with TypeCode.Object and sub type
 * StatusCallingInfo, which VPParamFactory uses to create it.
 */
using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.Communication.Core.Interfaces.ComponentStatus;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet eine Information zum Statusaufruf eines Bausteins.
    /// </summary>
    class VPStatusCallingInfo : VPParam<IVPBlockStatusCallingInfo>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.StatusCallingInfo;

        /// <inheritdoc />
        public override IVPBlockStatusCallingInfo TryCast(object value)
        {
            // Null is passed through as null because there is no empty default object.
            if (value == null)
                return null;

            // A value of another type throws InvalidCastException, which SetValue records as
            // ErrorCode -3.
            return (IVPBlockStatusCallingInfo) value;
        }
    }
}
