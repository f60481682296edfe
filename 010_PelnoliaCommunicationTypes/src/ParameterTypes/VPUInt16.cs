using System;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet ein UInt16-Objekt
    /// </summary>
    public class VPUInt16 : VPParam<UInt16>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.UInt16;

        /// <inheritdoc />
        public override UInt16 TryCast(object value)
        {
            // hat noch keinen Wert
            // Zulässige Werte sind numberal values & string
            if (value != null)
            {
                // Negative input and values above 65535 throw an OverflowException.
                var convert = System.Convert.ChangeType(value, TypeCode.UInt16);
                if (convert != null)
                {
                    return (UInt16)convert;
                }
            }

            // Gives zero.
            return 0;
        }
    }
}
