/*
 * Wraps a single IVPMemoryDataAnswer as a parameter with TypeCode.Object and sub type MemoryData,
 * which VPParamFactory maps to this class.
 */
using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.Communication.Core.Interfaces.ComponentStatus;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet Speicherdaten
    /// </summary>
    class VPMemoryData : VPParam<IVPMemoryDataAnswer>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.MemoryData;

        /// <inheritdoc />
        public override IVPMemoryDataAnswer TryCast(object value)
        {
            // There is no null branch: null casts to null, so TryCast(null) returns null, and any
            // other type throws InvalidCastException.
            return (IVPMemoryDataAnswer) value;
        }
    }
}
