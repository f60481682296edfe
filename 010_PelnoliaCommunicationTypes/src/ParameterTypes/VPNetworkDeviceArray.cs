/*
 * Wraps a sequence of IVPNetworkAdapter as a parameter with TypeCode.Object and sub type
 * NetworkDeviceArray. VPParamFactory uses that pair to create it.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet eine Sammlung von Netzwerkadaptern
    /// </summary>
    class VPNetworkDeviceArray : VPParam<IEnumerable<IVPNetworkAdapter>>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.NetworkDeviceArray;

        /// <inheritdoc />
        public override IEnumerable<IVPNetworkAdapter> TryCast(object value)
        {
            if (value != null)
            {
                // Cast only; a non-matching value throws InvalidCastException, which SetValue
                // records as ErrorCode -3.
                return (IEnumerable<IVPNetworkAdapter>)value;
            }

            // Null yields an empty array, so callers can enumerate directly.
            return new IVPNetworkAdapter[] {};
        }
    }
}
