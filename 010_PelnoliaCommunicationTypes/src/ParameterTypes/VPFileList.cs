/*
 * Wraps a sequence of IVPFile as a parameter with TypeCode.Object and sub type FileList, the pair
 * VPParamFactory uses to create it.
 */
using System;
using System.Collections.Generic;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet eine Sammlung von Dateien
    /// </summary>
    class VPFileList : VPParam<IEnumerable<IVPFile>>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.FileList;

        /// <inheritdoc />
        public override IEnumerable<IVPFile> TryCast(object value)
        {
            if (value != null)
            {
                // Cast only; a value of another type throws InvalidCastException, which SetValue
                // records as ErrorCode -3.
                return (IEnumerable<IVPFile>) value;
            }

            // Null gives an empty List rather than an empty array.
            return new List<IVPFile>();
        }
    }
}
