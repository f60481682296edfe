using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;


namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Implementiert die Datentypfunktionalitäten des Datentypes VPS71SY.S7.INT
    /// </summary>
    public class VPS7VariableValueInt16 : VPS7Value<short>, IVPS7VariableValue
    {
        /// <summary>
        /// Der Konstruktor der Klasse Datentyp.
        /// </summary>
        /// <param name="owner"> Die Variable des SPS-Systems (VPS7Variable) </param>
        public VPS7VariableValueInt16(IVPS7Variable owner) : base(owner, 0)
        {
        }

        /// <summary>
        /// Gibt den Sicherungswert des Objektes als String zurück.
        /// </summary>
        public string ValueAsString => Convert.ToString(Value);

        /// <summary>
        /// Gibt den Sicherungswert des Objektes als String im VPS7-Format
        /// (Kennung#Wert) zurück.
        /// </summary>
        public string ValueAsS7Format => string.Format("{0:d}", Value);

        /// <summary>
        /// Gibt den Sicherungswert als String im vom Benutzer ausgewählten Format zurück.
        /// </summary>
        public string ValueAsDisplayFormat
        {
            // Each case returns text in the S7 notation for the chosen format; unlisted formats
            // fall back to the plain decimal text.
            get
            {
                switch (ValueDisplayFormat)
                {
                    case EVPS7VariableValueDisplayFormat.BinaryFormat:
                        return VPS7ValueExtension.FormatValueToBinary(this, Convert.ToInt64(Value));
                    case EVPS7VariableValueDisplayFormat.DecimalFormat:
                        return string.Format("{0:d}", Value);
                    case EVPS7VariableValueDisplayFormat.HexFormat:
                        // X4 pads to four hex digits, so a negative short shows its
                        // two's-complement bits, e.g. -1 gives W#16#FFFF.
                        return string.Format(@"{0}{1:X4}", "W#16#", Value);
                    case EVPS7VariableValueDisplayFormat.CharFormat:
                        // Zero is shown as empty text rather than two null characters.
                        if (Value == 0)
                            return "";
                        var bytes = BitConverter.GetBytes(Value);
                        return "'" + VPS7ValueExtension.CastWordToCharString(this, BitConverter.ToUInt16(bytes, 0)) + "'";
                    case EVPS7VariableValueDisplayFormat.S5TimeFormat:
                        // The bytes are reversed so index 0 is the high byte. On a little-endian
                        // machine, 0x1234 gives the bytes 0x12, 0x34.
                        var bS5TimeBytes = BitConverter.GetBytes(Value).Reverse().ToArray();
                        // The three lower nibbles must each be a BCD digit (0-9) before the value
                        // is read as an S5 time; otherwise the raw value is shown as 16#hex.
                        if ((bS5TimeBytes[0] & 0xF) < 10 && (bS5TimeBytes[0] >> 4 & 0xF) < 10 && (bS5TimeBytes[1] & 0xF) < 10)
                        {
                            return "S5T#" + S7DataTypeBaseDefinition.DT_S5_TIME.ByteToValueString(bS5TimeBytes);
                        }

                        return string.Format("16#{0:X4}", Value);
                    case EVPS7VariableValueDisplayFormat.CounterFormat:
                        var bCounterBytes = BitConverter.GetBytes(Value).Reverse().ToArray();
                        // The high byte's low nibble and both nibbles of the low byte must be BCD
                        // digits; e.g. 0x0123 gives C#123, with the digits printed from the
                        // highest to the lowest nibble.
                        if ((bCounterBytes[0] & 0xF) < 10 && (bCounterBytes[1] & 0xF) < 10 && (bCounterBytes[1] >> 4 & 0xF) < 10)
                        {
                            // Only the checked nibbles are printed; the top nibble is ignored.
                            return $"C#{bCounterBytes[0] & 0xF}{bCounterBytes[1] >> 4 & 0xF}{bCounterBytes[1] & 0xF}";
                        }

                        return string.Format("16#{0:X4}", Value);

                    case EVPS7VariableValueDisplayFormat.DateFormat:
                        var bDateBytes = BitConverter.GetBytes(Value);
                        // The 16 bits are read unsigned as a day count added to the base
                        // timestamp, so a negative short counts as a day number above 32767.
                        return VPS7VariableValueDate.MakeS7FormatStream(VPBaseDateTimestamps.S7TimestampBase90Instance.AddDays(BitConverter.ToUInt16(bDateBytes, 0)));
                    default:
                        return ValueAsS7Format;
                } // switch

            } // Get
        }

        /// <summary>
        /// Gibt die typische Verwendung des Datentypes zurück.
        /// </summary>
        public string ValueAsDefaultCall => "MW0";

        /// <summary>
        /// Gets or sets the value as a generic VPValueBase object.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
        object IVPValueBase.Value
        {
            get => Value;
            set
            {
                // Every write goes through TryCast, and the derived texts are then announced as
                // changed so bound views refresh.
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
        public override short TryCast(object value)
        {

            // Unlike the 32-bit class, this override does not call the base TryCast.
            S7ValueException = null;

            if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat) && (value is string))
                value = VPS7ValueExtension.FormatBinaryToValue(this, (string)value);

            if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.CharFormat) && (value is string))
            {
                // Up to two characters fill the low two bytes of the shared ByteHelper. A
                // character above 255 throws. Bytes for missing characters are zero.
                var cBytes = ((string)value).ToCharArray();
                ByteHelper.Instance.Byte0 = cBytes.Length > 0 ? Convert.ToByte(cBytes[0]) : (byte)0;
                ByteHelper.Instance.Byte1 = cBytes.Length > 1 ? Convert.ToByte(cBytes[1]) : (byte)0;
                return ByteHelper.Instance.Short0;
            }

            // Null gives 0. Any other value goes to CastTo, whose second argument is passed as
            // true.
            if (value != null)
                return this.CastTo<short>(value, true);
            return 0; // default
        }

        /// <summary>
        /// Verifies that the value being carried is of a valid type.
        /// </summary>
        /// <returns></returns>
        public override short VerifyValue()
        {
            // No range check is done; the stored short is returned as it is.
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
    } // VPS7VariableValueInt16
}
