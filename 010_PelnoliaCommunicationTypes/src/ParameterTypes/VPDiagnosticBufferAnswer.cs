/*
 * Wraps a sequence of IVPDiagnosticBufferEntryAnswer as a parameter with TypeCode.Object and sub
 * type DiagnosticBuffer. VPParamFactory maps that pair to this class.
 */
using System;
using System.Collections.Generic;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.Communication.Core.Interfaces.ComponentStatus;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    public class VPDiagnosticBufferAnswer : VPParam<IEnumerable<IVPDiagnosticBufferEntryAnswer>>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.DiagnosticBuffer;

        /// <inheritdoc />
        public override IEnumerable<IVPDiagnosticBufferEntryAnswer> TryCast(object value)
        {
            // The value must already implement the sequence type; nothing is converted, and a
            // mismatch throws InvalidCastException.
            if(value != null)
                return (IEnumerable<IVPDiagnosticBufferEntryAnswer>)value;

            // Null gives an empty array, so enumeration needs no null check.
            return new IVPDiagnosticBufferEntryAnswer[] {};
        }
    }
}
