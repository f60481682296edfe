/*
 * Handles the S5TIME type. Text is parsed to a TimeSpan, turned into whole milliseconds and packed
 * into two bytes: three BCD digits plus a time-base code in bits 4 and 5 of the high byte.
 * RawToByteStream goes through RawToDouble and the generic TryParse, which falls back to
 * TimeSpanParts for unit-letter text. It then asks VPS7VariableValueS5Time for the time base and
 * hands the scaled count to MakeBcdStruct. Decoding back to text is left to the driver helper and
 * the value formatter.
 */
using System;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.S7Datatype.Elementar
{
    internal class S5Time : S7TwoByteUnsigned
    {

        #region CONSTRUCTOR

        internal S5Time(string tag, string shorttag) : base(tag) { ShortTag = shorttag; }

        #endregion CONSTRUCTOR

        #region PROPERTIES

        public override bool IsS7VariableType { get { return true; } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000147); } }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.S5TIME; } }

        #endregion PROPERTIES

        #region PUBLIC METHODS

        /// <summary>
        /// Writes the three decimal digits of spanInMsec as BCD and returns UShort0. The hundreds
        /// digit goes to bits 0–3 of Byte1, the tens to bits 4–7 of Byte0 and the units to bits 0–3
        /// of Byte0. For 250, 2 lands in Byte1 and 5 and 0 in Byte0. The argument is a count in the
        /// chosen time base, not necessarily milliseconds.
        /// </summary>
        internal static UInt16 MakeBcdStruct(ByteHelper bcdCode, Int64 spanInMsec)
        {
            Byte LowSpanBcdCode = 0, HighSpanBcdCode = 0;
            Byte Val;
            // The "000" format pads to three digits, so 7 becomes "007". A value above 999, or a
            // negative one, gives a longer string; the block below is then skipped and both bytes
            // stay zero.
            String SpanString = spanInMsec.ToString("000");
            if (SpanString.Length == 3)
            {
                if (Byte.TryParse(SpanString.Substring(0, 1), out Val))
                {
                    HighSpanBcdCode = ByteHelper.SetBit(HighSpanBcdCode, 0, ByteHelper.GetBit(Val, 0));
                    HighSpanBcdCode = ByteHelper.SetBit(HighSpanBcdCode, 1, ByteHelper.GetBit(Val, 1));
                    HighSpanBcdCode = ByteHelper.SetBit(HighSpanBcdCode, 2, ByteHelper.GetBit(Val, 2));
                    HighSpanBcdCode = ByteHelper.SetBit(HighSpanBcdCode, 3, ByteHelper.GetBit(Val, 3));
                }
                if (Byte.TryParse(SpanString.Substring(1, 1), out Val))
                {
                    LowSpanBcdCode = ByteHelper.SetBit(LowSpanBcdCode, 4, ByteHelper.GetBit(Val, 0));
                    LowSpanBcdCode = ByteHelper.SetBit(LowSpanBcdCode, 5, ByteHelper.GetBit(Val, 1));
                    LowSpanBcdCode = ByteHelper.SetBit(LowSpanBcdCode, 6, ByteHelper.GetBit(Val, 2));
                    LowSpanBcdCode = ByteHelper.SetBit(LowSpanBcdCode, 7, ByteHelper.GetBit(Val, 3));
                }
                if (Byte.TryParse(SpanString.Substring(2, 1), out Val))
                {
                    LowSpanBcdCode = ByteHelper.SetBit(LowSpanBcdCode, 0, ByteHelper.GetBit(Val, 0));
                    LowSpanBcdCode = ByteHelper.SetBit(LowSpanBcdCode, 1, ByteHelper.GetBit(Val, 1));
                    LowSpanBcdCode = ByteHelper.SetBit(LowSpanBcdCode, 2, ByteHelper.GetBit(Val, 2));
                    LowSpanBcdCode = ByteHelper.SetBit(LowSpanBcdCode, 3, ByteHelper.GetBit(Val, 3));
                }
            }
            // Both bytes are overwritten in full, so time-base bits must be set by the caller
            // afterwards.
            bcdCode.Byte0 = LowSpanBcdCode;
            bcdCode.Byte1 = HighSpanBcdCode;
            return bcdCode.UShort0;

        }

        public override S7DataTypeBaseDefinition Clone() { return new S5Time(Tag, ShortTag); }

        /// <summary>
        /// The millisecond value is divided by the step of the chosen time base, dropping
        /// fractions, and the base bits are set on Byte1 after MakeBcdStruct. If the 100 ms base is
        /// chosen, 2500 ms becomes the count 25 with bit 4 set.
        /// </summary>
        public override Byte[] RawToByteStream(string value)
        {
            var bcdCode = new ByteHelper();
            var timeValueInMs = (Int64)this.RawToDouble(value);
            switch (VPS7VariableValueS5Time.GetTimeBaseCode(timeValueInMs))
            {
                case VPS7VariableValueS5Time.EVPTimeBaseCode.Raster10Msec:
                    bcdCode.UShort0 = MakeBcdStruct(bcdCode, timeValueInMs / 10);
                    break;
                case VPS7VariableValueS5Time.EVPTimeBaseCode.Raster100Msec:
                    bcdCode.UShort0 = MakeBcdStruct(bcdCode, timeValueInMs / 100);
                    bcdCode.Byte1 = ByteHelper.SetBit(bcdCode.Byte1, 4, true);
                    break;
                case VPS7VariableValueS5Time.EVPTimeBaseCode.Raster1Sec:
                    bcdCode.UShort0 = MakeBcdStruct(bcdCode, timeValueInMs / 1000);
                    bcdCode.Byte1 = ByteHelper.SetBit(bcdCode.Byte1, 5, true);
                    break;
                case VPS7VariableValueS5Time.EVPTimeBaseCode.Raster10Sec:
                    bcdCode.UShort0 = MakeBcdStruct(bcdCode, timeValueInMs / 10000);
                    bcdCode.Byte1 = ByteHelper.SetBit(bcdCode.Byte1, 4, true);
                    bcdCode.Byte1 = ByteHelper.SetBit(bcdCode.Byte1, 5, true);
                    break;
                // Leaves bcdCode as constructed, with no digits or time-base bits written.
                case VPS7VariableValueS5Time.EVPTimeBaseCode.OutOfBounds:
                    break;
            }
            return BitConverter.GetBytes(bcdCode.UShort0);
        }

        /// <summary>
        /// Any length other than SizeInByte returns the fixed text "10MS". Otherwise the
        /// milliseconds come from the driver helper's BCD decoder, and the formatted result has its
        /// "S5T#" prefix removed.
        /// </summary>
        public override string ByteToValueString(Byte[] arr)
        {
            if (arr.Length != SizeInByte) { return @"10MS"; }
            return VPS7VariableValueS5Time.MakeS7FormatStream(TimeSpan.FromMilliseconds(VPBindingManager.Instance.S7ComDriverHelper.GetMilliSecondsFromBcdStream(arr)), false).Replace(PrefixShort, String.Empty);
        }


        public override Double RawToDouble(string value)
        {
            TimeSpan ts;
            if (!TryParse(value, out ts)) { ts = TimeSpan.Zero; }
            return ts.TotalMilliseconds;
        }

        /// <summary>
        /// On failure this falls back to 100000 ticks, which is 10 ms, so the result reads
        /// 00:00:00.0100000.
        /// </summary>
        public override string TryParse(string valueAsString)
        {
            TimeSpan ts;
            if (!TryParse(valueAsString, out ts)) { ts = new TimeSpan(100000); }
            return ts.ToString();
        }

        public override String ToString() { return @"S5TIME"; }

        /// <summary>
        /// Reads hours, minutes, seconds and milliseconds into indexes 0 to 3, moving the start
        /// index i past each unit found. "1H2M3S4MS" gives 1, 2, 3, 4. For "500MS" the first M is
        /// seen as part of MS, the S is skipped because an M precedes it, and only index 3 gets
        /// 500. A unit letter at the very start has no digits and is ignored.
        /// </summary>
        private ushort[] TimeSpanParts(string valueAsString)
        {

            var p = new ushort[4];
            // A number that ushort cannot parse, such as 70000, ends parsing. Parts read before it
            // are kept and the rest stay 0.
            try
            {
                valueAsString = valueAsString.ToUpper().Replace("_", "");
                var i = 0;
                int ii = valueAsString.IndexOf('H');
                if ((ii > 0) && (ii - i > 0))
                {
                    p[0] = ushort.Parse(valueAsString.Substring(i, ii - i));
                    ii++;
                    i = ii;
                }
                ii = valueAsString.IndexOf('M', i);
                if ((ii > 0) && (ii - i > 0))
                {
                    // An M followed by S means milliseconds, so minutes are not read and i stays
                    // put. An M as the last character counts as minutes.
                    bool isMs = false;
                    if (valueAsString.Length > ii + 1)
                    {
                        isMs = valueAsString.Substring(ii, 2) == "MS";
                    }
                    if (!isMs)
                    {
                        p[1] = ushort.Parse(valueAsString.Substring(i, ii - i));
                        ii++;
                        i = ii;
                    }
                }
                ii = valueAsString.IndexOf('S', i);
                if ((ii > 0) && (ii - i > 0) && valueAsString.Substring(ii - 1, 1) != "M")
                {
                    p[2] = ushort.Parse(valueAsString.Substring(i, ii - i));
                    ii++;
                    i = ii;
                }
                ii = valueAsString.IndexOf("MS", i, StringComparison.Ordinal);
                if ((ii > 0) && (ii - i > 0))
                {
                    p[3] = ushort.Parse(valueAsString.Substring(i, ii - i));
                }
            }
            catch (System.Exception) { }
            return p;
        }

        public const string PrefixLong = @"S5TIME#";
        public const string PrefixShort = @"S5T#";

        /// <summary>
        /// Only TimeSpan is accepted as TType. Text that TimeSpan.TryParse understands, such as
        /// 00:00:05, is taken directly; anything else goes through prefix removal and
        /// TimeSpanParts.
        /// </summary>
        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            if (typeof(TType) != typeof(TimeSpan)) { return false; }
            try
            {
                TimeSpan tsRet;
                if (!TimeSpan.TryParse(valueAsString, out tsRet))
                {
                    valueAsString = valueAsString.Replace(@"_", @"");
                    // The S5 prefixes are removed before TIME# and T#, since removing those first
                    // would leave "S5" in front of the digits. Removal is case-sensitive; only
                    // TimeSpanParts upper-cases.
                    valueAsString = valueAsString.Replace(PrefixLong, @"");
                    valueAsString = valueAsString.Replace(PrefixShort, @"");
                    valueAsString = valueAsString.Replace(@"TIME#", @"");
                    valueAsString = valueAsString.Replace(@"T#", @"");
                    var p = TimeSpanParts(valueAsString);
                    // The TimeSpan constructor carries overflow into larger units, so 90 seconds
                    // becomes 1 minute 30 seconds.
                    tsRet = new TimeSpan(0, p[0], p[1], p[2], p[3]);
                }
                value = (TType)(object)tsRet;
                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception is passed to a VPSystemException, and the method returns false
                // with value at its default.
                new VPSystemException(this, @"::", ex.Message).Flush();
                return false;
            }
        }

        #endregion PUBLIC METHODS

    }
}
