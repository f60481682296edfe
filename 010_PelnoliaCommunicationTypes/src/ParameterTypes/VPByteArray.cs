/*
 * Holds a raw byte array as a parameter. VPParamFactory creates it for TypeCode.Object with sub
 * type ByteArray.
 */
using System;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// ByteArray-ValueTyp
    /// </summary>
    public class VPByteArray : VPParam<Byte[]>
    {
        public override TypeCode ValueTypeCode => TypeCode.Object;

        /// <inheritdoc />
        public override EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.ByteArray;

        public override Byte[] TryCast(object value)
        {
            // A reference cast, so the caller's array instance itself is stored.
            if (value != null)
                return (Byte[])value;

            return new Byte[] { };
        }
    }
}
