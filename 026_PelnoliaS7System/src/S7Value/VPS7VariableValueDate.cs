namespace Pelnolia.S7System.S7Value
{
  using System;
  using System.Globalization;

  using VPSystem.VPTypes.BaseTypes;
  using VPSystem.VPTypes.Interfaces;
  using VPSystem.VPManagement;

  using Enumeration;
  using Extension;
  using Interfaces;
  using Interface;
  using Base;
  using S7Datatype.Base;

  /// <summary>
  /// The VP S7 variable value date.
  /// </summary>
  public class VPS7VariableValueDate
    : VPS7Value<DateTime>, IVPS7VariableValue
  {
    #region private constructors

    /// <summary>
    /// Puts a S7 format string in
    /// D#year-month-day
    /// </summary>
    /// <param name="date">The date.</param>
    /// <returns>A <see cref="string"/>.</returns>
    internal static string MakeS7FormatStream(DateTime date)
    {
      // Year is padded to four digits, while month and day use "#0", so they carry no leading
      // zero. For example, 1990-03-07 gives "D#1990-3-7".
      return string.Format(
        CultureInfo.InvariantCulture,
        "D#{0:0000}-{1:#0}-{2:#0}",
        date.Year,
        date.Month,
        date.Day);
    }

    #endregion

    #region constructors

    /// <summary>
    /// Initializes a new instance of the VPS7VariableValueDate class.
    /// </summary>
    /// <param name="owner">
    /// The owner.
    /// </param>
    public VPS7VariableValueDate(IVPS7Variable owner)
      : base(owner, VPBaseDateTimestamps.S7TimestampBase90Instance)
    {
    }
    #endregion

    #region public properties

    #region interface IVPBaseXmlValue

    /// <summary>
    /// Gets the value as string.
    /// </summary>
    public string ValueAsString
    {
      get
      {
        return string.Format("{0:yyyy-MM-dd}", Value);
      }
    }

    /// <summary>
    /// Gets the value as S7 format string.
    /// </summary>
    public string ValueAsS7Format
    {
      get
      {
        // The value is clamped into the range the date type can hold before formatting, and the
        // clamped value is written back to Value.
        Value = this.VerifyValue();
        return MakeS7FormatStream(Value);
      }
    }

    /// <summary>
    /// Gets the value as display format string.
    /// </summary>
    public string ValueAsDisplayFormat
    {
      get
      {
        switch (ValueDisplayFormat)
        {
          case EVPS7VariableValueDisplayFormat.BinaryFormat:
            // Binary and decimal views both show the UTC timestamp taken from the date, not the S7
            // day count.
            return this.FormatValueToBinary(Convert.ToInt64(VPDataConvertFunction.GetUtcTimeStamp(Value)));
          case EVPS7VariableValueDisplayFormat.DecimalFormat:
            return string.Format(CultureInfo.InvariantCulture, "{0:d}", VPDataConvertFunction.GetUtcTimeStamp(Value));
          default:
            return ValueAsS7Format;
        }
      }
    }

    /// <summary>
    /// Gets the value as string.
    /// </summary>
    public string ValueAsDefaultCall
    {
      get
      {
        return ValueAsS7Format;
      }
    }

    #region IVPValueBase

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    object IVPValueBase.Value
    {
      get
      {
        return Value;
      }

      set
      {
        // Callers expect the text views to change whenever the value is set, so all three are
        // announced after the cast.
        Value = TryCast(value);

        this.OnPropertyChanged("ValueAsString");
        this.OnPropertyChanged("ValueAsS7Format");
        this.OnPropertyChanged("ValueAsDisplayFormat");
      }
    }
    #endregion

    #endregion
    #endregion

    #region public methods
    public override DateTime TryCast(object value)
    {
      this.S7ValueException = null;
      string dateValue = value as string;
      if (dateValue != null)
      {
        if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat)
        {
          // The binary result is assigned to value and cast directly, skipping the text checks below.
          value = this.FormatBinaryToValue(dateValue);
          return this.CastToDateTime(value);
        }

        ushort result;
        // A plain number from 0 to 65535 is read as a day count from the base instance. For
        // example, "10" gives base plus 10 days, which is then rewritten as "D#..." text.
        if (ushort.TryParse(dateValue, out result))
        {
          Value = VPBaseDateTimestamps.S7TimestampBase90Instance.AddDays(result);
          value = MakeS7FormatStream(Value);
        }

        DateTime resultD;
        if (dateValue.StartsWith("DATE#", StringComparison.InvariantCultureIgnoreCase) ||
            dateValue.StartsWith("D#", StringComparison.InvariantCultureIgnoreCase))
        {
          // This parses value, not dateValue, so a day count converted above is the text that gets
          // parsed here.
          if (S7DataTypeBaseDefinition.DT_S7_DATE.TryParse(value?.ToString(), out resultD))
          {
            return resultD;
          }
        }
      }

      // This fallback handles non-string input, and also prefixed strings that failed to parse.
      return this.CastToDateTime(value);
    }

    public override DateTime VerifyValue()
    {
      // Years below 1990 clamp to the base instance. Years above 2168 clamp to base plus 65534
      // days, which keeps the day count inside an unsigned 16-bit range.
      if (Value.Year < 1990)
      {
        Value = VPBaseDateTimestamps.S7TimestampBase90Instance;
      }
      else if (Value.Year > 2168)
      {
        Value = VPBaseDateTimestamps.S7TimestampBase90Instance.AddDays(65534);
      }
      return Value;
    }
    #region IVPValueBase

    /// <summary>
    /// Gets the value type code.
    /// </summary>
    TypeCode IVPValueBase.ValueTypeCode
    {
      get { return base.ValueTypeCode; }
    }

    /// <summary>
    /// Gets or sets the data type code.
    /// </summary>
    VPSystem.VPTypes.Enumeration.EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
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
    /// Gets a value indicating whether has data error.
    /// </summary>
    bool IVPValueBase.HasDataError
    {
      get { return base.HasDataError; }
    }
    #endregion
    #endregion
  }
}
