using System;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Properties;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.Exception;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Defines a class VPS7VariableValueS5Time to handle variable values as a s5 time (s5t) type.
    /// </summary>
    public class VPS7VariableValueS5Time : Base.VPS7Value<TimeSpan>, IVPS7VariableValue, IVPValueBase, IDisposable
    {
        #region Data Members
        /// <summary>
        /// Set once in the constructor; SCL blocks need the "T#" prefix instead of "S5T#" in the
        /// display format.
        /// </summary>
        private readonly bool _isInScl;
        #endregion // Data Members

        #region Properties
        /// <summary>
        /// Gets the value as string format.
        /// </summary>
        /// <returns>string.</returns>
        public virtual string ValueAsString
        {
            get
            {
                return Value.ToString();
            }
        }

        /// <summary>
        /// Gets the value as s7 format.
        /// </summary>
        /// <returns>string.</returns>
        public virtual string ValueAsS7Format
        {
            get 
            {
                // Reading the S7 format clamps and stores the value first, so this getter changes
                // state.
                Value = VerifyValue();
                return MakeS7FormatStream(Value);
            }
        }

        /// <summary>
        /// Gets the value on the specified format.
        /// </summary>
        /// <value>The value on the current value display format.</value>
        public virtual string ValueAsDisplayFormat
        {
            get
            {
                switch (ValueDisplayFormat)
                {
                    case EVPS7VariableValueDisplayFormat.BinaryFormat:
                        // check come from overflow
                        var value = S7DataTypeBaseDefinition.DT_S5_TIME.RawToByteStream(Value.ToString());
                        // The value is packed into an S5TIME word and decoded back; if that round
                        // trip gives the same milliseconds within 0.01, the packed word is shown,
                        // else the value is treated as out of range and shown via RawToDouble.
                        if (Math.Abs(VPBindingManager.Instance.S7ComDriverHelper.GetMilliSecondsFromBcdStream(value.Reverse().ToArray()) - Value.TotalMilliseconds) < 0.01)
                        {
                            return this.FormatValueToBinary(Convert.ToInt64(BitConverter.ToUInt16(value, 0)));
                        }
                        var retVal = S7DataTypeBaseDefinition.DT_S5_TIME.RawToDouble(Value.ToString());
                        return this.FormatValueToBinary(Convert.ToInt64(retVal));
                    case EVPS7VariableValueDisplayFormat.DecimalFormat:
                        return string.Format("{0:d}", (long)Value.TotalMilliseconds);
                    case EVPS7VariableValueDisplayFormat.HexFormat:
                        var byteValue = S7DataTypeBaseDefinition.DT_S5_TIME.RawToByteStream(Value.ToString());
                        // The packed bytes are printed high byte first, so byteValue[1] leads.
                        return string.Format("W#16#{0:X2}{1:X2}", byteValue[1], byteValue[0]);
                    default:
                        // The default view also clamps and stores the value before formatting it.
                        Value = VerifyValue();
                        return MakeS7FormatStream(Value, _isInScl);
                }
            }
        }

		/// <summary>
		/// Gets the value as default call, type of S5 time.
		/// </summary>
		public virtual string ValueAsDefaultCall
		{
			get
			{
				return ValueAsS7Format;
			}
		}

        /// <summary>
        /// Gets or sets an single value of generic type.
        /// </summary>
        /// <remarks>not used for this sub value yet</remarks>
        /// <value>The value.</value>
        object IVPValueBase.Value
        {
            get
            {
                return Value;
            }
            set
            {
                // The setter clamps nothing; it only casts, and notifies all three text views
                // since each depends on Value.
                Value = TryCast(value);
                OnPropertyChanged(nameof(ValueAsString));
                OnPropertyChanged(nameof(ValueAsS7Format));
                OnPropertyChanged(nameof(ValueAsDisplayFormat));
            }
        }
        #endregion // Properties

        #region Methods
        /// <summary>
        /// Tries the cast generic type of value into sub type of value.
        /// </summary>
        /// <param name="value">The value which should be have the correct format.</param>
        /// <returns>System.UInt32.</returns>
        public override TimeSpan TryCast([NotNull] object value)
        {
            // Any earlier error is cleared so it only ever reflects this cast.
            S7ValueException = null;
            var stringValue = value as string;
            if (stringValue != null)
            {
                if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat)
                {
                    // Binary text is converted, but the prefix check below still tests the
                    // original string, so a binary entry reaches CastToTimeSpan as a number.
                    value = this.FormatBinaryToValue(stringValue);
                }
                if (stringValue.StartsWith("S5TIME#", StringComparison.InvariantCultureIgnoreCase) ||
                    stringValue.StartsWith("S5T#", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Only text with an S5TIME# or S5T# prefix is parsed here; failed parses fall
                    // through to the generic cast.
                    if (S7DataTypeBaseDefinition.DT_S5_TIME.TryParse(stringValue, out TimeSpan retVal))
                    {
                        return retVal;
                    }
                }
            }
            return this.CastToTimeSpan(value);
        }
        #endregion // Methods

        #region Overrides
        /// <summary>
        /// Verifies the value when it is changing.
        /// </summary>
        public override TimeSpan VerifyValue()
        {
            if(Value.TotalMilliseconds < 0d)
            {
                // Writes go to InternalValue directly, so clamping does not run the Value setter
                // again.
                InternalValue = new TimeSpan(0);
            }
            else if (Value.TotalMilliseconds > 9990000)
            {
                // The S5TIME maximum is 999 in the 10 s base, 9,990,000 ms, which is 2 h 46 min 30
                // s.
                InternalValue = new TimeSpan(0, 2, 46, 30);
            }
            return Value;
        }
        #endregion // Overrides

        #region Internals

        /// <summary>
        /// Parts that are zero are left out: 1 h 0 min 5 s 20 ms gives "S5T#1H5S20MS". Days are
        /// never printed, so this relies on the value already being clamped below a day.
        /// </summary>
        public static string MakeS7FormatStream(TimeSpan s5TimeValue, bool isInScl = false)
        {
            var buffer = string.Empty;
            if (s5TimeValue.Hours > 0)
            {
                buffer += string.Format("{0:#0}H", s5TimeValue.Hours);
            }
            if (s5TimeValue.Minutes > 0)
            {
                buffer += string.Format("{0:#0}M", s5TimeValue.Minutes);
            }
            if (s5TimeValue.Seconds > 0)
            {
                buffer += string.Format("{0:#0}S", s5TimeValue.Seconds);
            }
            // A zero span still prints "0MS" so the literal is never empty.
            if (s5TimeValue.Milliseconds > 0 || string.IsNullOrEmpty(buffer))
            {
                buffer += string.Format("{0:##0}MS", s5TimeValue.Milliseconds);
            }
            return (isInScl ? "T#" : "S5T#") + buffer;
        }

        /// <summary>
        /// The base is the finest raster whose 999 steps still cover the value: 5000 ms takes the
        /// 10 ms base and 120,000 ms the 1 s base.
        /// </summary>
        internal static EVPTimeBaseCode GetTimeBaseCode(TimeSpan s5TimeValue)
        {
            // Values up to 9990 ms, including zero and negatives, take the 10 ms base.
            if (s5TimeValue.TotalMilliseconds <= 9990) // 10ms...9990ms
            {
                return EVPTimeBaseCode.Raster10Msec;
            }
            else if (s5TimeValue.TotalMilliseconds <= 99900) // 100ms...99900ms
            {
                return EVPTimeBaseCode.Raster100Msec;
            }
            else if (s5TimeValue.TotalMilliseconds <= 999000) // 1s...999s
            {
                return EVPTimeBaseCode.Raster1Sec;
            }
            else if (s5TimeValue.TotalMilliseconds <= 9990000)
            {
                return EVPTimeBaseCode.Raster10Sec;
            }
            return EVPTimeBaseCode.OutOfBounds;
        }

        /// <summary>
        /// Same limits as the TimeSpan overload, on a whole number of milliseconds.
        /// </summary>
        public static EVPTimeBaseCode GetTimeBaseCode(long milliSeconds)
        {
            if (milliSeconds <= 9990) // 10ms...9990ms
            {
                return EVPTimeBaseCode.Raster10Msec;
            }
            else if (milliSeconds <= 99900) // 100ms...99900ms
            {
                return EVPTimeBaseCode.Raster100Msec;
            }
            else if (milliSeconds <= 999000) // 1s...999s
            {
                return EVPTimeBaseCode.Raster1Sec;
            }
            return milliSeconds <= 9990000 
                ? EVPTimeBaseCode.Raster10Sec 
                : EVPTimeBaseCode.OutOfBounds;
        }
        #endregion // Internals
        /// <summary>
        /// The order gives the codes 0 to 3 for the four bases, with OutOfBounds after them;
        /// reordering changes those numbers.
        /// </summary>
        public enum EVPTimeBaseCode
        {
            Raster10Msec = 0,
            Raster100Msec,
            Raster1Sec,
            Raster10Sec,
            OutOfBounds
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7VariableValueS5Time" /> class.
        /// </summary>
        /// <param name="owner">The variable which should be owner of this value.</param>
        public VPS7VariableValueS5Time(IVPS7Variable owner)
            : base(owner, TimeSpan.Zero)
        {
            // With no owner the value is treated as outside SCL.
            _isInScl = owner?.IsInSclBlock() ?? false;
        }

        #region Interface:IVPValueBase

        /// <summary>
        /// Gets the type code of the value.
        /// </summary>
        /// <value>The type code.</value>
        TypeCode IVPValueBase.ValueTypeCode
        {
            get
            {
                return base.ValueTypeCode;
            }
        }

        EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
        {
            get
            {
                return base.ValueSubTypeCode;
            }

            set
            {
                base.ValueSubTypeCode = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has data error.
        /// </summary>
        /// <value><c>true</c> if this instance has data error; otherwise, <c>false</c>.</value>
        bool IVPValueBase.HasDataError
        {
            get
            {
                return base.HasDataError;
            }
        }
        #endregion
    }

    /// <summary>
    /// Defines a class VPS7VariableValueIecTime to handle variable values as a iec_time (time) type.
    /// </summary>
    public class VPS7VariableValueIecTime : Base.VPS7Value<TimeSpan>, IVPS7VariableValue, IVPValueBase, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets the value as string format.
        /// </summary>
        public string ValueAsString
        {
            get
            {
                // Real view shows the stored real value in exponent notation with invariant-style
                // en-US digits; every other view shows the TimeSpan text.
                return ValueDisplayFormat != EVPS7VariableValueDisplayFormat.RealFormat
                    ? string.Format("{0}", Value)
                    : string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", ValueAsRealFormat);
            }
        }

        /// <summary>
        /// Gets the value as s7 format.
        /// </summary>
        public string ValueAsS7Format
        {
            get
            {
                Value = VerifyValue();
                return MakeS7FormatStream(Value);
            }
        }

        /// <summary>
        /// Gets the value on the specified format.
        /// </summary>
        /// <value>The value on the current value display format.</value>
        public string ValueAsDisplayFormat
        {
            get
            {
                switch (ValueDisplayFormat)
                {
                    case EVPS7VariableValueDisplayFormat.BinaryFormat:
                        return this.FormatValueToBinary(Convert.ToInt64(Value.TotalMilliseconds));
                    case EVPS7VariableValueDisplayFormat.DecimalFormat:
                        // The millisecond count is shown as a signed value, so a negative
                        // duration keeps its sign.
                        return string.Format("L#{0:d}", Convert.ToInt64(Value.TotalMilliseconds));
                    case EVPS7VariableValueDisplayFormat.HexFormat:
                        return string.Format("DW#16#{0:X8}", unchecked((uint)Convert.ToInt64(Value.TotalMilliseconds)));
                    case EVPS7VariableValueDisplayFormat.TimeOfDayFormat:
                        return VPS7VariableValueTimeOfDay.MakeS7FormatStream(Value);
                    case EVPS7VariableValueDisplayFormat.RealFormat:
                        // A nonzero stored real takes precedence; otherwise the millisecond bits
                        // are read as a real by the driver helper.
                        if (Math.Abs(ValueAsRealFormat) > 0.0)
                        {
                            return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", ValueAsRealFormat);
                        }
                        if (VPBindingManager.Instance.S7ComDriverHelper.GetS7RealFromUint(unchecked((uint)Convert.ToInt64(Value.TotalMilliseconds)), out float floatRetVal))
                        {
                            return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", floatRetVal);
                        }
                        var btmp = BitConverter.GetBytes(unchecked((uint)Convert.ToInt64(Value.TotalMilliseconds)));
                        // If the helper cannot read it as a real, the same bits are shown as a
                        // signed 32-bit integer in exponent notation.
                        return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", BitConverter.ToInt32(btmp, 0));
                    case EVPS7VariableValueDisplayFormat.PointerFormat:
                        // Remark: only for DWord and Word as input - otherwise nothing happend !
                        if (VPS7PointerHelper.PointerToString(unchecked((uint)Convert.ToInt64(Value.TotalMilliseconds)), out string sPointer, VPMnemonicManager.ActiveMnemonicId == 1033))
                        {
                            return "P#" + sPointer;
                        }
                        return ValueAsS7Format;
                    default:
                        return ValueAsS7Format;
                }
            }
        }

		/// <summary>
		/// Gets the value as default call. type is time (time of day)
		/// </summary>
		public string ValueAsDefaultCall
		{
			get
			{
				return ValueAsS7Format;
			}
		}

        /// <summary>
        /// Gets or sets an single value of generic type.
        /// </summary>
        /// <remarks>not used for this sub value yet</remarks>
        /// <value>The value.</value>
        object IVPValueBase.Value
        {
            get
            {
                return Value;
            }
            set
            {
                Value = TryCast(value);
                OnPropertyChanged(nameof(ValueAsString));
                OnPropertyChanged(nameof(ValueAsS7Format));
                OnPropertyChanged(nameof(ValueAsDisplayFormat));
            }
        }
        #endregion // Properties

        #region Methods
        /// <summary>
        /// Tries the cast generic type of value into sub type of value.
        /// </summary>
        /// <param name="value">The value which should be have the correct format.</param>
        /// <returns>System.UInt32.</returns>
        public override TimeSpan TryCast([NotNull] object value)
        {
            // The base cast runs first, but its result is not used.
            base.TryCast(value);
            S7ValueException = null;
            var stringValue = value as string;
            if (stringValue != null)
            {
                if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat)
                {
                    value = this.FormatBinaryToValue(stringValue);
                }
                if (stringValue.StartsWith("TIME#", StringComparison.InvariantCultureIgnoreCase) ||
                    stringValue.StartsWith("T#", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Only TIME# or T# text is parsed as an IEC time; anything else, or a failed
                    // parse, goes to the generic cast.
                    if (S7DataTypeBaseDefinition.DT_S7_TIME.TryParse(stringValue, out TimeSpan retVal))
                    {
                        return retVal;
                    }
                }
            }
            return this.CastToTimeSpan(value);
        }
        #endregion // Methods

        #region Overrides
        /// <summary>
        /// Verifies the value when it is changing.
        /// </summary>
        public override TimeSpan VerifyValue()
        {
            // IEC TIME is a signed 32-bit millisecond count, so the limits are ±2,147,483,647 ms,
            // about 24 days 20 h 31 min 23.647 s (negative side one millisecond more).
            if (Value.TotalMilliseconds < new TimeSpan(-24, -20, -31, -23, -648).TotalMilliseconds)
            {
                Value = new TimeSpan(-24, -20, -31, -23, -648);
            }
            else if (Value.TotalMilliseconds > new TimeSpan(24, 20, 31, 23, 647).TotalMilliseconds)
            {
                Value = new TimeSpan(24, 20, 31, 23, 647);
            }
            return Value;
        }
        #endregion // Overrides

        #region Internals

        internal static string MakeS7FormatStream([NotNull] TimeSpan s7TimeValue)
        {
            var retVal = "T#";
            // Days keep their sign and lead the literal, while the other parts are printed as
            // absolute values, so -1 day 2 h gives "T#-1D2H".
            if (s7TimeValue.Days != 0)
            {
                retVal += string.Format("{0:#0}D", s7TimeValue.Days);
            }
            else if (s7TimeValue.TotalMilliseconds <= -1d)
            {
                retVal += "-";
            }
            if (s7TimeValue.Hours != 0)
            {
                retVal += string.Format("{0:#0}H", Math.Abs(s7TimeValue.Hours));
            }
            if (s7TimeValue.Minutes != 0)
            {
                retVal += string.Format("{0:#0}M", Math.Abs(s7TimeValue.Minutes));
            }
            if (s7TimeValue.Seconds != 0)
            {
                retVal += string.Format("{0:#0}S", Math.Abs(s7TimeValue.Seconds));
            }
            if (s7TimeValue.Milliseconds != 0)
            {
                retVal += string.Format("{0:##0}MS", Math.Abs(s7TimeValue.Milliseconds));
            }

            // Only the prefix means every part was zero, so "0MS" is added to give "T#0MS".
            if (retVal.Length == 2)
            {
                retVal += "0MS";
            }
            return retVal;
        }
        #endregion // Internals

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7VariableValueIecTime" /> class.
        /// </summary>
        /// <param name="owner">The variable which should be owner of this value.</param>
        public VPS7VariableValueIecTime(IVPS7Variable owner)
            : base(owner, TimeSpan.Zero)
        {
        }

        #region Interface:IVPValueBase

        /// <summary>
        /// Gets the type code of the value.
        /// </summary>
        /// <value>The type code.</value>
        TypeCode IVPValueBase.ValueTypeCode
        {
            get
            {
                return base.ValueTypeCode;
            }
        }

        EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
        {
            get
            {
                return base.ValueSubTypeCode;
            }

            set
            {
                base.ValueSubTypeCode = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has data error.
        /// </summary>
        /// <value><c>true</c> if this instance has data error; otherwise, <c>false</c>.</value>
        bool IVPValueBase.HasDataError
        {
            get
            {
                return base.HasDataError;
            }
        }
        #endregion
    }

    /// <summary>
    /// Defines a class VPS7VariableValueTimeOfDay to handle variable values as a TIME_OF_DAY type.
    /// </summary>
    public class VPS7VariableValueTimeOfDay : Base.VPS7Value<TimeSpan>, IVPS7VariableValue, IVPValueBase, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets the value as string format.
        /// </summary>
        public string ValueAsString
        {
            get
            {
                return ValueDisplayFormat != EVPS7VariableValueDisplayFormat.RealFormat
                    ? string.Format("{0}", Value)
                    : string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", ValueAsRealFormat);
            }
        }

        /// <summary>
        /// Gets the value as s7 format.
        /// </summary>
        public string ValueAsS7Format
        {
            get
            {
                Value = VerifyValue();
                return MakeS7FormatStream(Value);
            }
        }

        /// <summary>
        /// Gets the value on the specified format.
        /// </summary>
        /// <value>The value on the current value display format.</value>
        public string ValueAsDisplayFormat
        {
            get
            {
                switch (ValueDisplayFormat)
                {
                    case EVPS7VariableValueDisplayFormat.BinaryFormat:
                        return this.FormatValueToBinary(Convert.ToInt64(Value.TotalMilliseconds));
                    case EVPS7VariableValueDisplayFormat.DecimalFormat:
                        // Same unsigned 32-bit requirement as IEC time; a negative value would
                        // throw here.
                        return string.Format("L#{0:d}", Convert.ToUInt32(Value.TotalMilliseconds));
                    case EVPS7VariableValueDisplayFormat.HexFormat:
                        return string.Format("DW#16#{0:X8}", Convert.ToUInt32(Value.TotalMilliseconds));
                    case EVPS7VariableValueDisplayFormat.TimeFormat:
                        return VPS7VariableValueIecTime.MakeS7FormatStream(Value);
                    case EVPS7VariableValueDisplayFormat.RealFormat:
                        if (Math.Abs(ValueAsRealFormat) > 0.0)
                        {
                            return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", ValueAsRealFormat);
                        }
                        if (VPBindingManager.Instance.S7ComDriverHelper.GetS7RealFromUint(Convert.ToUInt32(Value.TotalMilliseconds), out float floatRetVal))
                        {
                            return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", floatRetVal);
                        }
                        var btmp = BitConverter.GetBytes(Convert.ToUInt32(Value.TotalMilliseconds));
                        return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", BitConverter.ToInt32(btmp, 0));
                    case EVPS7VariableValueDisplayFormat.PointerFormat:
                        // Remark: only for DWord and Word as input - otherwise nothing happend !
                        if (VPS7PointerHelper.PointerToString(Convert.ToUInt32(Value.TotalMilliseconds), out string sPointer, VPMnemonicManager.ActiveMnemonicId == 1033))
                        {
                            return "P#" + sPointer;
                        }
                        return ValueAsS7Format;
                    default:
                        return ValueAsS7Format;
                }
            }
        }

		/// <summary>
		/// Gets the value as default call.
		/// </summary>
		public string ValueAsDefaultCall
		{
			get
			{
				return ValueAsS7Format;
			}
		}

        /// <summary>
        /// Gets or sets an single value of generic type.
        /// </summary>
        /// <remarks>not used for this sub value yet.</remarks>
        /// <value>The value.</value>
        object IVPValueBase.Value
        {
            get
            {
                return Value;
            }
            set
            {
                Value = TryCast(value);
                OnPropertyChanged(nameof(ValueAsString));
                OnPropertyChanged(nameof(ValueAsS7Format));
                OnPropertyChanged(nameof(ValueAsDisplayFormat));
            }
        }
        #endregion // Properties

        #region Methods
        /// <summary>
        /// Tries the cast generic type of value into sub type of value.
        /// </summary>
        /// <param name="value">The value which should be have the correct format.</param>
        /// <returns>System.UInt32.</returns>
        public override TimeSpan TryCast([NotNull] object value)
        {
            base.TryCast(value);
            S7ValueException = null;
            // validation stage #1
            if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat && value is string)
            {
                value = this.FormatBinaryToValue((string)value);
            }

            // ToString is taken before the byte array check, so a byte array is only usable
            // through the conversion below.
            var stringValue = value.ToString();
            var byteValue = value as byte[];
            if (byteValue != null)
            {
                // Raw bytes are turned into TIME_OF_DAY text before parsing.
                stringValue = S7DataTypeBaseDefinition.DT_S7_TIME_OF_DAY.ByteToValueString(byteValue);
            }
            // Any string form is tried as a TIME_OF_DAY first, without a prefix check, and a
            // failure falls back to the generic cast.
            if (S7DataTypeBaseDefinition.DT_S7_TIME_OF_DAY.TryParse(stringValue, out TimeSpan retVal))
            {
                return retVal;
            }
            return this.CastToTimeSpan(value);
        }
        #endregion // Methods

        #region Overrides
        /// <summary>
        /// Verifies the value when it is changing.
        /// </summary>
        public override TimeSpan VerifyValue()
        {
            if (Value.TotalMilliseconds < 0.0)
            {
                Value = TimeSpan.Zero;
            }
            else if (Value.Days > 0)
            {
                // Anything of a day or more is clamped to the last millisecond of the day,
                // 23:59:59.999.
                Value = new TimeSpan(0, 23, 59, 59, 999);
            }
            return Value;
        }
        #endregion // Overrides

        #region Internals

        /// <summary>
        /// Days are not printed, so the value should be clamped below 24 hours before formatting;
        /// 14 h 36 min 51.236 s gives "TOD#14:36:51.236".
        /// </summary>
        internal static string MakeS7FormatStream(TimeSpan span)
        {
            // TOD#14:36:51.236 => TOD#Hh:M:S.MS
            return string.Format("TOD#{0:00}:{1:00}:{2:00}.{3:000}", span.Hours, span.Minutes, span.Seconds, span.Milliseconds);
        }
        #endregion // Internals

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7VariableValueTimeOfDay" /> class.
        /// </summary>
        /// <param name="owner">The variable which should be owner of this value.</param>
        public VPS7VariableValueTimeOfDay(IVPS7Variable owner)
            : base(owner, TimeSpan.Zero)
        {
        }

        #region Interface:IVPValueBase

        /// <summary>
        /// Gets the type code of the value.
        /// </summary>
        /// <value>The type code.</value>
        TypeCode IVPValueBase.ValueTypeCode
        {
            get
            {
                return base.ValueTypeCode;
            }
        }

        EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
        {
            get
            {
                return base.ValueSubTypeCode;
            }

            set
            {
                base.ValueSubTypeCode = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has data error.
        /// </summary>
        /// <value><c>true</c> if this instance has data error; otherwise, <c>false</c>.</value>
        bool IVPValueBase.HasDataError
        {
            get
            {
                return base.HasDataError;
            }
        }
        #endregion
    }
}
