using System;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Verwaltet ein Boolean-Objekt
    /// </summary>
    public class VPBoolean : VPParam<bool> 
    {
        /// <inheritdoc />
        public override TypeCode ValueTypeCode => TypeCode.Boolean;

        /// <summary>
        /// <inheritdoc cref="VPParam{T}" />
        /// </summary>
        public override bool TryCast(object value)
        {
            // hat noch keinen Wert
            // Zulässige Werte sind numberal values & string
            if (value != null)
            {
                // Numbers map to false only when zero; strings must read "True" or "False",
                // otherwise a FormatException reaches SetValue.
                var convert = System.Convert.ChangeType(value, TypeCode.Boolean);
                if (convert != null)
                {
                    return (bool)convert;
                }

            }

            // Only reached for null input, which SetValue already rejects before calling this.
            return false;
        }
    }
}
