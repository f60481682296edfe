using System;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet ein Int32-Objekt
    /// </summary>
    internal class VPInt32 : VPParam<Int32>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Int32;

        /// <inheritdoc />
        public override int TryCast(object value)
        {
            // hat noch keinen Wert
            // Zulässige Werte sind numberal values & string
            if (value != null)
            {
                // Fractional numbers are rounded to the nearest integer, with ties going to even;
                // for example 2.5 becomes 2 and 3.5 becomes 4.
                var convert = System.Convert.ChangeType(value, TypeCode.Int32);
                if (convert != null)
                {
                    return (int)convert;
                }
            }

            // Gives zero.
            return 0;
        }
    }
}
