/*
 * Converts between raw numbers and the text forms of STEP 7 variable values: binary bit streams,
 * character strings with $ escape sequences, dates, times and typed numbers. The generic CastTo
 * reduces a value to a long and reads it back at the target width through ByteHelper. If that
 * fails with forceCast off, it records a VPS7ValueException on the variable value; with forceCast
 * on, it falls back to CastToExplicite. CastToExplicite chooses a path by display format, using
 * CastToTimeSpan or CastToDateTime, and calls CastTo again with forceCast off.
 * InterpretControlSymbolSequence sets IsHexFormat on a char value, and CastS7CharToString reads it
 * later, so the escape notation used on input is kept on output. The initial-value helpers expand
 * comma lists, repeat groups and index;value pairs into dictionaries keyed by element index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Exception;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPOnlineManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPException;

namespace Pelnolia.S7System.Extension
{
    /// <summary>
    /// A static class, so its only shared state is the read-only list of control sequences filled
    /// by the static constructor.
    /// </summary>
    public static class VPS7ValueExtension
    {
        //These are the STEP 7 control sequences.
        private static readonly IList<String> StringControlSequences;

        /// <summary>
        /// Runs once, before any member is used, so the sequence list is ready before
        /// GetControlSequenceOffsetOfString reads it.
        /// </summary>
        static VPS7ValueExtension()
        {
            // Each sequence appears in both its letter form and its two-digit hex form.
            // GetControlSequenceOffsetOfString adds up Length - 1 for each entry it finds, so "$L"
            // counts as 1 and "$0A" counts as 2.
            StringControlSequences = new List<String>
            {
                "$L", "$0A",
                "$P", "$0C",
                "$N", "$R", "$0D",
                "$T", "$09",
                "$$", "$26",
                "$\'", "$27"
            };
        }

        #region internal static methods

        /// <summary>
        /// Writes the eight bits with bit 7 first and an underscore between the nibbles. For
        /// example, 5 gives "0000_0101" and 0xA3 gives "1010_0011".
        /// </summary>
        internal static string Make8BitBinaryStream(byte value)
        {
            //binary stream: 7654 3210
            bool bit0 = ByteHelper.GetBit(value, 0);
            bool bit1 = ByteHelper.GetBit(value, 1);
            bool bit2 = ByteHelper.GetBit(value, 2);
            bool bit3 = ByteHelper.GetBit(value, 3);
            bool bit4 = ByteHelper.GetBit(value, 4);
            bool bit5 = ByteHelper.GetBit(value, 5);
            bool bit6 = ByteHelper.GetBit(value, 6);
            bool bit7 = ByteHelper.GetBit(value, 7);

            // The arguments are passed bit0..bit7 as indexes 0..7, and the format string lists
            // them in reverse, {7} down to {0}, which puts the most significant bit on the left.
            return String.Format("{7}{6}{5}{4}_{3}{2}{1}{0}",
                                 bit0 ? 1 : 0,
                                 bit1 ? 1 : 0,
                                 bit2 ? 1 : 0,
                                 bit3 ? 1 : 0,
                                 bit4 ? 1 : 0,
                                 bit5 ? 1 : 0,
                                 bit6 ? 1 : 0,
                                 bit7 ? 1 : 0);
        }

        /// <summary>
        /// Joins the high byte and the low byte in that order, so 0x1234 gives
        /// "0001_0010_0011_0100". Each byte is built by Make8BitBinaryStream.
        /// </summary>
        internal static string Make16BitBinaryStream(long value)
        {
            //binary stream: high byte, then low byte
            byte low = ByteHelper.Instance.LoByte(value);
            byte hi = ByteHelper.Instance.HiByte(value);

            // The format string swaps the arguments: {1} is the high byte and comes first, even
            // though low is passed first.
            return String.Format("{1}_{0}", Make8BitBinaryStream(low), Make8BitBinaryStream(hi));
        }

        /// <summary>
        /// Same scheme as the 16-bit version, one level up: the high word's stream comes before the
        /// low word's. Each word is rendered by Make16BitBinaryStream, so a result has eight
        /// underscore-separated nibble groups.
        /// </summary>
        internal static string Make32BitBinaryStream(long value)
        {
            //binary stream: high word, then low word
            ushort low = ByteHelper.Instance.LoWord(value);
            ushort hi = ByteHelper.Instance.HiWord(value);

            return String.Format("{1}_{0}", Make16BitBinaryStream(low), Make16BitBinaryStream(hi));
        }

        /// <summary>
        /// Splits the value into two 32-bit halves and writes the high half first, giving sixteen
        /// nibble groups in all. FormatBinaryToValue handles at most eight of these.
        /// </summary>
        internal static string Make64BitBinaryStream(long value)
        {
            //binary stream: high double word, then low double word
            int low = ByteHelper.Instance.LoInt32(value);
            int hi = ByteHelper.Instance.HiInt32(value);

            return String.Format("{1}_{0}", Make32BitBinaryStream(low), Make32BitBinaryStream(hi));
        }

        /// <summary>
        /// Reads a string of bit characters with the most significant bit first, so "00000101"
        /// gives 5. Only '1' sets a bit; every other character, including separators, counts as 0.
        /// </summary>
        internal static byte MakeByte(char[] bits)
        {
            byte result = 0;
            var chars = new List<char>();
            chars.AddRange(bits);
            // The string is reversed so that the last character becomes index 0, the least
            // significant bit, which matches the order written by Make8BitBinaryStream.
            chars.Reverse();

            for (byte b = 0; b < chars.Count; b++)
                result = ByteHelper.SetBit(result, b, chars[b] == '1');

            return result;
        }

        /// <summary>
        /// Casts the value.
        /// </summary>
        /// <typeparam name="TType">The type of the type.</typeparam>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>TType.</returns>
        internal static TType CastToExplicite<TType>(IVPS7VariableValue variableValue, object value)
        {
            // Fallback used by CastTo when forceCast is set. It converts by display format and
            // calls CastTo with forceCast false, which stops CastTo from coming back here and
            // looping. Null inputs and unlisted formats return default(TType).
            if (variableValue == null)
            {
                return default(TType);
            }

            if (value == null)
                return default(TType);

            switch (variableValue.ValueDisplayFormat)
            {
                case EVPS7VariableValueDisplayFormat.CharFormat:
                    //if the value is not a int32/float value, there is no way to convert though.
                    var bytes = VPEncodings.CompilerEncoding.GetBytes(value.ToString());
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        var b = bytes[i];
                        return variableValue.CastTo<TType>(b, false);
                    }
                    break;
                case EVPS7VariableValueDisplayFormat.RealFormat:
                    float resultS5TimeValue;
                    float.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out resultS5TimeValue);
                    break;
                case EVPS7VariableValueDisplayFormat.TimeFormat:
                case EVPS7VariableValueDisplayFormat.TimeOfDayFormat:
                case EVPS7VariableValueDisplayFormat.TimerFormat:
                    // Time, time-of-day and timer values become their whole number of
                    // milliseconds. For example, "1500" becomes a 1.5 s TimeSpan and then 1500.
                    var timeSpan = variableValue.CastToTimeSpan(value);
                    return variableValue.CastTo<TType>((int)timeSpan.TotalMilliseconds, false);
                case EVPS7VariableValueDisplayFormat.S5TimeFormat:
                    // The milliseconds are divided by the time base that GetTimeBaseCode picks for
                    // their size. If it picks Raster100Msec, 2500 ms becomes 25. OutOfBounds is
                    // handled like the 10 s base.
                    var timeSpanS5 = variableValue.CastToTimeSpan(value);
                    var s5Millisecs = (long)timeSpanS5.TotalMilliseconds;
                    switch (VPS7VariableValueS5Time.GetTimeBaseCode(s5Millisecs))
                    {
                        case VPS7VariableValueS5Time.EVPTimeBaseCode.Raster10Msec:
                            s5Millisecs = s5Millisecs / 10;
                            break;
                        case VPS7VariableValueS5Time.EVPTimeBaseCode.Raster100Msec:
                            s5Millisecs = s5Millisecs / 100;
                            break;
                        case VPS7VariableValueS5Time.EVPTimeBaseCode.Raster1Sec:
                            s5Millisecs = s5Millisecs / 1000;
                            break;
                        case VPS7VariableValueS5Time.EVPTimeBaseCode.Raster10Sec:
                        case VPS7VariableValueS5Time.EVPTimeBaseCode.OutOfBounds:
                            s5Millisecs = s5Millisecs / 10000;
                            break;
                    }
                    // CastTo receives the count in units of the chosen base, not milliseconds.
                    return variableValue.CastTo<TType>(s5Millisecs, false);
                case EVPS7VariableValueDisplayFormat.DateFormat:
                case EVPS7VariableValueDisplayFormat.DateTimeFormat:
                    var dateTime = variableValue.CastToDateTime(value);
                    // Dates and date-times are turned into a numeric UTC time stamp through
                    // VPDataConvertFunction before the numeric cast.
                    var dateTimeStamp = VPDataConvertFunction.GetUtcTimeStamp(dateTime);
                    return variableValue.CastTo<TType>(dateTimeStamp, false);
                default:
                    return default(TType);
            }

            return default(TType);
        }

        /// <summary>
        /// Interprets the control symbol sequence.
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.Char.</returns>
        internal static Char InterpretControlSymbolSequence(this VPS7VariableValueChar variableValue, object value)
        {
            // Turns S7 character notation into a char. Text starting with "$" is read as an escape
            // sequence. A plain unsigned number is taken literally only if it is one ASCII digit;
            // anything else goes to CastTo<Char>, where numbers are read as decimal character
            // codes.
            if (variableValue == null)
            {
                return '\0';
            }

            if (value == null)
                return '\0';
            var sValue = value.ToString();

            //check for control symbol sequence "$L" ...
            variableValue.HasControlSymbol = false;
            // Both flags are cleared first, so after the call they describe only this input.
            // CastS7CharToString reads IsHexFormat later to choose between the letter form and the
            // hex form.
            variableValue.IsHexFormat = false;

            //if a sequence control symbol is not found, the switch function within the charvalue produces an exception
            //by that, it can lead also to problems with the FormulaSolver
            //this is to handle this problem too 
            var controlSymbolStrings = sValue.TrimStart().StartsWith("$")
                ? sValue.Trim().Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries)
                : new string[]{};

            // The split drops empty parts, so "$L" gives ["L"] and "$$" gives nothing at all. That
            // is why "$$" is handled by the separate IndexOf checks below.
            if (sValue.TrimStart().StartsWith("$"))
            {
                variableValue.HasControlSymbol = true;
                if (controlSymbolStrings.Length > 0)
                {
                    // Only the first part after a "$" counts, trimmed and upper-cased, so "$l" and
                    // "$L" give the same result.
                    var sSymbol = controlSymbolStrings[0].ToUpper().Trim();
                    // The first switch only records whether the hex form was used. The second
                    // switch picks the character, and each hex code shares its result with its
                    // letter form.
                    switch (sSymbol)
                    {
                        case "0A":
                        case "0C":
                        case "0D":
                        case "09":
                        case "26":
                        case "27":
                        case "2":
                        case "0":
                            variableValue.IsHexFormat = true;
                            break;
                    }

                    switch (sSymbol)
                    {
                        case "L":
                        case "0A":
                            return (char)0x0A;
                        case "P":
                        case "0C":
                            return (char)0x0D;
                        case "N":
                        case "R":
                        case "0D":
                            return (char)0x0E;
                        case "T":
                        case "09":
                            return (char)0x09;
                        case "$":
                        case "26":
                            return (char)0x1A;
                        case "'":
                        case "27":
                            return (char)0x1B;
                    }
                    // Catches input such as "$$x", where the split leaves a first part that
                    // matches no case but the text still contains "$$".
                    if (sValue.IndexOf("$$", StringComparison.Ordinal) >= 0)
                    {
                        return (char)0x1A;
                    }

                    // Sequences not in the tables are sent to CastTo<Char> without the "$". A
                    // numeric remainder is read as a decimal code, so "$41" gives ')' (code 41).
                    return variableValue.CastTo<Char>(controlSymbolStrings[0].ToUpper().Trim());
                }
                // Reached when the text is only "$" characters; "$$" gives the same code as the
                // "$" and "26" cases above.
                if (sValue.IndexOf("$$", StringComparison.Ordinal) >= 0)
                {
                    return (char) 0x1A;
                }
            }
            else
            {
                uint result;
                // A one-digit number such as "7" gets its ASCII byte 55, which CastTo<Char> maps
                // back to '7'. A longer number such as "65" skips this step and becomes 'A' by its
                // decimal code.
                if (uint.TryParse(sValue, out result))
                {
                    var bytes = Encoding.ASCII.GetBytes(sValue);
                    if (bytes.Length == 1)
                    {
                        return variableValue.CastTo<Char>(bytes[0]);
                    }
                }
                else
                {
                    var typecode = Type.GetTypeCode(value.GetType());
                    // A char value always has a one-character ToString, so this truncation only
                    // changes values that are not chars.
                    if (typecode == TypeCode.Char && sValue.Length > 1)
                    {
                        sValue = sValue.Substring(0, 1);
                    }
                }
            }
            // Any remaining input, including "$" text that none of the returns above handled, goes
            // through the generic cast.
            return variableValue.CastTo<Char>(sValue);
        }

        /// <summary>
        /// Casts to chars string.
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        internal static string CastS7CharToString(this VPS7VariableValueChar variableValue, char value)
        {
            // When variableValue is null, the letter forms ("$L", "$$", and so on) are used.
            return CastS7CharToStringInternal(variableValue != null && variableValue.IsHexFormat, value);
        }

        /// <summary>
        /// Casts the S7 char to string internal.
        /// </summary>
        /// <param name="isHexFormat">if set to <c>true</c> [is hexadecimal format].</param>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        private static string CastS7CharToStringInternal(bool isHexFormat, char value)
        {
            // Maps character codes to S7 display text, using matching pairs with
            // InterpretControlSymbolSequence. isHexFormat picks "$0A" over "$L" and so on for the
            // codes that have both forms.
            switch ((int)value)
            {
                // NUL is always shown escaped as "$00", whatever the flag says.
                case 0x00:
                    return "$00";
                case 0x0A: //lf
                    return isHexFormat
                        ? "$0A"
                        : "$L";
                case 0x0D: //cf
                    return isHexFormat
                        ? "$0C"
                        : "$P";
                case 0x0E:
                    return isHexFormat
                        ? "$0D"
                        : "$N";
                case 0x09: //tab
                    return isHexFormat
                        ? "$09"
                        : "$T";
                case 0x1A:
                    return isHexFormat
                        ? "$26"
                        : "$$";
                case 0x1B:
                    return isHexFormat
                        ? "$27"
                        : "$\'";
                // A space is returned as-is.
                case 0x20:
                    return " ";
                case 0x24:
                    return isHexFormat
                        ? "$26"
                        : "$$";
                // The remaining control codes have no letter form and are shown as "$" plus two
                // upper-case hex digits; 0x07 gives "$07".
                case 0x01:
                case 0x02:
                case 0x03:
                case 0x04:
                case 0x05:
                case 0x06:
                case 0x07:
                case 0x08:
                case 0x0B:
                case 0x0C:
                case 0x0F:
                case 0x10:
                case 0x11:
                case 0x12:
                case 0x13:
                case 0x14:
                case 0x15:
                case 0x16:
                case 0x17:
                case 0x18:
                case 0x19:
                case 0x1C:
                case 0x1D:
                case 0x1E:
                    return $"${(int)value:X2}";
                // These two codes are shown as the glyphs returned here, not as "$" escapes.
                case 0x96:
                    return "–";
                case 0x80:
                    return "€";
                // Everything else is returned as the character itself, one character long.
                default:
                    return Convert.ToString(value);
            }
        }

        /// <summary>
        /// Casts the value as character string. Display format $88. ( $01,$08).
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        internal static string CastByteToCharString(this IVPS7VariableValue variableValue, byte value)
        {
            // Writes a single byte in letter notation; the variable value itself is not read.
            return CastS7CharToStringInternal(false, (char) value);
        }

        /// <summary>
        /// Casts the value as character string. Display format $88.
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        internal static string CastWordToCharString(this IVPS7VariableValue variableValue, ushort value)
        {
            // The high byte (Byte1) is written before the low byte, the reverse of
            // CastCharStringToWord, so a word read from "AB" renders back as "AB".
            var byteHelper = new ByteHelper {UShort0 = value};
            return CastS7CharToStringInternal(false, (char) byteHelper.Byte1) +
                   CastS7CharToStringInternal(false, (char) byteHelper.Byte0);
        }

        /// <summary>
        /// Casts to character string.  Display format $88.$88.$88.$88.
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        internal static string CastDWordToCharString(this IVPS7VariableValue variableValue, uint value)
        {
            // Writes four characters from Byte3 down to Byte0, so the most significant byte is the
            // first character.
            var byteHelper = new ByteHelper {UInteger0 = value};
            return CastS7CharToStringInternal(false, (char) byteHelper.Byte3) +
                   CastS7CharToStringInternal(false, (char) byteHelper.Byte2) +
                   CastS7CharToStringInternal(false, (char) byteHelper.Byte1) +
                   CastS7CharToStringInternal(false, (char) byteHelper.Byte0);
        }

        /// <summary>
        /// Converts a CharArrayExpression to a DWORD.
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.UInt32.</returns>
        internal static uint CastCharStringToDWord(this VPS7VariableValueFourChar variableValue, string value)
        {
            // Null or empty text gives 0. A string that is longer than four characters after
            // escape substitution also gives 0, because no switch case matches its length.
            var byteHelper = new ByteHelper {UInteger0 = 0};
            if (!string.IsNullOrEmpty(value))
            {
                //interpret control symbol sequences
                var charInst = new VPS7VariableValueChar(null);
                // Each escape sequence found, such as "$L" or "$27", is replaced by the single
                // character that VPS7VariableValueChar.TryCast gives for it. This way "$L" takes
                // up one byte instead of two.
                Regex.Matches(value, @"(?<ausdruck>\$(L|P|N|R|T|\$|\?|'|00|0A|0C|0D|09|26|27))",
                        RegexOptions.IgnoreCase)
                    .OfType<Match>()
                    .Select(m => m.Groups["ausdruck"].Value)
                    .OrderBy(x => x).ForEach(x =>
                    {
                        value = value.Replace(x, charInst.TryCast(x).ToString(CultureInfo.InvariantCulture));
                    });

                // Each character becomes its byte, and the list is reversed so that the last
                // character is Byte0. For example, "ABCD" gives Byte3='A' through Byte0='D'.
                var byteValues = value.ToCharArray().Select(c => (byte)c).Reverse().ToArray();
                switch (byteValues.Length)
                {
                    case 1:
                        byteHelper.Byte0 = byteValues[0];
                        break;
                    case 2:
                        byteHelper.Byte0 = byteValues[0];
                        byteHelper.Byte1 = byteValues[1];
                        break;
                    case 3:
                        byteHelper.Byte0 = byteValues[0];
                        byteHelper.Byte1 = byteValues[1];
                        byteHelper.Byte2 = byteValues[2];
                        break;
                    case 4:
                        byteHelper.Byte0 = byteValues[0];
                        byteHelper.Byte1 = byteValues[1];
                        byteHelper.Byte2 = byteValues[2];
                        byteHelper.Byte3 = byteValues[3];
                        break;
                }
            }
            return byteHelper.UInteger0;
        }

        /// <summary>
        /// Converts a CharArrayExpression to a WORD.
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.UInt16.</returns>
        internal static ushort CastCharStringToWord(this VPS7VariableValueTwoChar variableValue, string value)
        {
            // The word version of CastCharStringToDWord: escape sequences are replaced the same
            // way, and only one or two resulting characters give a nonzero value.
            var byteHelper = new ByteHelper {UShort0 = 0};
            if (!string.IsNullOrEmpty(value))
            {
                //interpret control symbol sequences
                var charInst = new VPS7VariableValueChar(null);
                Regex.Matches(value, @"(?<ausdruck>\$(L|P|N|R|T|\$|\?|'|00|0A|0C|0D|09|26|27))",
                        RegexOptions.IgnoreCase)
                    .OfType<Match>()
                    .Select(m => m.Groups["ausdruck"].Value)
                    .OrderBy(x => x).ForEach(x =>
                    {
                        value = value.Replace(x, charInst.TryCast(x).ToString(CultureInfo.InvariantCulture));
                    });
                // Reversed so the last character is the low byte. For example, "AB" puts 'A' in
                // Byte1 and 'B' in Byte0.
                var byteValues = value.ToCharArray().Select(c => (byte) c).Reverse().ToArray();
                switch (byteValues.Length)
                {
                    case 1:
                        byteHelper.Byte0 = byteValues[0];
                        break;
                    case 2:
                        byteHelper.Byte0 = byteValues[0];
                        byteHelper.Byte1 = byteValues[1];
                        break;
                }
            }
            return byteHelper.UShort0;
        }

        /// <summary>
        /// Writes the low 1, 2 or 4 bytes of the helper as characters, most significant byte first.
        /// </summary>
        internal static string CastDecimalToCharString(this ByteHelper byteHelper, byte size)
        {
            // Any size other than 1, 2 or 4 leaves this value, "$00", as the result.
            var result = "$00";
            switch (size)
            {
                case 1:
                    result = CastS7CharToStringInternal(false, (char) byteHelper.Byte0);
                    break;
                case 2:
                    result = CastS7CharToStringInternal(false, (char) byteHelper.Byte1);
                    result += CastS7CharToStringInternal(false, (char) byteHelper.Byte0);
                    break;
                case 4:
                    result = CastS7CharToStringInternal(false, (char) byteHelper.Byte3);
                    result += CastS7CharToStringInternal(false, (char) byteHelper.Byte2);
                    result += CastS7CharToStringInternal(false, (char) byteHelper.Byte1);
                    result += CastS7CharToStringInternal(false, (char) byteHelper.Byte0);
                    break;
            }
            return result;
        }

        #endregion internal static methods

        /// <summary>
        /// Converts the variable's value to a binary stream.
        /// </summary>
        /// <param name="variableValue"></param>
        /// <returns></returns>
        public static string FormatValueToBinary(this IVPS7VariableValue variableValue, long value)
        {
            // The result always starts with the base prefix "2#". If the value cannot be written,
            // the prefix is returned alone.
            var result = "2#";

            if (variableValue == null)
            {
                return result;
            }

            try
            {
                // The number of bits written depends on the size of the owner's data type, not on
                // the size of the value. Sizes not listed leave just "2#".
                switch (variableValue.Owner.DataType.DataTypeSpecification.SizeInByte)
                {
                    // A size of zero is treated as a single bit: any nonzero value gives "2#1".
                    case 0:
                        bool boolValue = Convert.ToBoolean(value);
                        result += string.Format("{0:0}", boolValue ? 1 : 0);
                        break;
                    // Convert.ToByte throws OverflowException when the value is below 0 or above
                    // 255. The empty catch then leaves the bare prefix.
                    case 1:
                        result += Make8BitBinaryStream(Convert.ToByte(value));
                        break;
                    // For example, 256 with a two-byte type gives "2#0000_0001_0000_0000".
                    case 2:
                        result += Make16BitBinaryStream(value);
                        break;
                    case 4:
                        result += Make32BitBinaryStream(value);
                        break;
                    case 8:
                        result += Make64BitBinaryStream(value);
                        break;
                }
            }
            catch (System.Exception)
            {
            }
            // Exceptions from a missing Owner or from the conversions are swallowed above, so the
            // caller gets a string in every case.
            return result;
        }

        /// <summary>
        /// Converts a binary stream to a value
        /// </summary>
        /// <param name="variableValue"></param>
        /// <param name="binaryStream"></param>
        /// <returns></returns>
        public static Int64 FormatBinaryToValue(this IVPS7VariableValue variableValue, string binaryStream)
        {
            // Reverses FormatValueToBinary for streams without the "2#" prefix, such as
            // "0001_0010_0011_0100". Null input, empty input and unsupported group counts give 0.
            if (variableValue == null || string.IsNullOrEmpty(binaryStream))
            {
                return 0;
            }

            byte bhi = 0;
            var byteHelper = default(ByteHelper);

            try
            {
                // A one-character stream is one bit: "1" gives 1. A non-digit gives 0 because bhi
                // keeps its initial value.
                if (binaryStream.Length == 1)
                {
                    if (Char.IsNumber(binaryStream[0]))
                    {
                        bhi = MakeByte(binaryStream.ToCharArray());
                    }
                    return byteHelper.MakeUInt32(bhi, 0, 0, 0);
                }
                // Splitting on '_' gives nibble groups, and each pair of groups makes one byte.
                // The first pair is the most significant byte, as Make8BitBinaryStream writes it.
                var bitstreams = binaryStream.Split(new[] {'_'}, StringSplitOptions.RemoveEmptyEntries);
                var byteStr = string.Empty;
                // The bound checks let shorter streams leave the later bytes as empty strings,
                // which MakeByte turns into 0.
                for (var bit = 0; bit < 2 && bit < bitstreams.Length; bit++)
                {
                    byteStr += bitstreams[bit];
                }

                var bshi = MakeByte(byteStr.ToCharArray());
                byteStr = string.Empty;
                for (var bit = 2; bit < 4 && bit < bitstreams.Length; bit++)
                {
                    byteStr += bitstreams[bit];
                }

                var bhiw = MakeByte(byteStr.ToCharArray());
                byteStr = string.Empty;
                for (var bit = 4; bit < 6 && bit < bitstreams.Length; bit++)
                {
                    byteStr += bitstreams[bit];
                }

                var bwhi = MakeByte(byteStr.ToCharArray());
                byteStr = string.Empty;
                for (var bit = 6; bit < 8 && bit < bitstreams.Length; bit++)
                {
                    byteStr += bitstreams[bit];
                }

                bhi = MakeByte(byteStr.ToCharArray());

                // The group count sets the byte count. The bytes are passed last-pair-first so the
                // pair written first ends up as the high byte: "0001_0010_0011_0100" has four
                // groups and becomes 0x1234. Any other count, including the sixteen groups of a
                // 64-bit stream, returns 0.
                switch (bitstreams.Length)
                {
                    case 2:
                        return byteHelper.MakeUInt32(bshi, 0, 0, 0);
                    case 4:
                        return byteHelper.MakeUInt32(bhiw, bshi, 0, 0);
                    case 6:
                        return byteHelper.MakeUInt32(bwhi, bhiw, bshi, 0);
                    case 8:
                        return byteHelper.MakeUInt32(bhi, bwhi, bhiw, bshi);
                }
            }
            catch (System.Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Tries the cast trinary value.
        /// </summary>
        /// <typeparam name="TType">The type of the type.</typeparam>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>TType.</returns>
        public static TType CastTo<TType>(this IVPS7VariableValue variableValue, object value,bool forceCast = true)
        {
            // Normalises the value's text into something long.TryParse accepts, then converts it
            // to TType. Null inputs give default(TType). With forceCast true (the default),
            // failures go to CastToExplicite. With forceCast false they are recorded on
            // S7ValueException and default(TType) is returned.
            if (variableValue == null)
            {
                return default(TType);
            }

            if (value == null)
                return default(TType);

            //try to find int64 value
            try
            {
                // The current culture is used unless a floating-point target below switches it to
                // en-US.
                var culture = CultureInfo.CurrentCulture;
                var typecode = Type.GetTypeCode(typeof(TType));
                var success = true;
                var strValue = value.ToString();

                // Numeric targets (other than Double) get their text cleaned up first; Boolean,
                // Char and String targets skip this step.
                if ((typecode == TypeCode.SByte) || (typecode == TypeCode.Byte) || (typecode == TypeCode.Int16) || 
                    (typecode == TypeCode.Int32) || (typecode == TypeCode.UInt16) || 
                    (typecode == TypeCode.UInt32) || (typecode == TypeCode.Int64) || 
                    (typecode == TypeCode.UInt64) || (typecode == TypeCode.Single) ||
                    (typecode == TypeCode.Decimal))
                {

                    // Text that contains an S7 type or base marker such as "L#123" or "DW#..." is
                    // reduced to its digit characters. Only the part from the last '#' onward is
                    // kept, so "L#123" becomes "123".
                    var indexs = strValue.ToUpper().IndexOfAny(new[] { '#', 'L', 'B', 'W', 'D', 'T', 'Z', 'C' });
                    if (indexs >= 0)
                    {
                        var indexOfNumberToken = strValue.ToUpper().LastIndexOf("#", StringComparison.OrdinalIgnoreCase);
                        strValue = indexOfNumberToken > 0
                            ? value.ToString()
                                .Substring(indexOfNumberToken)
                                .ToCharArray()
                                .Where(Char.IsNumber)
                                .Aggregate(String.Empty, (current, chr) => current + chr)
                            : value.ToString()
                                .ToCharArray()
                                .Where(Char.IsNumber)
                                .Aggregate(String.Empty, (current, chr) => current + chr);
                    }
                    else if(strValue.Contains("D#") || (!strValue.TrimStart().StartsWith("-") && strValue.Contains("-")))
                    {
                        // A '-' that is not a leading sign marks date text such as "1991-02-03".
                        // That text is converted to a day count by TryCastDateToNumeric.
                        strValue = TryCastDateToNumeric(variableValue, strValue);
                    }


                    // For Single, the earlier cleanup is thrown away and the original value is
                    // written again with en-US formatting, so '.' is the decimal separator.
                    if (typecode == TypeCode.Single)
                    {
                        culture = new CultureInfo("en-US");
                        strValue = string.Format(culture, "{0}",value);
                    }
                    else
                    {
                        double value64;
                        // Parsing as double accepts group separators and exponents, such as "1e3",
                        // before the value is narrowed to an integer string.
                        if (double.TryParse(strValue, NumberStyles.Number | NumberStyles.AllowExponent, NumberFormatInfo.CurrentInfo, out value64))
                        {
                            if (typecode == TypeCode.SByte
                                || typecode == TypeCode.Int16
                                || typecode == TypeCode.Int32
                                || typecode == TypeCode.Int64)
                            {
                                // Signed targets are clamped to the Int64 range and then
                                // truncated, so "12.7" becomes "12".
                                if (value64 < Int64.MinValue)
                                {
                                    value64 = Int64.MinValue;
                                }
                                else if (value64 > Int64.MaxValue)
                                {
                                    value64 = Int64.MaxValue;
                                }
                                strValue = ((Int64)value64).ToString();
                            }
                            else if (typecode == TypeCode.Byte
                                || typecode == TypeCode.UInt16
                                || typecode == TypeCode.UInt32
                                || typecode == TypeCode.UInt64
                                || typecode == TypeCode.Decimal)
                            {
                                // For unsigned targets and Decimal, only a positive value outside
                                // DecimalFormat goes through UInt64. Zero, negative values and
                                // DecimalFormat values keep their sign as Int64 text.
                                strValue = (variableValue.ValueDisplayFormat != EVPS7VariableValueDisplayFormat.DecimalFormat && value64 > 0) //around 0 is important, otherwise -1 will become ff
                                    ? ((UInt64)value64).ToString()
                                    : ((Int64)value64).ToString();
                            }
                        }
                    }
                }
                long value2;
                // An integer string is stored in ByteHelper.Long0, and the field with the target's
                // width and signedness is read back. The switch below returns directly for every
                // integer type and for Char.
                if (long.TryParse(strValue, out value2))
                {
                    var byteHelper = new ByteHelper {Long0 = value2};
                    switch (typecode)
                    {
                        case TypeCode.Empty:
                        case TypeCode.Object:
                        case TypeCode.DBNull:
                            return default(TType);
                        // A number such as "1" is not Boolean text, so it is parsed as an sbyte
                        // and turned into "True" or "False". A number outside the sbyte range
                        // leaves success false.
                        case TypeCode.Boolean:
                            bool dummy;
                            success = Boolean.TryParse(strValue, out dummy);
                            if (!success)
                            {
                                sbyte sbyteValue;
                                success = sbyte.TryParse(strValue, out sbyteValue);
                                if (success)
                                    strValue = (sbyteValue != 0).ToString();
                            }
                            break;
                        case TypeCode.SByte:
                            return (TType)Convert.ChangeType(byteHelper.Short0, TypeCode.SByte);
                        // For Char, the number is a character code: "65" becomes 'A'.
                        case TypeCode.Char:
                            return (TType)Convert.ChangeType(byteHelper.UShort0, TypeCode.Char);
                        case TypeCode.Byte:
                            return (TType)Convert.ChangeType(byteHelper.Byte0, TypeCode.Byte);
                        case TypeCode.Int16:
                            return (TType)Convert.ChangeType(byteHelper.Short0, TypeCode.Int16);
                        case TypeCode.UInt16:
                            return (TType)Convert.ChangeType(byteHelper.UShort0, TypeCode.UInt16);
                        case TypeCode.Int32:
                            return (TType)Convert.ChangeType(byteHelper.Integer0, TypeCode.Int32);
                        case TypeCode.UInt32:
                            return (TType)Convert.ChangeType(byteHelper.UInteger0, TypeCode.UInt32);
                        case TypeCode.Int64:
                            return (TType)Convert.ChangeType(byteHelper.Long0, TypeCode.Int64);
                        case TypeCode.UInt64:
                            return (TType)Convert.ChangeType(byteHelper.ULong0, TypeCode.UInt64);
                        // Integer text for Single or Double is converted later in this method,
                        // using en-US.
                        case TypeCode.Single:
                        case TypeCode.Double:
                            culture = new CultureInfo("en-US");
                            break;
                    }
                }
                // success is false only when a numeric Boolean is outside the sbyte range. That
                // case skips the conversion and goes to the forceCast handling at the end.
                if (success)
                {
                    // Empty text after cleanup, for example a marker with no digits, gives
                    // default(TType) directly, without the CastToExplicite fallback. String
                    // targets still get an empty string.
                    if (typecode != TypeCode.String
                        && string.IsNullOrEmpty(strValue))
                    {
                        return default(TType);
                    }

                    // The last resort for text that long.TryParse rejected and for String and
                    // floating targets. Text that is not valid for the target throws one of the
                    // exceptions caught below.
                    return (TType)Convert.ChangeType(strValue, typecode, culture);
                }
            }
            catch (InvalidCastException err)
            {
                // Each caught exception type maps to its own EVPS7ValueExceptionCode. The
                // exception is stored on the variable value only when forceCast is false.
                if(!forceCast)
                    variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo", EVPS7ValueExceptionCode.InvalidCast, err);

            }
            catch (FormatException err)
            {
                if (!forceCast)
                    variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo", EVPS7ValueExceptionCode.InvalidFormat, err);
            }
            catch (OverflowException err)
            {
                if (!forceCast)
                    variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo", EVPS7ValueExceptionCode.Overflow, err);
            }
            catch (ArgumentException err)
            {
                if (!forceCast)
                    variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo", EVPS7ValueExceptionCode.InvalidArgument, err);
            }
            // Without forceCast, a failed cast ends here with the default value.
            if(!forceCast)
                return default(TType);

            // With forceCast, the display-format conversion is tried. It calls back with forceCast
            // false, so this point is reached at most once per top-level call.
            return CastToExplicite<TType>(variableValue, value);
        }

        /// <summary>
        /// Attempts trying to format the dataime-literal back to an integer value count in days with the s7timestampbase
        /// </summary>
        /// <param name="variableValue">The variable containing the datetime to convert</param>
        /// <param name="valueToConvert">The valueToConvert.</param>
        /// <returns>System.String.</returns>
        private static string TryCastDateToNumeric(IVPS7VariableValue variableValue, string valueToConvert)
        {
            // Returns the input unchanged unless the parsed date is on or after
            // S7TimestampBase90Instance. In that case it returns the days since that base, as text
            // in the current culture.
            var time = variableValue.CastToDateTime(valueToConvert);

            // Unparseable input makes CastToDateTime return the base itself, which gives 0 days,
            // so the result is "0" and not the original text.
            if (time.Subtract(VPBaseDateTimestamps.S7TimestampBase90Instance).TotalDays >= 0.0)
            {
                valueToConvert = time.Subtract(VPBaseDateTimestamps.S7TimestampBase90Instance).TotalDays.ToString(CultureInfo.CurrentCulture);
            }
            return valueToConvert;
        }

        /// <summary>
        /// Casts to a date and time.
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.DateTime.</returns>
        public static DateTime CastToDateTime(this IVPS7VariableValue variableValue, object value)
        {
            // Every failure path, including null inputs, failed parses and caught exceptions,
            // returns S7TimestampBase90Instance. Only caught exceptions also set S7ValueException.
            if (variableValue == null)
            {
                return VPBaseDateTimestamps.S7TimestampBase90Instance;
            }

            if (value == null)
                return VPBaseDateTimestamps.S7TimestampBase90Instance;

            try
            {
                var dateValue = VPBaseDateTimestamps.S7TimestampBase90Instance;


                // byte[] is matched before the general list case. A byte array is therefore always
                // read as DATE_AND_TIME, whatever its length.
                switch (value)
                {
                    case DateTime _:
                        dateValue = (DateTime) value;
                        break;
                    case byte[] buffer:
                    {
                        var stringValue =
                            S7DataTypeBaseDefinition.DT_S7_DATE_AND_TIME.ByteToValueString(buffer);
                        if (!string.IsNullOrEmpty(stringValue))
                        {
                            // The text from the DATE_AND_TIME definition is parsed with en-GB
                            // rules here. The eight-byte list path below uses de-de rules instead.
                            if (!DateTime.TryParse(stringValue, CultureInfo.GetCultureInfo("en-GB"),
                                DateTimeStyles.None, out dateValue))
                            {
                                dateValue = VPBaseDateTimestamps.S7TimestampBase90Instance;
                            }
                        }

                        break;
                    }
                    default:
                    {
                        if (value is IList)
                        {
                            if (value is IList<byte> bytes)
                            {
                                // Only lists of 2 bytes (a DATE) or 8 bytes (a DATE_AND_TIME) are
                                // decoded. Any other length, or a list of a different element
                                // type, keeps the base date.
                                switch (bytes.Count)
                                {
                                    case 2:
                                    {
                                        var stringValue =
                                            S7DataTypeBaseDefinition.DT_S7_DATE.ByteToValueString(
                                                ((IList<byte>)value).ToArray());
                                        if (!string.IsNullOrEmpty(stringValue))
                                        {
                                            if (!S7DataTypeBaseDefinition.DT_S7_DATE.TryParse(stringValue,
                                                out dateValue))
                                            {
                                                dateValue = VPBaseDateTimestamps.S7TimestampBase90Instance;
                                            }
                                        }

                                        break;
                                    }
                                    case 8:
                                    {
                                        var stringValue =
                                            S7DataTypeBaseDefinition.DT_S7_DATE_AND_TIME.ByteToValueString(
                                                ((IList<byte>)value).ToArray());
                                        if (!string.IsNullOrEmpty(stringValue))
                                        {
                                            if (!DateTime.TryParse(stringValue,
                                                CultureInfo.GetCultureInfo("de-de"), DateTimeStyles.None,
                                                out dateValue))
                                            {
                                                dateValue = VPBaseDateTimestamps.S7TimestampBase90Instance;
                                            }
                                        }

                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            long result;
                            // A plain integer is treated as a raw time stamp and turned into local
                            // time by VPDataConvertFunction.GetLocalTime, after being clamped to
                            // the 32-bit unsigned maximum.
                            if (long.TryParse(value.ToString(), out result))
                            {
                                // IEC64Timers could create too big Timestamps (a long as times replace a dword in the normal TIME-Values)
                                // catch it here
                                if (result > 4294967295L)
                                    result = 4294967295L;

                                dateValue = VPDataConvertFunction.GetLocalTime(result);
                            }
                            else
                            {
                                // A '-' at position 2 marks a two-digit year. Years below 90 get
                                // "20" in front and the rest get "19", so "95-03-01" becomes
                                // 1995-03-01 and "05-03-01" becomes 2005-03-01. This path returns
                                // early.
                                if (value.ToString().IndexOf('-') == 2)
                                {
                                    int year;
                                    if (int.TryParse(value.ToString().Substring(0, 2), out year))
                                    {
                                        if (!DateTime.TryParse(
                                            (year < 90 ? "20" : "19") + value.ToString(),
                                            CultureInfo.GetCultureInfo("en-GB"), DateTimeStyles.None,
                                            out dateValue))
                                        {
                                            dateValue = VPBaseDateTimestamps.S7TimestampBase90Instance;
                                        }
                                    }

                                    return dateValue;
                                }

                                // Other text has its "D#" prefix removed and is parsed with en-GB
                                // rules, so "D#2001-05-17" becomes that date.
                                if (!DateTime.TryParse(value.ToString().Replace("D#", ""),
                                    CultureInfo.GetCultureInfo("en-GB"), DateTimeStyles.None,
                                    out dateValue))
                                {
                                    dateValue = VPBaseDateTimestamps.S7TimestampBase90Instance;
                                }
                            }
                        }

                        break;
                    }
                }

                return dateValue;
            }
            catch (InvalidCastException err)
            {
                variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo", EVPS7ValueExceptionCode.InvalidCast, err);
            }
            catch (FormatException err)
            {
                variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo", EVPS7ValueExceptionCode.InvalidFormat, err);
            }
            catch (OverflowException err)
            {
                variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo", EVPS7ValueExceptionCode.Overflow, err);
            }
            catch (ArgumentException err)
            {
                variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo", EVPS7ValueExceptionCode.InvalidArgument, err);
            }
            // Reached only after one of the catch blocks has recorded the exception.
            return VPBaseDateTimestamps.S7TimestampBase90Instance;
        }

        /// <summary>
        /// Casts to time span.
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.TimeSpan.</returns>
        public static TimeSpan CastToTimeSpan(this IVPS7VariableValue variableValue, object value)
        {
            // Null inputs, failed parses and caught exceptions all give a zero TimeSpan. Only the
            // caught exceptions set S7ValueException.
            if (variableValue == null)
            {
                return new TimeSpan(0L);
            }

            if (value == null)
                return new TimeSpan(0L);

            try
            {
                var timeValue = new TimeSpan(0L);
                // A byte[] or list is decoded through the owner's data type definition, so Owner
                // and its DataType must be set for these paths. A missing owner throws
                // NullReferenceException, which no catch here handles.
                switch (value)
                {
                    case TimeSpan _:
                        timeValue = (TimeSpan) value;
                        break;
                    case byte[] buffer: {
                        var stringValue =
                            variableValue.Owner.DataType.DataTypeSpecification
                                .ByteToValueString(buffer);
                        if (!string.IsNullOrEmpty(stringValue) &&
                            !variableValue.Owner.DataType.DataTypeSpecification.TryParse(stringValue,
                                out timeValue))
                        {
                            timeValue = new TimeSpan(0L);
                        }

                        break;
                    }
                    // The list is cast to IList<byte>. A list with any other element type throws
                    // InvalidCastException, which is recorded with the InvalidCast code.
                    case IList _: {
                        var stringValue =
                            variableValue.Owner.DataType.DataTypeSpecification.ByteToValueString(
                                ((IList<byte>)value).ToArray());
                        if (!string.IsNullOrEmpty(stringValue) && !TimeSpan.TryParse(stringValue, out timeValue))
                        {
                            timeValue = new TimeSpan(0L);
                        }

                        break;
                    }
                    default:
                        // A plain integer counts milliseconds: 10000 ticks per millisecond, so
                        // "1500" gives 1.5 seconds.
                        if (Int64.TryParse(value.ToString(), out long result))
                        {
                            timeValue = new TimeSpan(result * 10000L);
                        }
                        else if(value is string @string && @string.StartsWith("TOD#")){
                            // The "TOD#" prefix is cut off before parsing, so "TOD#12:30:00" gives
                            // 12.5 hours.
                            if (!TimeSpan.TryParse(@string.Substring(4, @string.Length - 4), out timeValue))
                            {
                                timeValue = new TimeSpan(0L);
                            }
                        }
                        else if (!TimeSpan.TryParse(value.ToString(), out timeValue))
                        {
                            timeValue = new TimeSpan(0L);
                        }

                        break;
                }

                return timeValue;
            }
            catch (InvalidCastException err)
            {
                variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo",
                    EVPS7ValueExceptionCode.InvalidCast, err);
            }
            catch (FormatException err)
            {
                variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo",
                    EVPS7ValueExceptionCode.InvalidFormat, err);
            }
            catch (OverflowException err)
            {
                variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo",
                    EVPS7ValueExceptionCode.Overflow, err);
            }
            catch (ArgumentException err)
            {
                variableValue.S7ValueException = new VPS7ValueException(variableValue, "::CastTo",
                    EVPS7ValueExceptionCode.InvalidArgument, err);
            }
            // Reached only after one of the catch blocks has recorded the exception.
            return new TimeSpan(0L);
        }

        /// <summary>
        /// Casts value given as a hex string to the given type.
        /// </summary>
        /// <typeparam name="TType">The type of the type.</typeparam>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="sVal">The s value.</param>
        /// <returns>TType.</returns>
        public static TType CastHexTo<TType>(this IVPS7VariableValue variableValue, string sVal)
        {
            // sVal must not be null; it is read with no null check. Text after "#16#" is parsed as
            // hexadecimal, so "W#16#FF" gives 255, which is then passed to CastTo.
            if (sVal.Contains("#16#"))
            {
                var extractHex = sVal.GetSequenceAfterToken("#16#", StringComparison.Ordinal).Trim();
                if (long.TryParse(extractHex,
                                  NumberStyles.HexNumber,
                                  CultureInfo.CurrentCulture,
                                  out long longValue))
                {
                    return variableValue.CastTo<TType>(longValue);
                }
            }
            else if (!sVal.Any(char.IsNumber))
            {
                // Text with no digit characters, such as "FF", is also tried as bare hex. Text
                // such as "1A" that contains a digit and has no "#16#" is not read as hex here.
                if (long.TryParse(sVal, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out long longValue))
                {
                    return variableValue.CastTo<TType>(longValue);
                }
            }
            else if(sVal.Contains("D#") || (!sVal.TrimStart().StartsWith("-") && sVal.Contains("-")))
            {
                // Date-like text is turned into its day count before the generic cast, using the
                // same test as in CastTo.
                sVal = TryCastDateToNumeric(variableValue, sVal);
            }
            // Any text not already returned, including hex text that failed to parse, ends in the
            // generic CastTo with forceCast on.
            return variableValue.CastTo<TType>(sVal);
        }

        /// <summary>
        /// Gets the aot initial values.
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="parentVariable">The parent variable.</param>
        /// <returns>See <see cref="System.Collections.Generic.IEnumerable{System.Object}" />.</returns>
        public static IDictionary<int, object> GetAoTInitialValues(this IVPS7VariableValue variableValue,IVPS7VariableEnumeratorSource parentVariable)
        {
            // Expands ValueAsString into one entry per array element. Plain values fill single
            // slots, "n(v)" repeats v n times, and the last plain token fills every remaining
            // slot. For example, "1,2,3(7),9" with capacity 8 gives 1,2,7,7,7,9,9,9.
            if (variableValue?.Owner == null)
            {
                return new Dictionary<int, object>();
            }

            var resultList = new Dictionary<int, object>();
            var index = 0;

            // The element count is the type's capacity, multiplied by the parent's combined array
            // capacities when the parent is itself the content of an array.
            var arrayCapacity = variableValue.Owner.DataType.Capacity;

            if (parentVariable != null && parentVariable.ContentOfArray())
                arrayCapacity *= parentVariable.UnionOfParentArrayCapacities();

            // Every key from 0 to capacity-1 is created with a null value first, so slots no token
            // reaches remain null.
            for (var i = 0; i < arrayCapacity; i++)
            {
                resultList.Add(i,null);
            }

            try
            {
                // Splitting on ',' happens before any '(' is looked at, so a repeat group must not
                // contain commas.
                var tokens = variableValue.ValueAsString.Split(',');
                var indexOfParanthesis = false;
                for (var i = 0; i < tokens.Length; i++)
                {
                    // "3(7)" splits into "3" and "7)". Brackets, commas and single quotes are then
                    // stripped, giving count 3 and value "7".
                    var scopeTokens = tokens[i].Split('(');
                    if (scopeTokens.Length > 1)
                    {
                        var countString = scopeTokens[0].Replace("(", "").Replace(")", "").Replace(",", "").Replace("'", "");
                        var valueString = scopeTokens[1].Replace("(", "").Replace(")", "").Replace(",", "").Replace("'", "");
                        int result;
                        // A count that is not an integer makes the token do nothing: no slot is
                        // filled and the index does not move.
                        if (int.TryParse(countString, out result))
                        {
                            // Repeats stop at the end of the dictionary, but the index still moves
                            // by the full count. An oversized group therefore leaves the index
                            // past the end.
                            for (var j = index; j < (index + result) && j< resultList.Count; j++)
                            {
                                resultList[j] = valueString;
                            }
                            index += result;
                            indexOfParanthesis = true;
                        }
                    }
                    else if (scopeTokens.Length == 1)
                    {
                        var valueString = scopeTokens[0].Replace("(", "").Replace(")", "").Replace(",", "").Replace("'", "");
                        // Only the last plain token fills all the remaining slots; when the index
                        // is already past the end, it fills nothing.
                        if (i == tokens.Length - 1)
                        {
                            for (var j = index; j < resultList.Count; j++)
                            {
                                resultList[j] = valueString;
                            }
                        }
                        else
                        {
                            // A plain value that is not the last token is stored at the running
                            // index.
                            resultList[index] = valueString;
                            if (indexOfParanthesis)
                                index++;
                        }
                        // Before any repeat group has been seen the running index advances here
                        // for plain tokens, and the flag is never reset to false afterwards.
                        if (!indexOfParanthesis)
                        {
                            index++;
                            indexOfParanthesis = false;
                        }
                    }
                }
            }
            catch (System.Exception err)
            {
                // The error is flushed as a VPSystemException and not thrown. The caller still
                // gets the slots filled before the failure.
                new VPSystemException(variableValue, "::GetAoTInitialValues", VPS7SystemLanguageManager.Instance.GetText(20010037, "@Fehler beim ermitteln der S7Wert Instanz."), err).Flush();
            }

            // The dictionary indexer adds a key when set, so a plain token placed at an index past
            // the capacity adds an extra entry.
            return resultList;
        }

        /// <summary>
        /// Gets the structure aot initial values.
        /// </summary>
        /// <param name="variableValue">The variable value.</param>
        /// <param name="valueStream">The value stream.</param>
        /// <returns>See <see cref="System.Collections.Generic.IEnumerable{System.Object}" />.</returns>
        public static IDictionary<int, object> GetStructureAoTInitialValues(this IVPS7VariableValue variableValue, string valueStream)
        {
            // Parses "index;value" pairs separated by '|'. For example, "0;'a'|2;5" gives {0:"a",
            // 2:"5"}. Null or empty input, and a missing Owner, give an empty dictionary.
            if (variableValue?.Owner == null || string.IsNullOrEmpty(valueStream))
            {
                return new Dictionary<int, object>();
            }

            var resultList = new Dictionary<int, object>();

            try
            {
                // Empty parts are dropped. Definitions with fewer than two fields are skipped, and
                // fields after the second are ignored.
                var valueDefinitions = valueStream.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(def => def.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries))
                    .Where(contents => contents.Length > 1);

                foreach (var valueDefinition in valueDefinitions)
                {
                    int i;
                    // A non-integer index skips the definition. If an index appears twice, the
                    // later value replaces the earlier one.
                    if (int.TryParse(valueDefinition[0], out i))
                    {
                        if (resultList.ContainsKey(i))
                        {
                            resultList[i] = valueDefinition[1].Replace("'", "");
                        }
                        else
                        {
                            resultList.Add(i, valueDefinition[1].Replace("'", ""));
                        }
                    }
                }
            }
            catch (System.Exception err)
            {
                new VPSystemException(variableValue, "::GetStructureAoTInitialValues", VPS7SystemLanguageManager.Instance.GetText(20010037, "@Fehler beim ermitteln der S7Wert Instanz."), err).Flush();
            }

            return resultList;
        }

        /// <summary>
        /// Gets the control symbol sequence offset of a string.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public static int GetControlSequenceOffsetOfString(this IVPS7VariableValue variableValue, string newString)
        {
            // Counts how many extra characters the escape sequences add compared with the single
            // characters they stand for. For example, "AB$LC" gives 1 and "X$0A" gives 2.
            var result = 0;

            // The check is case-insensitive against the upper-case list. Each listed sequence is
            // counted once, however often it occurs, so "$L$L" also gives 1.
            if (!string.IsNullOrEmpty(newString) && newString.IndexOf('$') >= 0)
            {
                // Compute the sum if the new string contains a control sequence 
                result +=
                    StringControlSequences
                        .Where(newString.ToUpper().Contains)
                        .Sum(sequence => sequence.Length - 1);
            }

            return result;
        }

        /// <summary>
        /// Formats the value as specific format.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GetValueAsSpecificFormat(this IVPS7VariableValue variableValue, bool isExpertMode)
        {
            // A null display value becomes an empty string; variableValue itself must not be null.
            var retVal = variableValue.ValueAsDisplayFormat ?? string.Empty;
            // Outside expert mode, every type except STRING loses its type and base prefix. For
            // example, "W#16#00FF" becomes "00FF".
            if (!isExpertMode && variableValue.S7DataTypeSubstituation != S7DataTypeBaseDefinition.EVPS7DataTypes.STRING)
            {
                // A '#' at position 0 leaves the text unchanged, because only a positive index
                // cuts the prefix.
                var lastIndex = retVal.LastIndexOf('#');
                if (lastIndex > 0)
                    return retVal.Substring(Math.Min(lastIndex + 1, retVal.Length));
            }
            return retVal;
        }
    }
}
