/*
 * Handles the DATE type as a two-byte count of days from the VPBaseDateTimestamps S7 base date.
 * The generic TryParse reads either a hex day number after W#16# or a year-month-day string
 * through DateTimeParts. RawToByteStream subtracts the base date; ByteToValueString adds the count
 * back and prints yyyy-MM-dd.
 */
using System;
using System.Globalization;
using System.Linq;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.S7Datatype.Elementar
{

    internal class S7Date : S7TwoByteUnsigned
    {
        #region CONSTRUCTOR

        internal S7Date(string tag, string shorttag) : base(tag) { ShortTag = shorttag; }

        #endregion CONSTRUCTOR

        #region PROPERTIES

        public override bool IsS7VariableType { get { return true; } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000151); } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.DATE; } }

        public override double MinValue { get { return VPBaseDateTimestamps.TimeStampBase90.Ticks; } }

        /// <summary>
        /// Both limits are DateTime ticks, not day counts.
        /// </summary>
        public override double MaxValue { get { return new DateTime(2168, 12, 31).Ticks; } }

        #endregion PROPERTIES

        #region PUBLIC METHODS
        public override S7DataTypeBaseDefinition Clone() { return new S7Date(Tag, ShortTag); }

        /// <summary>
        /// Stores whole days since the base date as an unsigned 16-bit number, with fractions of a
        /// day dropped by the cast. Unparseable text stores the base date, which is 0.
        /// </summary>
        public override byte[] RawToByteStream(string value)
        {
            DateTime dtDate;
            if (!TryParse(value, out dtDate)) { dtDate = VPBaseDateTimestamps.S7TimestampBase90Instance; }
            return BitConverter.GetBytes((ushort)dtDate.Subtract(VPBaseDateTimestamps.S7TimestampBase90Instance).TotalDays);
        }

        /// <summary>
        /// A wrong array length returns the short date string of TimeStampBase90, which follows the
        /// current culture, instead of yyyy-MM-dd.
        /// </summary>
        public override string ByteToValueString(byte[] arr)
        {
            if (arr.Length == SizeInByte)
            {
                var value = VPBaseDateTimestamps.S7TimestampBase90Instance;
                value = value.AddDays(BitConverter.ToUInt16(arr, 0));
                return value.ToString(@"yyyy-MM-dd");
            }
            return VPBaseDateTimestamps.TimeStampBase90.ToShortDateString();
        }

        public override string TryParse(string valueAsString)
        {
            DateTime tsRet;
            if (!TryParse(valueAsString, out tsRet)) { tsRet = VPBaseDateTimestamps.S7TimestampBase90Instance; }
            // The en-GB culture gives day/month/year plus time, and a dot and the millisecond
            // count follow.
            return $"{tsRet.ToString(CultureInfo.GetCultureInfo(@"en-GB"))}.{tsRet.Millisecond}";
        }


        public override String ToString() { return @"DATE"; }
        /// <summary>
        /// Returns year, month and day. Text containing "NO" in any case skips parsing and returns
        /// zeros, which the DateTime constructor rejects, so TryParse fails.
        /// </summary>
        private ushort[] DateTimeParts(string valueAsString)
        {
            var res = new ushort[3];
            if (valueAsString.ToUpper().IndexOf(@"NO", StringComparison.CurrentCulture) < 0)
            {
                int ii = valueAsString.IndexOf('-');
                if (ii > 0)
                {
                    res[0] = ushort.Parse(valueAsString.Substring(0, ii));
                    // Two-digit years below 90 become 20xx and the rest 19xx, so "95-3-7" is
                    // 1995-03-07 and "12-3-7" is 2012-03-07.
                    if (res[0] < 100) { res[0] += (ushort)(res[0] < 90 ? 2000 : 1900); }
                    ii++;
                    int iii = valueAsString.IndexOf('-', ii);
                    if ((iii > 0) && (iii - ii > 0))
                    {
                        res[1] = ushort.Parse(valueAsString.Substring(ii, iii - ii));
                        iii++;
                    }
                    if (valueAsString.Length - iii > 0) { res[2] = ushort.Parse(valueAsString.Substring(iii)); }
                }
                // Missing parts default to year 2000, month 1 and day 1. Text without a dash reads
                // nothing, so "2020" alone yields 2000-01-01.
                if (res[0] == 0) { res[0] = 2000; }
                if (res[1] == 0) { res[1] = 1; }
                if (res[2] == 0) { res[2] = 1; }
            }
            return res;
        }

        public const string PrefixLong = @"DATE#";
        public const string Prefixshort = @"D#";

        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            DateTime dtRet = VPBaseDateTimestamps.S7TimestampBase90Instance;
            if (typeof(TType) != typeof(DateTime)) { return false; }
            try
            {
                // W#16#
                if (valueAsString.IndexOf("W#16#", StringComparison.Ordinal) >= 0)
                {
                    // The hex value is a day number counted from 1: W#16#0001 gives the base date
                    // itself, and W#16#000A the base date plus 9 days. Invalid hex leaves the base
                    // date.
                    valueAsString = valueAsString.Replace(@"W#16#", @"");
                    ushort ui;
                    if (ushort.TryParse(valueAsString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ui))
                    {
                        dtRet = dtRet.AddDays(ui - 1);
                    }

                }
                else
                {
                    // Only the first '#' splits, so "D#2020-05-17" and "DATE#2020-05-17" both pass
                    // on "2020-05-17". Text without '#' is used whole.
                    var tokens = valueAsString.Split(new[] { '#' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    var parts = DateTimeParts(tokens.LastOrDefault());
                    int i = 0;
                    dtRet = new DateTime(parts[i++], parts[i++], parts[i]);
                }
                value = (TType)Convert.ChangeType(dtRet, TypeCode.DateTime);
                return true;
            }
            catch (System.Exception ex)
            {
                new VPSystemException(this, @"::", ex.Message).Flush();
                return false;
            }
        }

        #endregion PUBLIC METHODS
    }
}
