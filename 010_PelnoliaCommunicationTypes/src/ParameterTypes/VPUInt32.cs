using System;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet ein UInt32-Objekt
    /// </summary>
    public class VPUInt32 : VPParam<UInt32>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.UInt32;

        /// <inheritdoc />
        public override UInt32 TryCast(object value)
        {
            // hat noch keinen Wert
            // Zulässige Werte sind numberal values & string
            if (value != null)
            {
                // Negative input and values above 4294967295 throw an OverflowException.
                var convert = System.Convert.ChangeType(value, TypeCode.UInt32);
                if (convert != null)
                {
                    return (UInt32)convert;
                }
            }

            // Gives zero.
            return 0;
        }
    }
}
