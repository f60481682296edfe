/*
 * Holds a 32-bit unsigned value that stands for four packed characters and turns it into the
 * character text, the quoted S7 literal, or a binary, decimal or hex display form. Values written
 * through the untyped IVPValueBase.Value setter go through TryCast. TryCast picks the parsing from
 * the current display format and the input type. The setter then raises change notifications for
 * the three text properties that derive from Value.
 */
using System;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.VariableTable;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Code;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// VPS7VariableValueFourChar.
    /// </summary>
    public class VPS7VariableValueFourChar : VPS7Value<uint>, IVPS7VariableValue, IVPValueBase
    {

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="VPS7VariableValueFourChar" /> Klasse.
        /// </summary>
        /// <param name="owner">Variablen Besitzer.</param>
        public VPS7VariableValueFourChar(IVPS7Variable owner) : base(owner, 0)
        {
    
        }
        #region Values

        internal bool HasControlSymbol { get; set; }
        internal bool IsHexFormat { get; set; }

        /// <summary>
        /// Repräsentiert den Projektstring Wert
        /// </summary>
        /// <value>The value as project string.</value>
        public string ValueAsString => this.CastDWordToCharString(Value);

        /// <summary>
        /// Repräsentiert den S7Code Wert.
        /// </summary>
        /// <value>The value as S7 format.</value>
        public string ValueAsS7Format => "'" + this.ValueAsString + "'";


        /// <summary>
        /// The text follows ValueDisplayFormat. Any format without its own case falls back to the
        /// quoted S7 literal.
        /// </summary>
        public string ValueAsDisplayFormat
        {
            get
            {
                switch (ValueDisplayFormat)
                {
                    case EVPS7VariableValueDisplayFormat.BinaryFormat:
                        // The value is widened to Int64 before binary formatting, so the uint
                        // range is kept without a sign.
                        return this.FormatValueToBinary(Convert.ToInt64(Value));
                    case EVPS7VariableValueDisplayFormat.DecimalFormat:
                        return $"{this.CastTo<UInt32>(Value)}";
                    case EVPS7VariableValueDisplayFormat.HexFormat:
                        // The value is padded to eight upper-case hex digits behind the DW#16#
                        // prefix. For example, 0x1A becomes "DW#16#0000001A".
                        return $"DW#16#{this.CastTo<UInt32>(Value):X8}";
                    default:
                        return ValueAsS7Format;
                }

            }
        }


        /// <summary>
        /// This is a fixed quoted literal that does not depend on Value.
        /// </summary>
        public string ValueAsDefaultCall { get { return "'$00'"; } }

        #endregion  Values

        #region IVPValue

        object IVPValueBase.Value
        {
            get { return Value; }
            set
            {
                // A null input resets the value to zero and returns at once, before TryCast and
                // before the property notifications.
                if (value == null)
                {
                    Value = 0;
                    return;
                }

                Value = TryCast(value);

                // These three names are the computed text properties that derive from Value, so
                // bindings on them must be refreshed after every successful set.
                OnPropertyChanged("ValueAsString");
                OnPropertyChanged("ValueAsS7Format");
                OnPropertyChanged("ValueAsDisplayFormat");
            }
        }

        /// <summary>
        /// set char from string
        /// </summary>
        /// <param name="value">char as string</param>
        public override uint TryCast(object value)
        {
            // The stored conversion error is cleared first, so an error from an earlier call does
            // not remain once this conversion starts.
            S7ValueException = null;

            // This check must come before the general string check. Without it, a string of binary
            // digits typed in binary display mode would be packed as characters.
            if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat && value is string)
            {
                // The input is trimmed first, so leading or trailing spaces do not reach the
                // binary parser. The parsed result is then cast to uint.
                value = this.FormatBinaryToValue(((string) value).Trim());
                return this.CastTo<uint>(value);
            }

            if (value is string)
            {
                // In every other display mode, string input is packed from its characters. Input
                // that is not a string is cast numerically.
                return this.CastCharStringToDWord(value.ToString());
            }
            else
                return this.CastTo<uint>(value);
        }

        /// <summary>
        /// The four packed characters exceed the range of the owner's CHAR type, so no range check is done.
        /// </summary>
        public override uint VerifyValue()
        {
            return InternalValue;
        }

        /// <summary>
        /// The explicit interface members forward to the base implementation, so callers through
        /// IVPValueBase see the same type codes and error state.
        /// </summary>
        TypeCode IVPValueBase.ValueTypeCode => base.ValueTypeCode;

        EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode { get => base.ValueSubTypeCode; set => base.ValueSubTypeCode = value; }
        bool IVPValueBase.HasDataError => base.HasDataError;
        #endregion IVPValue
    }
}
