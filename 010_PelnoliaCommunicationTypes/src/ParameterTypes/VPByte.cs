using System;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet eine Byte-Instanz
    /// </summary>
    public class VPByte : VPParam<byte>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Byte;

        /// <inheritdoc />
        public override byte TryCast(object value)
        {
            // hat noch keinen Wert
            // Zulässige Werte sind numberal values & string
            if (value != null)
            {
                // Values outside 0 to 255 throw an OverflowException, which SetValue records as
                // error code -3 because it has no handler of its own.
                var convert = System.Convert.ChangeType(value, TypeCode.Byte);
                if (convert != null)
                {
                    return (byte)convert;
                }
            }

            // Gives zero.
            return new byte();
        }
    }

}
