namespace Pelnolia.S7System.S7Value
{
  using System;
  using System.Globalization;

  using Enumeration;
  using Extension;
  using Interfaces;

  using Pelnolia = VPSystem.VPTypes.BaseTypes;
  using VPSystem.VPTypes.Interfaces;
  using VPSystem.VPManagement;
  using Interface;
  using Base;
  using S7Datatype.Base;

  /// <summary>
  /// The VP S7 variable value date time.
  /// </summary>
  public class VPS7VariableValueDateTime : VPS7Value<DateTime>, IVPS7VariableValue
  {
    #region private constructors

    /// <summary>
    /// Puts a S7 format string in 
    /// DT#year-month-day-hour:minute:second.millisecond
    /// </summary>
    /// <param name="date">The date.</param>
    /// <returns>A <see cref="string"/>.</returns>
    internal static string MakeS7FormatStream(DateTime date)
    {
      var current = date;
      // The year is written with only two digits relative to its century. For example, 1995 gives
      // "95" and 2005 gives "05". Years 1990 to 2089 therefore stay unambiguous.
      var century = (current.Year < 2000) ? 1900 : 2000;

      return string.Format(
        CultureInfo.InvariantCulture,
        "DT#{0:00}-{1:#0}-{2:#0}-{3:#0}:{4:#0}:{5:#0}.{6:000}",
        current.Year - century,
        current.Month,
        current.Day,
        current.Hour,
        current.Minute,
        current.Second,
        current.Millisecond);
    }
    #endregion

    #region constructors
    /// <summary>
    /// Initializes a new instance of the VPS7VariableValueDateTime class.
    /// </summary>
    /// <param name="owner">
    /// The owner.
    /// </param>
    public VPS7VariableValueDateTime(IVPS7Variable owner)
      : base(owner, Pelnolia.VPBaseDateTimestamps.S7TimestampBase90Instance)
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
        // The en-GB pattern drops milliseconds, so they are appended after a dot. For example, 1
        // ms gives ".1", with no zero padding.
        return string.Format(
          CultureInfo.InvariantCulture,
          "{0}.{1}",
          Value.ToString(CultureInfo.GetCultureInfo("en-GB")),
          Value.Millisecond);
      }
    }

    /// <summary>
    /// Gets the value as S7 format string.
    /// </summary>
    public string ValueAsS7Format
    {
      get
      {
        // Value is clamped and written back before formatting, so reading this property can change
        // Value.
        Value = this.VerifyValue();
        var result = MakeS7FormatStream(Value);
        if (Owner == null)
        {
          return result;
        }

        // Variables in the "IN_OUT" group always show the pointer literal "P#P0.0" in place of the
        // date and time.
        if (Owner.GroupName == "IN_OUT")
        {
          return "P#P0.0";
        }

        return result;
      }
    }

    /// <summary>
    /// Gets the value as string.
    /// </summary>
    public string ValueAsDisplayFormat
    {
      get
      {
        switch (ValueDisplayFormat)
        {
          case EVPS7VariableValueDisplayFormat.BinaryFormat:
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
        return this.ValueAsS7Format;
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
        Value = TryCast(value);

        OnPropertyChanged("ValueAsString");
        OnPropertyChanged("ValueAsS7Format");
        OnPropertyChanged("ValueAsDisplayFormat");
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
          // The binary result replaces value only. The prefix check below still tests dateValue,
          // and a parse failure falls through to CastToDateTime on the converted value.
          value = this.FormatBinaryToValue(dateValue);
        }

        if (dateValue.StartsWith("DATE_AND_TIME#", StringComparison.InvariantCultureIgnoreCase) ||
            dateValue.StartsWith("DT#", StringComparison.InvariantCultureIgnoreCase))
        {
          DateTime result;
          if (S7DataTypeBaseDefinition.DT_S7_DATE_AND_TIME.TryParse(dateValue, out result))
          {
            return result;
          }
        }
      }

      return this.CastToDateTime(value);
    }

    public override DateTime VerifyValue()
    {
      // The allowed range is 1990 to 2089, which matches the two-digit year written by
      // MakeS7FormatStream.
      if (Value.Year < 1990)
      {
        Value = Pelnolia.VPBaseDateTimestamps.S7TimestampBase90Instance;
      }
      else if (Value.Year > 2089)
      {
        Value = Pelnolia.VPBaseDateTimestamps.S7TimestampBase90MaxInstance;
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
