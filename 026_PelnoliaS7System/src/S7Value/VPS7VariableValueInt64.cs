namespace Pelnolia.S7System.S7Value
{
  using System;
  using System.Globalization;

  using Enumeration;
  using Extension;
  using Interfaces;
  using Interface;
  using Base;
  using S7Datatype.Base;
  using Exception;

  using VPSystem.VPTypes.Interfaces;

  /// <summary>
  /// The VP S7 variable value int 64.
  /// </summary>
  public class VPS7VariableValueInt64 : VPS7Value<Int64>, IVPS7VariableValue
  {
    #region constructors

    /// <summary>
    /// Initializes a new instance of the VPS7VariableValueInt64 class.
    /// </summary>
    /// <param name="owner">
    /// The owner.
    /// </param>
    public VPS7VariableValueInt64(IVPS7Variable owner)
      : base(owner, 0)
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
      get { return Convert.ToString(Value); }
    }

    /// <summary>
    /// Gets the value as S7 format string.
    /// </summary>
    public string ValueAsS7Format
    {
      get
      {
        return ValueAsString;
      }
    }

    /// <summary>
    /// Gets the display format as string.
    /// </summary>
    public string ValueAsDisplayFormat
    {
      get
      {
        EVPS7VariableValueDisplayFormat format = ValueDisplayFormat;
        if (format == EVPS7VariableValueDisplayFormat.BinaryFormat)
        {
          return this.FormatValueToBinary(Convert.ToInt64(Value));
        }

        return ValueAsS7Format;
      }
    }

    /// <summary>
    /// Gets the value as string.
    /// </summary>
    public string ValueAsDefaultCall
    {
      get
      {
        // The default call is always the literal "MD0", whatever the value is.
        return "MD0";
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

    public override Int64 TryCast(object value)
    {
      S7ValueException = null;
      if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat && value is string)
      {
        // In binary display, string input is first turned from a bit string into a number.
        value = this.FormatBinaryToValue((string)value);
      }

      // Null becomes 0. Anything else goes through CastTo<long>.
      return value != null ? this.CastTo<long>(value, true) : 0;
    }

    public override Int64 VerifyValue()
    {
      long checkValue;
      // The parsed value is returned only when there is an owner and both D_INT limits are near
      // zero. In every other case InternalValue is returned as is.
      return (Owner != null &&
              (Math.Abs(S7DataTypeBaseDefinition.DT_S7_D_INT.MinValue) < Epsilon) &&
              (Math.Abs(S7DataTypeBaseDefinition.DT_S7_D_INT.MaxValue) < Epsilon) &&
              long.TryParse(InternalValue.ToString(CultureInfo.InvariantCulture), out checkValue))
                ? checkValue
                : InternalValue;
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
