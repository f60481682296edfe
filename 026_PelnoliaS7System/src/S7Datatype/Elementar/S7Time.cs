/*
 * Handles the TIME type as a signed 32-bit millisecond count. The generic TryParse reads standard
 * TimeSpan text, or else unit-letter text with an optional minus sign through TimeSpanParts.
 * RawToDouble and RawToByteStream build on that, and ByteToValueString formats the stored count
 * back without the T# prefix.
 */
using System;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.S7Datatype.Elementar
{
    internal class S7Time : S7FourByteSigned
    {

        #region CONSTRUCTOR
        internal S7Time(string tag, string shorttag) : base(tag) { ShortTag = shorttag; }
        #endregion CONSTRUCTOR

        #region PROPERTIES

        public override bool IsS7VariableType { get { return true; } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000156); } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.TIME; } }
        #endregion PROPERTIES


        #region PUBLIC METHODS
        public override S7DataTypeBaseDefinition Clone() { return new S7Time(Tag, ShortTag); }

        /// <summary>
        /// Fractional milliseconds are truncated by the int cast, and unparseable text becomes 0.
        /// </summary>
        public override Byte[] RawToByteStream(string value) { return BitConverter.GetBytes((int)this.RawToDouble(value)); }
        public override String ByteToValueString(Byte[] arr)
        {
            // Any length other than SizeInByte returns "0MS".
            if (arr.Length == SizeInByte)
                return VPS7VariableValueIecTime.MakeS7FormatStream(new TimeSpan(0, 0, 0, 0, BitConverter.ToInt32(arr, 0))).Replace(PrefixShort, @"");
            return @"0MS";
        }

        public override Double RawToDouble(string value)
        {
            // The parsed TimeSpan carries the sign, before or after the prefix.
            TimeSpan ts;
            if (!TryParse(value, out ts)) { ts = TimeSpan.Zero; }
            var ret = ts.TotalMilliseconds;
            return ret;
        }
        public override string TryParse(string valueAsString)
        {
            TimeSpan ts;
            // Parsing failure falls back to 00:00:00.
            if (!TryParse(valueAsString, out ts)) { ts = TimeSpan.Zero; }
            return ts.ToString();
        }

        public override String ToString() { return @"TIME"; }

        /// <summary>
        /// Reads days, hours, minutes, seconds and milliseconds into indexes 0 to 4, moving the
        /// start index i past each unit found. "1D2H3M4S5MS" gives 1, 2, 3, 4, 5. An M followed by
        /// S is left for milliseconds, and an M at the end means minutes, as in "5M".
        /// </summary>
        private ushort[] TimeSpanParts(string valueAsString)
        {

            var p = new ushort[5];
            // A number that ushort cannot parse, such as 70000, ends parsing, and the parts read
            // so far are kept.
            try
            {
                valueAsString = valueAsString.ToUpper().Replace(@"_", @"");
                var i = 0;
                int ii = valueAsString.IndexOf('D');
                if (ii > 0)
                {
                    p[0] = ushort.Parse(valueAsString.Substring(0, ii));
                    ii++;
                    i = ii;
                }
                ii = valueAsString.IndexOf('H', i);
                if ((ii > 0) && (ii - i > 0))
                {
                    p[1] = ushort.Parse(valueAsString.Substring(i, ii - i));
                    ii++;
                    i = ii;
                }
                ii = valueAsString.IndexOf('M', i);
                if ((ii > 0) && (ii - i > 0))
                {
                    if (valueAsString.Length > ii + 1)
                    {
                        if (valueAsString.Substring(ii, 2) != "MS")
                        {
                            p[2] = ushort.Parse(valueAsString.Substring(i, ii - i));
                            ii++;
                            i = ii;
                        }
                    }
                    else
                    {
                        p[2] = ushort.Parse(valueAsString.Substring(i, ii - i));
                        ii++;
                        i = ii;
                    }
                }
                ii = valueAsString.IndexOf('S', i);
                // Checking the preceding character keeps the S of MS from being read as seconds,
                // as in "500MS".
                if ((ii > 0) && (ii - i > 0) && valueAsString.Substring(ii - 1, 1) != "M")
                {

                    p[3] = ushort.Parse(valueAsString.Substring(i, ii - i));
                    ii++;
                    i = ii;
                }
                ii = valueAsString.IndexOf("MS", i, StringComparison.Ordinal);
                if ((ii > 0) && (ii - i > 0))
                {
                    p[4] = ushort.Parse(valueAsString.Substring(i, ii - i));
                }
            }
            catch (System.Exception) { }
            return p;
        }

        public const string PrefixLong = @"TIME#";
        public const string PrefixShort = @"T#";

        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            if (typeof(TType) != typeof(TimeSpan)) { return false; }

            try
            {
                TimeSpan tsRet;
                // Standard TimeSpan text such as 1.02:03:04 is taken as is, with its own sign.
                if (!TimeSpan.TryParse(valueAsString, out tsRet))
                {
                    // Upper-casing first lets t#5s work as well as T#5S.
                    valueAsString = valueAsString.ToUpper().Replace(PrefixLong, @"");
                    valueAsString = valueAsString.Replace(PrefixShort, @"");
                    // The minus is stripped so TimeSpanParts sees only digits and units, then
                    // reapplied. "T#-1S" gives -1000 ms.
                    var isNeg = valueAsString.StartsWith("-");
                    if (isNeg) { valueAsString = valueAsString.Substring(1); }
                    var p = TimeSpanParts(valueAsString);
                    // Overflowing units carry over, so 90M becomes 1 hour 30 minutes.
                    tsRet = new TimeSpan(p[0], p[1], p[2], p[3], p[4]);
                    if (isNeg) { tsRet = tsRet.Negate(); }
                }
                value = (TType)(object)tsRet;
                return true;
            }
            catch (System.Exception ex)
            {
                // Exceptions, such as a TimeSpan out of range, are passed to a VPSystemException
                // and give false.
                new VPSystemException(this, @"::", ex.Message).Flush();
                return false;
            }
        }

        #endregion PUBLIC METHODS


    }
}
