/*
 * Converts values of the VP value types to and from byte arrays, text and SQL hex literals, maps
 * CLR objects to an EVPValueType, and turns DateTime values into second-count timestamps and back.
 * ConvertToBinary and ConvertStringToBinary(EVPValueType, string) produce the stored bytes,
 * writing numbers in BitConverter order reversed. ConvertTo and ConvertToString(EVPValueType,
 * byte[]) read those bytes back by reversing them again, so the writer and the reader for one
 * EVPValueType must agree on byte width and order. Text payloads use UTF-16 (UnicodeEncoding),
 * except in the two Ansi helpers, which use ASCII. The class keeps no state: every method is
 * static and works only on its arguments.
 */
namespace Pelnolia.VPSystem.VPManagement
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using Pelnolia.VPSystem.VPObjects.VPData.Values;
    using Pelnolia.VPSystem.VPTypes.BaseTypes;

    public static class VPDataConvertFunction
    {
        /// <summary>
        /// Gets the UTC time stamp.
        /// </summary>
        public static uint GetUtcTimeStamp()
        {
            // The cast truncates TotalSeconds toward zero, so fractional seconds are dropped; a
            // moment 90.7 s after the base gives 90.
            return (uint)DateTime.UtcNow.Subtract(VPBaseDateTimestamps.TimeStampBase84).TotalSeconds;        
        }

        /// <summary>
        /// Gets the time stamp.
        /// </summary>
        /// <param name="date">The date.</param>
        public static uint GetUtcTimeStamp(this DateTime date)
        {
            // ToUniversalTime treats Unspecified as local time, so a DateTime built without a kind
            // is shifted by the machine's offset. Only Utc values are used unchanged.
            if (date.Kind == DateTimeKind.Local || date.Kind == DateTimeKind.Unspecified)
            {
                date = date.ToUniversalTime();
            }

            // Uses the same base and truncation as the parameterless overload, so
            // GetUtcTimeStamp(DateTime.UtcNow) and GetUtcTimeStamp() agree to the second.
            // ConvertToBinary writes this uint as four bytes for DATETIME.
            return (uint)date.Subtract(VPBaseDateTimestamps.TimeStampBase84).TotalSeconds;
        }

        /// <summary>
        /// Gets the local time.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        public static DateTime GetLocalTime(this long timestamp)
        {
            // The result counts seconds forward from S7TimestampBase84Instance; the long is passed
            // to AddSeconds as a double.
            DateTime ret = VPBaseDateTimestamps.S7TimestampBase84Instance;
            try
            {
                ret = ret.AddSeconds((double)timestamp);
            }
            finally
            {
                // This runs even when AddSeconds throws for a count outside the DateTime range.
                // The exception still leaves the method, so no value is returned in that case.
                ret = ret.ToLocalTime();
            }

            return ret;
        }
        
        /// <summary>
        /// Konvertiert string in Bytearray
        /// </summary>
        public static System.Data.Linq.Binary ConvertAnsiStringToBinary(string value)
        {
            // ASCIIEncoding writes one byte per character and replaces each character above U+007F
            // with '?', so "Aé" becomes {0x41,0x3F}.
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] binary = encoding.GetBytes(value);
            // An empty string yields a one-element array holding zero instead of an empty array. A
            // null string makes GetBytes throw.
            if (binary.Length == 0)
                return new System.Data.Linq.Binary(new byte[1]);

            return new System.Data.Linq.Binary(binary);
        }

        /// <summary>
        /// Konvertiert string in Bytearray
        /// </summary>
        public static System.Data.Linq.Binary ConvertStringToBinary(string value)
        {
            // Encodes as UTF-16 little-endian without a byte-order mark, two bytes per char, so
            // "AB" becomes {0x41,0x00,0x42,0x00}.
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] binary = encoding.GetBytes(value);

            // As in the ASCII variant, empty input gives the single byte 0.
            // ConvertStringToBinary(EVPValueType, string), by contrast, returns zero bytes for an
            // empty string.
            if (binary.Length == 0)
                return new System.Data.Linq.Binary(new byte[1]);

            return new System.Data.Linq.Binary(binary);
        }

        /// <summary>
        /// Konvertiert Wert in Bytearray
        /// </summary>
        public static System.Data.Linq.Binary ConvertToBinary(this IVPContentValue value)
        {
            // The implicit byte[] conversion makes a zero-length Binary, which is what is returned
            // when the value or its payload is null.
            System.Data.Linq.Binary ret = new byte[0];
            if (value != null && value.Value != null)
            {
                byte[] data;
                var valueType = value.ValueType;
                // The width depends only on ValueType: one byte for BIT, UINT8, BYTE and INT8; two
                // for the 16-bit types; four for the 32-bit types, FLOAT and DATETIME; eight for
                // the 64-bit types and DOUBLE.
                switch (valueType)
                {
                    case EVPValueType.BIT:
                    case EVPValueType.UINT8:
                    case EVPValueType.BYTE:
                        {
                            // BIT shares this one-byte path. On reading, ConvertTo treats any
                            // nonzero first byte as true.
                            var tmpValue = value.GetValueAsType<byte>();
                            data = new byte[] { tmpValue };
                            break;
                        }

                    case EVPValueType.INT8:
                        {
                            // The sbyte is stored as a single two's-complement byte, like the
                            // one-byte UINT8 path.
                            data = new byte[] { unchecked((byte)value.GetValueAsType<sbyte>()) };
                            break;
                        }

                    case EVPValueType.UINT16:
                    case EVPValueType.WORD:
                        // BitConverter gives the host's byte order, and reversing it puts the most
                        // significant byte first on a little-endian host, so 0x1234 becomes
                        // {0x12,0x34}. ConvertTo reverses again to read it back.
                        data = BitConverter.GetBytes(value.GetValueAsType<ushort>()).Reverse().ToArray();
                        break;

                    case EVPValueType.INT16:
                        data = BitConverter.GetBytes(value.GetValueAsType<short>()).Reverse().ToArray();
                        break;

                    case EVPValueType.UINT32:
                    case EVPValueType.DWORD:
                        data = BitConverter.GetBytes(value.GetValueAsType<uint>()).Reverse().ToArray();
                        break;

                    case EVPValueType.INT32:
                        data = BitConverter.GetBytes(value.GetValueAsType<int>()).Reverse().ToArray();
                        break;

                    case EVPValueType.UINT64:
                        data = BitConverter.GetBytes(value.GetValueAsType<ulong>()).Reverse().ToArray();
                        break;

                    case EVPValueType.INT64:
                        data = BitConverter.GetBytes(value.GetValueAsType<long>()).Reverse().ToArray();
                        break;

                    case EVPValueType.FLOAT:
                        data = BitConverter.GetBytes(value.GetValueAsType<float>()).Reverse().ToArray();
                        break;

                    case EVPValueType.DOUBLE:
                        data = BitConverter.GetBytes(value.GetValueAsType<double>()).Reverse().ToArray();
                        break;

                    case EVPValueType.DATETIME:
                        // Dates are stored as the uint second count from GetUtcTimeStamp, which
                        // converts a local or unspecified date to UTC first.
                        data = BitConverter.GetBytes(VPDataConvertFunction.GetUtcTimeStamp(value.GetValueAsType<DateTime>())).Reverse().ToArray();
                        break;

                    case EVPValueType.STRING:
                    case EVPValueType.XML:
                        UnicodeEncoding encoding = new UnicodeEncoding();
                        // No terminator or length prefix is added; the byte count is twice the
                        // string length.
                        data = encoding.GetBytes(value.GetValueAsType<string>());
                        break;

                    case EVPValueType.BINARY:
                        data = value.GetValueAsType<byte[]>();
                        break;

                    // The reserved types, and any type without a case here such as GUID or
                    // UNKNOWN, store zero bytes rather than throwing.
                    case EVPValueType.RES1:
                    case EVPValueType.RES2:
                    case EVPValueType.RES3:
                    case EVPValueType.RES4:
                    case EVPValueType.RES5:
                        data = new byte[0];
                        break;
                    
                    default:
                        data = new byte[0];
                        break;
                }

                ret= new System.Data.Linq.Binary(data);
            }

            return ret;
        }

        /// <summary>
        /// Konvertiert string in Bytearray
        /// </summary>
        /// <param name="valueType">(EVPValueType</param>
        public static System.Data.Linq.Binary ConvertStringToBinary(EVPValueType valueType, string value)
        {
            // Parses text into per-type bytes, using the reversed BitConverter layout for the
            // numeric types. A failed parse never throws for the numeric and DATETIME types; they
            // fall back to all-zero bytes of the type's width. A null value throws at
            // value.Length.
            System.Data.Linq.Binary ret;
            byte[] binary = null;
            if (value.Length > 0)
            {
                switch (valueType)
                {
                    case EVPValueType.UINT8:
                    case EVPValueType.BYTE:
                        byte vbyte;
                        
                        binary = new byte[1];
                        if (byte.TryParse(value, out vbyte))
                        {
                            // BitConverter has no byte overload, so the parsed byte is widened and
                            // the first byte is taken; on a little-endian host that byte is the
                            // value itself.
                            binary[0] = BitConverter.GetBytes(vbyte)[0];
                        }
                        break;

                    case EVPValueType.INT8:
                        sbyte vibyte;

                        binary = new byte[1];
                        if (sbyte.TryParse(value, out vibyte))
                        {
                            // On a little-endian host this keeps the two's-complement byte, so
                            // "-1" gives 0xFF and "-128" gives 0x80, which ConvertTo's INT8 case
                            // maps back.
                            binary[0] = BitConverter.GetBytes(vibyte)[0];
                        }
                        break;

                    case EVPValueType.UINT16:
                    case EVPValueType.WORD:
                        ushort vuint16;

                        // The parameterless TryParse uses the current culture and the integer
                        // style, so "1,000" fails and gives {0,0}, while "4660" gives {0x12,0x34}.
                        if (ushort.TryParse(value, out vuint16))
                            binary = BitConverter.GetBytes(vuint16).Reverse().ToArray();
                        else
                            binary = new byte[2];
                        break;

                    case EVPValueType.INT16:
                        short vint16;

                        if (short.TryParse(value, out vint16))
                            binary = BitConverter.GetBytes(vint16).Reverse().ToArray();
                        else
                            binary = new byte[2];
                        break;

                    case EVPValueType.UINT32:
                    case EVPValueType.DWORD:
                        uint vuint32;

                        if (uint.TryParse(value, out vuint32))
                            binary = BitConverter.GetBytes(vuint32).Reverse().ToArray();
                        else
                            binary = new byte[4];
                        break;

                    case EVPValueType.INT32:
                        int vint32;

                        if (int.TryParse(value, out vint32))
                            binary = BitConverter.GetBytes(vint32).Reverse().ToArray();
                        else
                            binary = new byte[4];
                        break;

                    case EVPValueType.UINT64:
                        ulong vuint64;

                        if (ulong.TryParse(value, out vuint64))
                            binary = BitConverter.GetBytes(vuint64).Reverse().ToArray();
                        else
                            binary = new byte[8];
                        break;

                    case EVPValueType.INT64:
                        long vint64;

                        if (long.TryParse(value, out vint64))
                            binary = BitConverter.GetBytes(vint64).Reverse().ToArray();
                        else
                            binary = new byte[8];
                        break;

                    case EVPValueType.FLOAT:
                        float vfloat;
                        // The "en-GB" culture fixes '.' as the decimal point and ',' as the
                        // thousands separator, whatever the current culture. A leading sign is
                        // allowed but no exponent, so "1e3" fails and produces four zero bytes.
                        CultureInfo cultureFloat = CultureInfo.CreateSpecificCulture("en-GB");

                        if (float.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, cultureFloat, out vfloat))
                            binary = BitConverter.GetBytes(vfloat).Reverse().ToArray();
                        else
                            binary = new byte[4];
                        break;

                    case EVPValueType.DOUBLE:
                        double vdouble;
                        CultureInfo cultureDouble = CultureInfo.CreateSpecificCulture("en-GB");

                        // Uses the same culture and styles as FLOAT but produces eight bytes;
                        // "1,234.5" parses as 1234.5.
                        if (double.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, cultureDouble, out vdouble))
                            binary = BitConverter.GetBytes(vdouble).Reverse().ToArray();
                        else
                            binary = new byte[8];
                        break;

                    case EVPValueType.DATETIME:
                        if (!string.IsNullOrEmpty(value))
                        {
                            DateTime vdatetime;

                            // The text is tried first as an invariant-culture date, then as a "0x"
                            // hex integer, then as a decimal integer in the current culture. The
                            // first match sets the four bytes.
                            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out vdatetime))
                            {
                                // The value is the number of seconds since 1984-01-01 UTC as a
                                // signed int; the parsed date is converted to UTC as GetUtcTimeStamp
                                // does. For example, on a UTC machine "1984-01-01 00:01:00" gives
                                // {0,0,0,60}.
                                binary = BitConverter.GetBytes(((int)(vdatetime.ToUniversalTime() - new DateTime(1984, 1, 1)).TotalSeconds)).Reverse().ToArray();
                            }
                            else
                            {
                                int vint;
                                // The prefix check ignores case, and the hex digits are read as a
                                // 32-bit pattern. So "0x0000003C" and "60" both give {0,0,0,0x3C},
                                // and "0xFFFFFFFF" gives the bytes of -1.
                                if (value.Length >= 2 && value.Substring(0, 2).ToLower() == "0x" && int.TryParse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out vint))
                                {
                                    binary = BitConverter.GetBytes(vint).Reverse().ToArray();
                                }
                                else if (int.TryParse(value, out vint))
                                {
                                    binary = BitConverter.GetBytes(vint).Reverse().ToArray();
                                }
                            }
                        }

                        // Reached when no parse succeeded; the result is the timestamp zero.
                        if (binary == null)
                            binary = new byte[4];
                        break;

                    case EVPValueType.BIT:
                        // BIT text is stored as lower-cased UTF-16 rather than one byte, so "True"
                        // becomes the eight bytes of "true". ConvertTo's BIT case reads that
                        // layout.
                        UnicodeEncoding encodingBit = new UnicodeEncoding();
                        value = value.ToLower();
                        binary = encodingBit.GetBytes(value);
                        break;

                    case EVPValueType.STRING:
                    case EVPValueType.BINARY:
                    case EVPValueType.XML:
                    case EVPValueType.RES1:
                    case EVPValueType.RES2:
                    case EVPValueType.RES3:
                    case EVPValueType.RES4:
                    case EVPValueType.RES5:
                        // These types keep the raw text as UTF-16. BINARY text is not hex-decoded
                        // here; ConvertBinaryStringToByteArray does that.
                        UnicodeEncoding encoding = new UnicodeEncoding();
                        binary = encoding.GetBytes(value);
                        break;
                }

                ret = new System.Data.Linq.Binary(binary);                
            }
            else
            {
                {
                    // An empty string encodes to a zero-length array, so for an empty value every
                    // type yields no bytes.
                    UnicodeEncoding encoding = new UnicodeEncoding();
                    binary = encoding.GetBytes(value);

                    ret = new System.Data.Linq.Binary(binary);
                }
            }

            return ret;
        }

        /// <summary>
        /// Konvertiert Bytearray in string
        /// </summary>
        public static string ConvertToAnsiString(byte[] value)
        {
            // Decodes one character per byte; bytes above 0x7F become '?'.
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetString(value);
        }
       
        /// <summary>
        /// Konvertiert Bytearray in string
        /// </summary>
        public static string ConvertToString(this byte[] value)
        {
            // Reads UTF-16 little-endian, two bytes per character, matching the Unicode writers in
            // this class.
            UnicodeEncoding encoding = new UnicodeEncoding();
            return encoding.GetString(value);
        }

        /// <summary>
        /// Konvertiert Bytearray in string
        /// </summary>
        /// <param name="valueType">Typ</param>
        public static string ConvertToString(VPDataConvertFunction.EVPValueType valueType, byte[] value)
        {
            string ret = string.Empty;

            // A null result from ConvertTo becomes an empty string; that covers the reserved and
            // unhandled types and a one-byte type given another length. Other results use
            // ToString, so DATETIME prints the raw second count, floating values follow the
            // current culture and BINARY prints the array's type name.
            object val = ConvertTo(valueType, value);
            if (val != null)
            {
                ret = val.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Konvertiert Bytearray in Datentyp
        /// </summary>
        /// <param name="valueType">Typ</param>
        public static object ConvertTo(VPDataConvertFunction.EVPValueType valueType, byte[] value)
        {
            // Returns a boxed CLR value, or null where no case applies or a one-byte type gets a
            // different length.
            object ret = null;
            byte[] binary;
            switch (valueType)
            {
                case EVPValueType.UINT8:
                case EVPValueType.BYTE:
                    if (value.Length == 1)
                        ret = value[0];
                    break;

                case EVPValueType.INT8:
                    if (value.Length == 1)
                        ret = value[0] > 127 ? Convert.ToSByte(-(256 - (int)value[0])) : Convert.ToSByte(value[0]);
                    break;

                case EVPValueType.UINT16:
                case EVPValueType.WORD:
                    // An empty array is replaced by zeros and reads as 0. A shorter non-empty
                    // array makes BitConverter throw. A longer one is read from its last two bytes
                    // after reversal, so {0x00,0x12,0x34} gives 0x1234 on a little-endian host.
                    binary = value.Reverse().ToArray();
                    if (binary.Length == 0)
                        binary = new byte[2];
                    ret = BitConverter.ToUInt16(binary, 0);
                    break;

                case EVPValueType.INT16:
                    binary = value.Reverse().ToArray();
                    if (binary.Length == 0)
                        binary = new byte[2];
                    ret = BitConverter.ToInt16(binary, 0);
                    break;

                case EVPValueType.UINT32:
                case EVPValueType.DWORD:
                    binary = value.Reverse().ToArray();
                    if (binary.Length == 0)
                        binary = new byte[4];
                    ret = BitConverter.ToUInt32(binary, 0);
                    break;

                case EVPValueType.INT32:
                    binary = value.Reverse().ToArray();
                    if (binary.Length == 0)
                        binary = new byte[4];
                    ret = BitConverter.ToInt32(binary, 0);
                    break;

                case EVPValueType.UINT64:
                    binary = value.Reverse().ToArray();
                    if (binary.Length == 0)
                        binary = new byte[8];
                    ret = BitConverter.ToUInt64(binary, 0);
                    break;

                case EVPValueType.INT64:
                    binary = value.Reverse().ToArray();
                    if (binary.Length == 0)
                        binary = new byte[8];
                    ret = BitConverter.ToInt64(binary, 0);
                    break;

                case EVPValueType.FLOAT:
                case EVPValueType.DOUBLE:
                    binary = value.Reverse().ToArray();
                    if (binary.Length == 0)
                        binary = new byte[8];
                    ret = BitConverter.ToDouble(binary, 0);
                    break;

                case EVPValueType.DATETIME:
                    binary = value.Reverse().ToArray();
                    if (binary.Length == 0)
                        binary = new byte[4];
                    // DATETIME comes back as the int second count, not as a DateTime.
                    ret = BitConverter.ToInt32(binary, 0);
                    break;

                case EVPValueType.STRING:
                case EVPValueType.XML:
                    UnicodeEncoding encoding = new UnicodeEncoding();
                    ret = encoding.GetString(value);
                    break;

                case EVPValueType.BINARY:
                    // The same array instance is returned, so changes the caller makes also show
                    // in the input.
                    ret = value;
                    break;

                case EVPValueType.BIT:
                    binary = value.ToArray();
                    if (binary.Length == 0)
                    {
                        binary = new byte[1];
                    }

                    // Four bytes with 0x30 at offsets 0 and 2 hold UTF-16 "00" when the other
                    // bytes are zero. Clearing offset 0 makes the result false.
                    if (binary.Length == 4 && binary[0] == 0x30 && binary[2] == 0x30)
                    {
                        binary[0] = 0x0;
                        binary[2] = 0x0;
                    }

                    // UTF-16 text "0" or "false" written by ConvertStringToBinary reads as false.
                    if (binary.Length >= 2 && binary.Length % 2 == 0)
                    {
                        string bitText = new UnicodeEncoding().GetString(binary);
                        if (bitText == "0" || bitText == "false")
                            binary = new byte[1];
                    }

                    // ToBoolean reads only the first byte: zero is false and anything else is
                    // true. The one-byte forms 0 and 1 work, and UTF-16 "true" or "1" is true
                    // because its first byte is 0x74 or 0x31.
                    ret = BitConverter.ToBoolean(binary, 0);
                    break;

                case EVPValueType.RES1:
                case EVPValueType.RES2:
                case EVPValueType.RES3:
                case EVPValueType.RES4:
                case EVPValueType.RES5:
                // GUID and UNKNOWN also land here and return null.
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Konvertiert binary string in Bytearray
        /// </summary>
        public static byte[] ConvertBinaryStringToByteArray(string binaryString)
        {
            if (string.IsNullOrEmpty(binaryString))
                return new byte[0];

            // Removes every lower-case "0x", not only a leading one; an upper-case "0X" is left in
            // place.
            binaryString = binaryString.Replace("0x", "");
            byte[] ret = new byte[binaryString.Length / 2];

            int count = 0;
            // Steps two characters at a time. A trailing odd character is ignored because the
            // array holds Length/2 bytes, so "0xABC" gives {0xAB}. A non-hex pair makes byte.Parse
            // throw FormatException.
            for (int i = 0; i < binaryString.Length && ret.Length > (i / 2); i++, i++)
            {
                string ss = binaryString.Substring(i, 2);
                ret[count] = byte.Parse(ss, NumberStyles.HexNumber);
                count++;
            }

            return ret;
        }

        /// <summary>
        /// Konvertiert Bytearray in SQL komforme binäres Array
        /// </summary>
        public static string MakeSqlBinaryStream(System.Data.Linq.Binary binary)
        {
            // Writes upper-case two-digit hex after "0x", so {0x0A,0xFF} gives "0x0AFF"; an empty
            // Binary gives just "0x".
            string bString = binary.ToArray().Aggregate("0x", (current, part) => current + string.Format("{0:X2}", part));

            return bString;
        }

        /// <summary>
        /// Konvertiert Bytearray in SQL komforme binäres Array
        /// </summary>
        public static string MakeSqlBinaryStream(this byte[] stream)
        {
            string ret = string.Empty;

            // Null or empty input gives an empty string, not the "0x" that the Binary overload
            // returns.
            if (stream != null && stream.Length > 0)
            {
                // Above 1024 bytes, a StringBuilder avoids Aggregate's repeated concatenation,
                // which copies the growing string for each byte. Both branches produce the same
                // text.
                if (stream.Length > 1024)
                {
                    var bStringBuilder = new System.Text.StringBuilder("0x");
                    foreach (byte part in stream) 
                    {
                        bStringBuilder.AppendFormat("{0:X2}", part); 
                    }

                    ret = bStringBuilder.ToString();
                }
                else
                {
                    ret = stream.Aggregate("0x", (current, part) => current + string.Format("{0:X2}", part));
                }
            }

            return ret;
        }

        /// <summary>
        /// Konvertiert Bytearray in SQL komforme binäres Array
        /// </summary>
        public static System.Data.Linq.Binary MakeSqlBinaryInstance(byte[] bytes)
        {
            return new System.Data.Linq.Binary(bytes);
        }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        /// <param name="value">The value.</param>
        public static EVPValueType GetValueType(object value)
        {
            // Null returns STRING, as does any type the checks below leave unmapped, such as
            // decimal or DBNull.
            if(value!=null)
            {
                Type systemType = value.GetType();
                // This check runs before the type-code switch, so any array, not only byte[], maps
                // to BINARY.
                if (systemType.IsArray)
                {
                    return EVPValueType.BINARY;
                }

                // XElement and Guid are tested before the switch because their type code is
                // Object, which the switch maps to BINARY.
                if(systemType == typeof(XElement))
                {
                    return EVPValueType.XML;
                }
                
                if (systemType == typeof(Guid))
                {
                    return EVPValueType.GUID;
                }

                switch (Type.GetTypeCode(systemType))
                {
                    case TypeCode.Empty:
                        break;

                    case TypeCode.Object:
                        return EVPValueType.BINARY;

                    case TypeCode.DBNull:
                        break;

                    case TypeCode.Boolean:
                        return EVPValueType.BIT;

                    case TypeCode.Char:
                    // char and sbyte both map to UINT8, not INT8.
                    case TypeCode.SByte:
                        return EVPValueType.UINT8;

                    case TypeCode.Byte:
                        return EVPValueType.BYTE;

                    case TypeCode.Int16:
                        return EVPValueType.INT16;

                    case TypeCode.UInt16:
                        return EVPValueType.WORD;

                    case TypeCode.Int32:
                        return EVPValueType.INT32;

                    case TypeCode.UInt32:
                        return EVPValueType.DWORD;

                    case TypeCode.Int64:
                        return EVPValueType.INT64;

                    case TypeCode.UInt64:
                        return EVPValueType.UINT64;

                    case TypeCode.Single:
                        return EVPValueType.FLOAT;

                    case TypeCode.Double:
                        return EVPValueType.DOUBLE;

                    case TypeCode.Decimal:
                        break;

                    case TypeCode.DateTime:
                        return EVPValueType.DATETIME;

                    case TypeCode.String:
                        return EVPValueType.STRING;
                }
            }

            return EVPValueType.STRING;
        }
       
        /// <summary>
        /// Value Type
        /// </summary>
        /// <remarks> Types numbering is purposive </remarks>
        public enum EVPValueType : byte
        {            
            /// <summary>
            /// ConvertToBinary writes no bytes for UNKNOWN, ConvertTo returns null for it, and
            /// GetValueType never returns it.
            /// </summary>
            UNKNOWN = 0,

            UINT32 = 1,
            FLOAT = 2,
            DOUBLE = 3,
            STRING = 4,
            DATETIME = 8,
            BINARY = 16,
            XML = 32,
            BIT = 64, // compatibal

            UINT8 = 101,
            UINT16 = 102,
            UINT64 = 104,
            INT8 = 105,
            INT16 = 106,
            INT32 = 107,
            INT64 = 108,

            BYTE = 128,
            WORD = 129,
            DWORD = 130,

            RES1 = 250,     // reserved
            RES2 = 251,     // reserved
            RES3 = 252,     // reserved
            RES4 = 253,     // reserved
            RES5 = 254,     // reserved

            GUID = 255,

            // Other names of the types above, as the callers name them.
            UnKnown = UNKNOWN,
            /// <summary>
            /// Each alias is the same constant as its target, so comparisons, switches and stored
            /// bytes treat the two as identical. A switch cannot list an alias and its target as
            /// separate cases.
            /// </summary>
            VPUInt = UINT32,
            String = STRING,
            VPString = STRING,
            VT_WSTR = STRING,
            Time = DATETIME,
            RawData = BINARY,
            ByteArray = BINARY,
            DbBinary = BINARY,
            BinaryLarge = BINARY,
            Xml = XML,
            XElement = XML,
            XmlStream = XML,
            Element = XML,
            Guid = GUID
        }
    }
}
