using System;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet ein String-Objekt
    /// </summary>
    public class VPString :VPParam<String>
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.String;

        /// <inheritdoc />
        public override string TryCast(object value)
        {
            // hat noch keinen Wert
            // Zulässige Werte sind numberal values & string
            if (value != null)
            {
                // Any IConvertible value works, for example 42 gives "42"; the string uses the
                // current culture's formatting.
                var convert = System.Convert.ChangeType(value, TypeCode.String);
                if (convert != null)
                {
                    return (string)convert;
                }
            }

            // Gives an empty string.
            return string.Empty;
        }
    }
}
