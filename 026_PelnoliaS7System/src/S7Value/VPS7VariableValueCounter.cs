using System;
using System.Globalization;
// ReSharper disable once RedundantUsingDirective
using JetBrains.Annotations;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Exception;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Defines a class VPS7VariableValueCounter to handle variable values as a counter type.
    /// </summary>
    /// <remarks>
    /// A counter: Data in BCD has a range of 3 digits for counters and a range of 7 digits for times.
    /// Data is entered and displayed in decimal form. The combination of number format and identifier
    /// is displayed as an error in the symbol table. Status display format for counters: C (0 to 999)
    /// </remarks>
    public class VPS7VariableValueCounter : VPS7VariableValueUInt16
    {
        #region Properties
        /// <summary>
        /// Gets the value on the specified format.
        /// </summary>
        /// <value>The value on the current value display format.</value>
        public override string ValueAsS7Format
        {
            get
            {
                try
                {
                    // The value is masked to its low 12 bits, three hex nibbles, and printed as
                    // hex so each nibble shows as one BCD digit; raw 0x0123 gives "C#123".
                    return string.Format("C#{0:X}", (Value & 0xFFF));
                }
                catch (VPS7ValueException s7Ex)
                {
                    // A failed format is kept on the value instead of thrown, and the getter falls
                    // through to the placeholder text.
                    S7ValueException = s7Ex;
                }
                return "C#???";
            }
        }

        /// <summary>
        /// Gets the value on the specified format.
        /// </summary>
        /// <value>The value on the current value display format.</value>
        public override string ValueAsDisplayFormat
        {
            get
            {
                switch (ValueDisplayFormat)
                {
                    case EVPS7VariableValueDisplayFormat.BinaryFormat:
                        // Binary view uses the full 16-bit value, so bits above the three BCD
                        // digits stay visible here.
                        return this.FormatValueToBinary(Convert.ToInt64(Value));
                    case EVPS7VariableValueDisplayFormat.HexFormat:
                        // Hex view uses the same 12-bit mask as the S7 format but pads to four
                        // digits, so 0x0123 shows as "W#16#0123".
                        return string.Format("W#16#{0:X4}", (Value & 0xFFF));
                    default:
                        return ValueAsS7Format;
                }
            }
        }
        #endregion // Properties

        #region Methods
        /// <summary>
        /// Tries the cast generic type of value into sub type of value.
        /// </summary>
        /// <param name="value">The value which should be have the correct format.</param>
        /// <returns>System.UInt16.</returns>
        [NotNull]
        public override ushort TryCast(object value)
        {
            // validation stage #1
            if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.HexFormat)
            {
                ushort tempValue;
                // ReSharper disable once AssignNullToNotNullAttribute
                if (ushort.TryParse(value != null ? value.ToString() : null, out tempValue))
                {
                    // In hex mode the typed decimal digits are read as BCD nibbles: input "291" is
                    // 0x0123 after masking, printed as "123" and parsed back as hex, giving 0x0123
                    // again.
                    return ushort.Parse(string.Format("{0:X}", tempValue & 0xFFF), NumberStyles.AllowHexSpecifier);
                }
            }
            // Any other format, or text that is not a plain unsigned 16-bit number, goes through
            // the base UInt16 cast.
            return base.TryCast(value);
        }

        /// <summary>
        /// Verifies the value when it is changing.
        /// </summary>
        /// <returns>System.UInt16.</returns>
        public override ushort VerifyValue()
        {
            // The hex text of the masked value reads as the decimal counter value when every
            // nibble is a BCD digit; a nibble A to F makes TryParse fail and the value is left as
            // it is.
            var s7Text = string.Format("{0:X}", (Value & 0xFFF));
            ushort s7Value;
            if (!string.IsNullOrEmpty(s7Text) && ushort.TryParse(s7Text, out s7Value))
            {
                // Counters span 0 to 999, so a larger value is clamped to BCD 999, which is
                // 0x0999.
                if (s7Value > 999)
                {
                    Value = ushort.Parse("999", NumberStyles.AllowHexSpecifier);
                }
            }
            return Value;
        }
        #endregion // Methods

        #region Internals
        internal static string MakeS7FormatStream(ushort counterValue)
        {
            // The counter is rendered from its BCD form, so 0x0123 gives "C#123".
            return string.Format("C#{0:X}", MakeBcdStruct(counterValue)).ToString(CultureInfo.CurrentCulture);
        }

        internal static ushort MakeBcdStruct(ushort counterValue)
        {
            ushort bcd = 0;
            // Four hex digits of the masked value are parsed back as a hex number, so the result
            // has the same bits as the masked input; the range check below then compares that
            // number against 999.
            var stream = string.Format("{0:X4}", (counterValue & 0xFFF));
            if (!string.IsNullOrEmpty(stream))
            {
                if (!ushort.TryParse(stream, NumberStyles.HexNumber,
                    CultureInfo.CurrentCulture, out bcd) || bcd > 999)
                {
                    // An out-of-range or unparsable value is only logged, and the method still
                    // returns the parsed bits, or zero if parsing failed.
                    VPLoggingFunctions.Error(new object(),
                        new VPS7ValueException("VPS7VariableValueCounter", "::MakeS7FormatStream",
                            EVPS7ValueExceptionCode.InvalidCast));
                }
            }
            return bcd;
        }
        #endregion // Internals

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7VariableValueCounter" /> class.
        /// </summary>
        /// <param name="owner">The variable which should be owner of this value.</param>
        public VPS7VariableValueCounter(IVPS7Variable owner)
            : base(owner)
        {
        }
    }
}
