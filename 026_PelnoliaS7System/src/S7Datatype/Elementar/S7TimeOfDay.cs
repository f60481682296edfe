/*
 * Handles the S7 TIME_OF_DAY type as a four-byte count of milliseconds since midnight. The generic
 * TryParse turns text into a TimeSpan. It tries plain TimeSpan syntax first, then a DW#16# hex
 * literal, then TOD# or TIME_OF_DAY# text split by TimeSpanParts. RawToByteStream and the string
 * TryParse fall back to zero when parsing fails.
 */
using System;
using System.Globalization;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPException;

namespace Pelnolia.S7System.S7Datatype.Elementar
{
	internal class S7TimeOfDay : S7FourByteUnsigned
	{
		internal S7TimeOfDay(string tag, string shorttag) : base(tag) { ShortTag = shorttag; }

		public override bool IsS7VariableType { get { return true; }}

        public override string DatatypeDescription { get { return Langloader.GetText(20000157); } }

        public override S7DataTypeBaseDefinition.EVPS7DataTypes Type { get { return S7DataTypeBaseDefinition.EVPS7DataTypes.TIME_OF_DAY; } }

        public override S7DataTypeBaseDefinition Clone()
		{
			return new S7TimeOfDay(Tag,ShortTag);
		}

        public override byte[] RawToByteStream(string value)
        {
            TimeSpan tOfD;
            if (!TryParse(value,out tOfD))
            {
                tOfD = TimeSpan.Zero;
            }

            // The value is the whole-millisecond count in machine byte order, so 01:02:03.004
            // gives 3723004.
            return BitConverter.GetBytes((uint)tOfD.TotalMilliseconds);
        }

        public override string ByteToValueString(byte[] arr)
        {
            TimeSpan tOfD = TimeSpan.Zero;
            // A buffer of any other length is shown as 0:0:0.000 instead of failing.
            if (arr.Length == SizeInByte)
            {
                // Each millisecond is 10000 ticks.
                tOfD = new TimeSpan(BitConverter.ToInt32(arr, 0) * 10000L);
            }
            // Hours, minutes and seconds are not zero-padded, milliseconds are, so 01:02:03.004 shows as 1:2:3.004.
            return string.Format("{0}:{1}:{2}.{3:D3}", tOfD.Hours,tOfD.Minutes,tOfD.Seconds,tOfD.Milliseconds);
        }

        public override string TryParse(string valueAsString)
        {
            TimeSpan tOfD;
            if (!TryParse(valueAsString, out tOfD))
            {
                tOfD = TimeSpan.Zero;
            }
            // The result is TimeSpan's standard text, such as 01:02:03.0040000, not the S7 literal
            // form.
            return tOfD.ToString();
        }

        public override string ToString()
        {
            return "TIME_OF_DAY";
        }

        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);

            // Only TimeSpan targets are handled; any other TType returns false with the default
            // value.
            if (typeof(TType) == typeof(TimeSpan))
            {
                try
                {
                    TimeSpan tOfD;
                    if (!TimeSpan.TryParse(valueAsString, out tOfD))
                    {
                        if (valueAsString.IndexOf("DW#16#", StringComparison.Ordinal) >= 0)
                        {
                            // Hex digits are read as milliseconds, so DW#16#0036EE80 is 3600000,
                            // one hour. If the digits do not parse, tOfD keeps the zero left by
                            // the failed TimeSpan.TryParse and true is still returned.
                            valueAsString = valueAsString.Replace("DW#16#", ""); uint hex;
                            if (uint.TryParse(valueAsString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hex))
                            {
                                tOfD = new TimeSpan((long)hex * 10000);
                            }
                        }
                        else
                        {
                            valueAsString = valueAsString.Replace("TIME_OF_DAY#", "");
                            valueAsString = valueAsString.Replace("TOD#", "");
                            // Milliseconds come from the digits after the dot read as a count, so
                            // TOD#1:2:3.4 gives 4 ms, not 400.
                            ushort[] parts = TimeSpanParts(valueAsString);
                            tOfD = new TimeSpan(0, parts[0], parts[1], parts[2], parts[3]);
                        }
                    }

                    value = (TType)(object)tOfD;
                    return true;
                }
                catch (System.Exception ex)
                {
                    // Parse errors, such as a non-numeric part, are reported through
                    // VPSystemException and end in false.
                    new VPSystemException(this,"::",ex.Message).Flush();
                }
            }
            return false;
        }

        /// <summary>
        /// Splits h:m:s.ms into four numbers after removing every '-'. Text without ':' leaves all
        /// four zero, which gives midnight.
        /// </summary>
        private ushort[] TimeSpanParts(string valueAsString) {
	       var parts = new ushort[4];
            valueAsString = valueAsString.Replace("-", "");
            int pos = valueAsString.IndexOf(':');
            if (pos > 0)
            {
                parts[0] = ushort.Parse(valueAsString.Substring(0,pos));
                pos++;
                var endpos = valueAsString.IndexOf(':', pos);
                if (endpos > 0 && endpos - pos > 0)
                {
                    parts[1] = ushort.Parse(valueAsString.Substring(pos, endpos - pos));
                    endpos++;
                }
                var endpos2 = valueAsString.IndexOf('.', endpos);
                if (endpos2 > 0 && endpos2 - endpos > 0)
                {
                    parts[2] = ushort.Parse(valueAsString.Substring(endpos, endpos2 - endpos));
                    parts[3] = ushort.Parse(valueAsString.Substring(endpos2 + 1));
                }
                else
                {
                    // Without a dot, the rest of the text is the seconds.
                    parts[2] = ushort.Parse(valueAsString.Substring(endpos));
                }
            }

	        return parts;
        }

    }
}
