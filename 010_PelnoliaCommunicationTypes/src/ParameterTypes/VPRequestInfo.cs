/*
 * Wraps a single IVPBlockMonitoringRequest as a parameter with TypeCode.Object and sub type
 * RequestInfo, the pair VPParamFactory maps to this class.
 */
using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet eine Anfrage zur Bausteinbeobachtung.
    /// </summary>
    public class VPRequestInfo : VPParam<IVPBlockMonitoringRequest>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.RequestInfo;

        /// <inheritdoc />
        public override IVPBlockMonitoringRequest TryCast(object value)
        {
            // Unlike the sequence types, null stays null here, since there is no empty default for
            // a single request.
            if (value == null)
                return null;

            return (IVPBlockMonitoringRequest) value;
        }
    }
}
