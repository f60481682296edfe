/*
 * Wraps a sequence of IVPDeviceInfo as a parameter with TypeCode.Object and sub type
 * DeviceInfoArray, the pair VPParamFactory uses to create it.
 */
using System;
using System.Collections.Generic;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// DeviceInfo-Array-ValueTyp
    /// </summary>
    public class VPDeviceInfoArray : VPParam<IEnumerable<IVPDeviceInfo>>
    {
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.DeviceInfoArray;

        public override IEnumerable<IVPDeviceInfo> TryCast(object value)
        {
            // Cast only, not converted: a value of another type throws InvalidCastException, which
            // SetValue turns into ErrorCode -3.
            if (value != null)
                return (IEnumerable<IVPDeviceInfo>)value;

            // Null yields an empty array rather than null.
            return new IVPDeviceInfo[]{} ;
        }
    }
}
