/*
 * Converts S7 DATE_AND_TIME values between text, DateTime and the eight-byte BCD layout described
 * on InterpreteBcdArray. Writing parses the text with DateTime.TryParse and packs each field as
 * two decimal digits per byte. Reading decodes those digits with GetBcdValue and adds them field
 * by field to a base timestamp. TryParse reads the literal form, such as
 * DT#2023-05-07-08:09:10.250, through DateTimeParts.
 */
using System;
using System.Globalization;
using System.Linq;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.S7Datatype.Composed
{
    internal class S7DateAndTime : S7DataTypeBaseDefinition
    {
        internal S7DateAndTime(string tag, string shorttag) : base(tag, null) { ShortTag = shorttag; }

        public override int SizeInByte { get { return 8; } }

        public override int CountValues { get { return 1; } }

        public override bool IsNumerical { get { return true; } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000143); } }

        /// <summary>
        /// Min and max are tick counts of two library timestamps, so range checks on this type
        /// compare ticks.
        /// </summary>
        public override double MinValue
        {
            get
            {
                return VPBaseDateTimestamps.TimeStampBase90.Ticks;
            }
        }
        public override double MaxValue
        {
            get
            {
                return VPBaseDateTimestamps.TimeStampS7Max.Ticks;
            }
        }

        public override S7DataTypeBaseDefinition.EVPS7DataTypes Type { get { return S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME; } }

        public override bool IsS7VariableType { get { return true; } }

        public override S7DataTypeBaseDefinition Clone()
        {
            return new S7DateAndTime(Tag,ShortTag);
        }

        public const string PrefixLong = "DATE_AND_TIME#";
        public const string Prefixshort= "DT#";

        public override byte[] RawToByteStream(string value)
        {
            var arr = new byte[SizeInByte];
            DateTime dt;
            // Text that DateTime.TryParse rejects yields eight zero bytes rather than an error.
            if (DateTime.TryParse(value, out dt))
            {
                // Years before 2000 count from 1900 and later ones from 2000, so 1995 is stored as
                // 95 and 2023 as 23.
                int TimeStampBaseYear = (dt.Year < 2000) ? 1900 : 2000;
                //value of year should always be between 0 and 99
                arr[0] = byte.Parse((dt.Year - TimeStampBaseYear).ToString(CultureInfo.InvariantCulture),NumberStyles.HexNumber);
                // Each field is written as BCD by printing it in decimal and reading those digits
                // back as hex, so 45 becomes 0x45.
                arr[1] = byte.Parse(dt.Month.ToString(CultureInfo.InvariantCulture), NumberStyles.HexNumber);
                arr[2] = byte.Parse(dt.Day.ToString(CultureInfo.InvariantCulture), NumberStyles.HexNumber);
                arr[3] = byte.Parse(dt.Hour.ToString(CultureInfo.InvariantCulture), NumberStyles.HexNumber);
                arr[4] = byte.Parse(dt.Minute.ToString(CultureInfo.InvariantCulture), NumberStyles.HexNumber);
                arr[5] = byte.Parse(dt.Second.ToString(CultureInfo.InvariantCulture), NumberStyles.HexNumber);
                // Milliseconds are split across two bytes. Byte 6 holds the hundreds and tens
                // digits, so 456 ms gives 0x45. The high nibble of byte 7 holds the units digit,
                // so 6 becomes 0x60.
                arr[6] = byte.Parse((dt.Millisecond / 10).ToString(CultureInfo.InvariantCulture), NumberStyles.HexNumber);
                var shiftMilliSec = (byte)(dt.Millisecond % 10 << 4);
                arr[7] = byte.Parse(shiftMilliSec.ToString("X2",CultureInfo.InvariantCulture), NumberStyles.HexNumber);
                // The low nibble of byte 7 takes the DayOfWeek value, where Sunday is 0 and
                // Saturday 6.
                arr[7] |= Convert.ToByte(dt.DayOfWeek & (DayOfWeek)15);

            }

            return arr;
        }

        public override string ByteToValueString(byte[] arr)
        {
            var dt = InterpreteBcdArray(arr);
            return string.Format("{0}.{1}.{2} {3}:{4}:{5}.{6:000}", dt.Day, dt.Month, dt.Year, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
        }

        /// <summary>
        ///  datetime 
        /// BYTE 0: B#16#90 -> Year (2-stellig)
        /// BYTE 1: B#16#01 -> Month
        /// BYTE 2: B#16#02 -> Day(of month)
        /// BYTE 3: B#16#12 -> hour
        ///	BYTE 4: B#16#00 -> minute
        ///	BYTE 5: B#16#00 -> sec
        ///	BYTE 6: B#16#00 -> MSec(1)
        ///	BYTE 7: B#16#20 -> MSec(2)/ day of week
        /// </summary>
        private DateTime InterpreteBcdArray(byte[] arr)
        {
            // Fields are added as offsets to this base instance, so a field that fails to decode
            // leaves that part of the base unchanged.
            var dt = VPBaseDateTimestamps.S7TimestampBase90Instance;
            int yearOffset = 0;
            // This test uses the raw byte, not the decoded digits. 0x23 is 35, so ten years are
            // added and the total offset is 10 + 23 = 33. 0x95 is 149, so the decoded 95 is
            // reduced by 90 to an offset of 5.
            if (arr[0] < 90)
            {
                yearOffset = 10;
            }

            byte tmp;
            if (GetBcdValue(arr[0], out tmp))
            {
                if (yearOffset == 0)
                    if (tmp >= 90) tmp -= 90;
                yearOffset += tmp;
                dt = dt.AddYears(yearOffset);
            }
            if (GetBcdValue(arr[1], out tmp))
            {
                // Month and day are one-based in the byte, so a stored 1 adds nothing and a stored
                // 12 adds eleven months.
                tmp -= (byte)(tmp>0?1:0); //normalize(0-11)
                if (tmp > 0)
                    dt = dt.AddMonths(tmp);
            }
            if (GetBcdValue(arr[2], out tmp))
            {
                tmp -= (byte)(tmp > 0 ? 1 : 0); //normalize(0-30)
                if (tmp > 0)
                    dt = dt.AddDays(tmp);
            }
            if (GetBcdValue(arr[3], out tmp))
            {
                dt = dt.AddHours(tmp);
            }
            if (GetBcdValue(arr[4], out tmp))
            {
                dt = dt.AddMinutes(tmp);
            }
            if (GetBcdValue(arr[5], out tmp))
            {
                dt = dt.AddSeconds(tmp);
            }
            if (GetBcdValue(arr[6], out tmp))
            {
                dt = dt.AddMilliseconds(tmp * 10);
            }
            // Only the high nibble of byte 7 is read; the day-of-week nibble is not used when
            // decoding.
            if (GetBcdValue((byte)((arr[7]&0xF0)>>4), out tmp))
            {
                dt = dt.AddMilliseconds(tmp);
            }
            return dt;
        }

        /// <summary>
        /// Decodes one BCD byte by formatting it as hex and parsing the digits as decimal, so 0x45
        /// gives "45" and then 45. A byte with a nibble above 9, such as 0x4A, gives "4A", which
        /// fails and returns false.
        /// </summary>
        private bool GetBcdValue(byte bcdCode, out byte bcdValue)
        {
            bcdValue = 0;
            var str = string.Format("{0:X}",bcdCode);
            if (!string.IsNullOrEmpty(str))
            {
                return byte.TryParse(str, NumberStyles.Number, CultureInfo.CurrentCulture, out bcdValue);
            }
            return false;
        }

        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);

            try
            {
                if (typeof(TType) == typeof(DateTime))
                {
                    // Any text containing P# is answered with the current local time instead of
                    // being parsed.
                    if (valueAsString.IndexOf("P#", StringComparison.Ordinal) >= 0)
                    {
                        value = (TType)Convert.ChangeType(DateTime.Now, TypeCode.DateTime);
                        return true;
                    }

                    // Splitting at the first '#' and taking the last piece drops a DT# or
                    // DATE_AND_TIME# prefix and keeps unprefixed text whole.
                    var parts = DateTimeParts(valueAsString.Split(new[] { '#' }, 2, StringSplitOptions.RemoveEmptyEntries).LastOrDefault());
                    var idx = 0;
                    // A missing year, month or day defaults to 1990-1-1 because the DateTime
                    // constructor rejects zero for those parts, while zero time parts are valid.
                    if (parts[0] == 0) parts[0] = 1990;
                    if (parts[1] == 0) parts[1] = 1;
                    if (parts[2] == 0) parts[2] = 1;
                    value = (TType)Convert.ChangeType(new DateTime(parts[idx++], parts[idx++], parts[idx++], parts[idx++], parts[idx++], parts[idx++], parts[idx]), TypeCode.DateTime);
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from DateTimeParts or from the DateTime constructor, such as one
                // caused by month 13, is reported through VPSystemException and ends in false.
                new VPSystemException(this,"::TryParse",ex.Message).Flush();
            }
            return false;
        }

	    /// <summary>
	    /// Splits yyyy-mm-dd-hh:mm:ss.fff into seven numbers, searching for each separator after
	    /// the previous one. "2023-05-07-08:09:10.250" gives 2023, 5, 7, 8, 9, 10 and 250. Parts
	    /// whose separator is not found stay zero.
	    /// </summary>
	    private static ushort[] DateTimeParts(string valueAsString) {
            var parts = new ushort[7];
            if (valueAsString.IndexOf("P#", StringComparison.Ordinal) < 0)
            {
                int pos = valueAsString.IndexOf('-');
                if (pos > 0)
                {
                    parts[0] = ushort.Parse(valueAsString.Substring(0, pos));
                    // A two-digit year below 90 is taken as 20xx and 90 or more as 19xx, so 23
                    // becomes 2023 and 95 becomes 1995.
                    if (parts[0] < 100) parts[0] += (ushort)((parts[0] < 90) ? 2000 : 1900);
                    pos++;
                }
                int nextpos = valueAsString.IndexOf('-', pos);
                if (nextpos > 0 && nextpos - pos > 0)
                {
                    parts[1] = ushort.Parse(valueAsString.Substring(pos, nextpos - pos));
                    nextpos++;
                }

                int endpos = valueAsString.IndexOf('-', nextpos);
                if (endpos > 0 && endpos - nextpos > 0)
                {
                    parts[2] = ushort.Parse(valueAsString.Substring(nextpos, endpos - nextpos));
                    endpos++;
                }
                if (endpos > 0)
                {
                    int endpos1 = valueAsString.IndexOf(':', endpos);
                    if (endpos1 > 0 && endpos1 - endpos > 0)
                    {
                        parts[3] = ushort.Parse(valueAsString.Substring(endpos, endpos1 - endpos));
                        endpos1++;
                    }
                    var endpos2 = valueAsString.IndexOf(':', endpos1);
                    if (endpos2 > 0 && endpos2 - endpos1 > 0)
                    {
                        parts[4] = ushort.Parse(valueAsString.Substring(endpos1, endpos2 - endpos1));
                        endpos2++;
                    }
                    var endpos3 = valueAsString.IndexOf('.', endpos2);
                    if (endpos3 > 0 && endpos3 - endpos2 > 0)
                    {
                        parts[5] = ushort.Parse(valueAsString.Substring(endpos2, endpos3 - endpos2));
                        // The digits after the dot are used as a millisecond count, not as a
                        // fraction, so .5 gives 5 ms.
                        parts[6] = ushort.Parse(valueAsString.Substring(endpos3 + 1));
                    }
                    else
                    {
                        parts[5] = ushort.Parse(valueAsString.Substring(endpos2));
                    }
                }
            }

            return parts;
        }
    }
}
