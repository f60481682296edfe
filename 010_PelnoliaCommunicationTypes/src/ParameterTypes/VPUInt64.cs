using System;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet ein UInt64-Objekt
    /// </summary>
    class VPUInt64 : VPParam<UInt64>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.UInt64;

        /// <inheritdoc />
        public override UInt64 TryCast(object value)
        {
            // hat noch keinen Wert
            // Zulässige Werte sind numberal values & string
            if (value != null)
            {
                // Any negative input throws an OverflowException.
                var convert = System.Convert.ChangeType(value, TypeCode.UInt64);
                if (convert != null)
                {
                    return (UInt64)convert;
                }
            }

            // Gives zero.
            return 0;
        }
    }
}
