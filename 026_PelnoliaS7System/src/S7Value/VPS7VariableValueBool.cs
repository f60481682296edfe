namespace Pelnolia.S7System.S7Value
{
  using System;

  using Enumeration;
  using Extension;
  using Interfaces;

  using Exception;
  using Interface;
  using Base;

  using VPSystem.VPTypes.Interfaces;


  /// <summary>
  /// The VP S7 variable value bool.
  /// </summary>
  public class VPS7VariableValueBool : VPS7Value<Boolean>, IVPS7VariableValue
  {
    #region constructors

    /// <summary>
    /// Initializes a new instance of the VPS7VariableValueBool class.
    /// </summary>
    /// <param name="owner">
    /// The owner.
    /// </param>
    public VPS7VariableValueBool(IVPS7Variable owner)
      : base(owner, false)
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
        return ValueAsString.ToUpper();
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
            return this.FormatValueToBinary(Convert.ToInt64(Value));
          case EVPS7VariableValueDisplayFormat.DecimalFormat:
            return string.Format("{0:d}", Value ? 1 : 0);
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
        return "M0.0";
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
        if (value == null)
        {
          // Null sets false and returns early, with no change notices raised.
          Value = false;
          return;
        }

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
    public override Boolean TryCast(object value)
    {
      S7ValueException = null;
      try
      {
        if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat &&
            value is string)
        {
          // In binary display, any bit string with a value above 0 counts as true.
          return this.FormatBinaryToValue((string)value) > 0;
        }

        // Only "true" (any case) or "1" give true. Any other text, and null, give false.
        return string.Compare("true", value?.ToString().ToLower(), StringComparison.OrdinalIgnoreCase) == 0 ||
               string.Compare("1", value?.ToString(), StringComparison.OrdinalIgnoreCase) == 0;
      }
      catch (InvalidCastException e)
      {
        this.S7ValueException = new VPS7ValueException(this, "::TryCast", EVPS7ValueExceptionCode.InvalidCast, e);
      }
      catch (FormatException e)
      {
        this.S7ValueException = new VPS7ValueException(this, "::TryCast", EVPS7ValueExceptionCode.InvalidFormat, e);
      }
      catch (OverflowException e)
      {
        this.S7ValueException = new VPS7ValueException(this, "::TryCast", EVPS7ValueExceptionCode.Overflow, e);
      }
      catch (ArgumentException e)
      {
        this.S7ValueException = new VPS7ValueException(this, "::TryCast", EVPS7ValueExceptionCode.InvalidArgument, e);
      }
      // After a caught cast error, the current value is returned unchanged, and the error stays in
      // S7ValueException.
      return Value;
    }

    public override Boolean VerifyValue()
    {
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
