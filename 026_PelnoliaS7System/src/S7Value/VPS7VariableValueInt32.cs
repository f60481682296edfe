using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;


namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Implementiert die Datentypfunktionalitäten des Datentypes VPS71SY.S7.DINT
    /// </summary>
    public class VPS7VariableValueInt32 : VPS7Value<int>, IVPS7VariableValue
    {
        /// <summary>
        /// Der Konstruktor der Klasse Datentyp.
        /// </summary>
        /// <param name="owner"> Die Variable des SPS-Systems (VPS7Variable) </param>
        public VPS7VariableValueInt32(IVPS7Variable owner) : base(owner, 0)
        {

        }

        /// <summary>
        /// Gibt den Sicherungswert des Objektes als String zurück.
        /// </summary>
        public string ValueAsString
        {
            // The value is shown as plain decimal unless the user picked the real format, which
            // shows it in exponent notation.
            get
            {
                if (ValueDisplayFormat != EVPS7VariableValueDisplayFormat.RealFormat)
                {
                    return Convert.ToString(Value);
                }
                else
                {
                    // The en-US culture keeps the decimal point a dot whatever the UI culture is,
                    // so the text can be parsed back the same way.
                    return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", ValueAsRealFormat);
                }
            }
        }

        /// <summary>
        /// Gibt den Sicherungswert des Objektes als String im VPS7-Format
        /// (Kennung#Wert) zurück.
        /// </summary>
        public virtual string ValueAsS7Format => string.Format("L#{0:d}", Value);

        /// <summary>
        /// Gibt den Sicherungswert als String im vom Benutzer ausgewählten Format zurück.
        /// </summary>
        public string ValueAsDisplayFormat
        {
            // Each case returns text in the S7 notation for the chosen format; any format not
            // listed falls back to the L# literal.
            get
            {
                switch (ValueDisplayFormat)
                {
                    case EVPS7VariableValueDisplayFormat.BinaryFormat:
                        return VPS7ValueExtension.FormatValueToBinary(this, Convert.ToInt64(Value));
                    case EVPS7VariableValueDisplayFormat.HexFormat:
                        // X8 always pads to eight hex digits, so a negative value shows its
                        // two's-complement bits, e.g. -1 gives DW#16#FFFFFFFF.
                        return string.Format(@"{0}{1:X8}", "DW#16#", Value);
                    case EVPS7VariableValueDisplayFormat.CharFormat:
                        // Zero is shown as empty text rather than four null characters.
                        if (Value == 0)
                            return "";
                        // GetBytes yields the bytes in machine order and ToUInt32 reads them back
                        // the same way, so this only reinterprets the signed value as unsigned.
                        var bytes = BitConverter.GetBytes(Value);
                        return "'" + VPS7ValueExtension.CastDWordToCharString(this, BitConverter.ToUInt32(bytes, 0)) + "'";

                    case EVPS7VariableValueDisplayFormat.RealFormat:
                        // A nonzero real view is shown directly; only a zero result goes on to the
                        // bit reinterpretation below.
                        if (Math.Abs(ValueAsRealFormat) > 0.0D)
                            return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", ValueAsRealFormat);

                        var bRealBytes = BitConverter.GetBytes(Value);
                        // The 32 bits are handed to the driver helper to read them as an S7 real;
                        // if it refuses, the integer itself is printed in exponent notation.
                        if (VPBindingManager.Instance.S7ComDriverHelper.GetS7RealFromUint(BitConverter.ToUInt32(bRealBytes, 0), out float fRealValue))
                            return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", fRealValue);
                        return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", Value);
                    case EVPS7VariableValueDisplayFormat.TimeFormat:
                        // The value counts milliseconds; multiplying by TicksPerMillisecond
                        // (10000) gives ticks, e.g. 1500 gives a span of 1.5 s. The product is a
                        // long, so it cannot overflow.
                        return VPS7VariableValueIecTime.MakeS7FormatStream(new TimeSpan(Value * TimeSpan.TicksPerMillisecond));
                    case EVPS7VariableValueDisplayFormat.TimeOfDayFormat:
                        return VPS7VariableValueTimeOfDay.MakeS7FormatStream(new TimeSpan(Value * TimeSpan.TicksPerMillisecond));
                    case EVPS7VariableValueDisplayFormat.PointerFormat:
                        // The unchecked cast keeps the bit pattern for negative values. The last
                        // argument asks for English mnemonics when the active mnemonic id is
                        // 0x0409.
                        if (VPS7PointerHelper.PointerToString(unchecked((uint)Value), out var strPointer, VPMnemonicManager.ActiveMnemonicId == 0x0409))
                            return "P#" + strPointer;
                        // If the bits do not form a valid pointer, the plain L# literal is shown
                        // instead.
                        return ValueAsS7Format;
                    default:
                        return ValueAsS7Format;
                } // switch
            } // Get
        }

        /// <summary>
        /// Gibt die typische Verwendung des Datentypes zurück.
        /// </summary>
        public string ValueAsDefaultCall => "MD0";

        /// <summary>
        /// Gets or sets the value as a generic VPValueBase object.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
        object IVPValueBase.Value
        {
            get => Value;
            set
            {
                // Every write goes through TryCast, and the three derived texts are then announced
                // as changed so bound views refresh.
                Value = TryCast(value);
                OnPropertyChanged(nameof(ValueAsString));
                OnPropertyChanged(nameof(ValueAsS7Format));
                OnPropertyChanged(nameof(ValueAsDisplayFormat));
            }
        }

        /// <summary>
        /// Casts the given value to the proper internal format and returns it.
        /// </summary>
        /// <param name="value"> The given value. </param>
        /// <returns>
        /// The given value casting to the internal format
        /// </returns>
        public override int TryCast(object value)
        {
            // The exception is cleared after the base call, so a parse error must be set again by
            // the code below.
            base.TryCast(value);
            S7ValueException = null;

            // In binary format a string is first turned into a number, which then goes through the
            // common cast at the end.
            if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat) && (value is string))
                value = VPS7ValueExtension.FormatBinaryToValue(this, (string)value);
            // In char format a float is not converted; its four IEEE bytes are taken as the
            // integer.
            if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.CharFormat) && (value is float))
            {
                var fValue = (float)value;
                return BitConverter.ToInt32(BitConverter.GetBytes(fValue), 0);
            }

            // Up to four characters fill the bytes in order. Convert.ToByte throws for a character
            // above 255. Bytes without a character are set to zero.
            if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.CharFormat) && (value is string))
            {
                var cBytes = value.ToString().ToCharArray();
                ByteHelper.Instance.Byte0 = cBytes.Length > 0 ? Convert.ToByte(cBytes[0]) : (byte)0;
                ByteHelper.Instance.Byte1 = cBytes.Length > 1 ? Convert.ToByte(cBytes[1]) : (byte)0;
                ByteHelper.Instance.Byte2 = cBytes.Length > 2 ? Convert.ToByte(cBytes[2]) : (byte)0;
                ByteHelper.Instance.Byte3 = cBytes.Length > 3 ? Convert.ToByte(cBytes[3]) : (byte)0;

                // Integer0 reads the four helper bytes back as one Int32.
                return ByteHelper.Instance.Integer0;
            }

            // Text with an exponent such as "1.5E3" is parsed as a float first so the cast below
            // can take it; this parse tries the en-US culture used for display, then the current culture.
            if (value is string tmp && tmp.ToUpper().Contains("E")
                && (float.TryParse(tmp, NumberStyles.Float, CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), out var fNumber)
                    || float.TryParse(tmp, out fNumber)))
                value = fNumber;

            // Null gives 0. Any other value goes to CastTo, whose second argument is passed as
            // true.
            if (value != null)
                return this.CastTo<int>(value, true);
            return 0; // default
        }

        /// <summary>
        /// Verifies that the value being carried is of a valid type.
        /// </summary>
        /// <returns></returns>
        public override int VerifyValue()
        {
            // Clamping runs only with an owner, when both INT limits are near zero, and when the
            // stored value parses as an int; in every other case the stored value is returned
            // unchanged.
            if ((Owner != null)
                && (Math.Abs(S7DataTypeBaseDefinition.DT_S7_INT.MinValue) < Epsilon)
                && (Math.Abs(S7DataTypeBaseDefinition.DT_S7_INT.MaxValue) < Epsilon)
                && int.TryParse(InternalValue.ToString(CultureInfo.InvariantCulture), out var iValue))
            {
                if (iValue < S7DataTypeBaseDefinition.DT_S7_INT.MinValue)
                {
                    // The limit is cast through ushort before it is assigned back to int.
                    iValue = (ushort)S7DataTypeBaseDefinition.DT_S7_INT.MinValue;
                }
                else if (iValue > S7DataTypeBaseDefinition.DT_S7_INT.MaxValue)
                    iValue = (ushort)S7DataTypeBaseDefinition.DT_S7_INT.MaxValue;

                return iValue;
            }
            return InternalValue;
        }

        #region IVPValueBase

        TypeCode IVPValueBase.ValueTypeCode => base.ValueTypeCode;

        EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
        {
            get => base.ValueSubTypeCode;
            set => base.ValueSubTypeCode = value;
        }

        bool IVPValueBase.HasDataError => base.HasDataError;

        #endregion
    } // VPS7VariableValueInt32
}
