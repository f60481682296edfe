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

  using VPSystem.VPFunctions;
  using VPSystem.VPManagement.SettingsManagement;
  using VPSystem.VPTypes.Interfaces;

  /// <summary>
  /// The VP s 7 variable value U int 64.
  /// </summary>
  public class VPS7VariableValueUInt64 : VPS7Value<UInt64>, IVPS7VariableValue
  {
    #region constructors

    /// <summary>
    /// Initializes a new instance of the VPS7VariableValueUInt64 class.
    /// </summary>
    /// <param name="owner">
    /// The owner.
    /// </param>
    public VPS7VariableValueUInt64(IVPS7Variable owner)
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
      get
      {
        return Convert.ToString(Value);
      }
    }

    /// <summary>
    /// Gets the value as S7 format string.
    /// </summary>
    public string ValueAsS7Format
    {
      get
      {
        // The value is written as a sixteen-digit hex literal. For example, 255 gives
        // "QW#16#00000000000000FF".
        return string.Format(CultureInfo.InvariantCulture, "QW#16#{0:X16}", Value);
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
        switch (format)
        {
          case EVPS7VariableValueDisplayFormat.BinaryFormat:
            // The unchecked cast keeps all 64 bits for values above long.MaxValue.
            return this.FormatValueToBinary(unchecked((long)Value));
          case EVPS7VariableValueDisplayFormat.DecimalFormat:
            return string.Format(CultureInfo.InvariantCulture, "{0:d}", Value);
          case EVPS7VariableValueDisplayFormat.CharFormat:
            return string.Format(
              CultureInfo.InvariantCulture,
              "'{0}'",
              Value >= 0L && Value <= ushort.MaxValue ? Convert.ToChar(Value) : ' ');
          case EVPS7VariableValueDisplayFormat.RealFormat:
            return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", Value);
          case EVPS7VariableValueDisplayFormat.TimeFormat:
            // The value is read as milliseconds. For example, 1500 gives a 1.5 second TimeSpan.
            // The (long) cast wraps values above long.MaxValue.
            return VPS7VariableValueIecTime.MakeS7FormatStream(new TimeSpan((long)Value * TimeSpan.TicksPerMillisecond));
          case EVPS7VariableValueDisplayFormat.TimeOfDayFormat:
            return VPS7VariableValueTimeOfDay.MakeS7FormatStream(new TimeSpan((long)Value * TimeSpan.TicksPerMillisecond));
          case EVPS7VariableValueDisplayFormat.PointerFormat:
            string pointerAdressText;
            // Convert.ToUInt32 throws for values above uint.MaxValue. Mnemonic id 1033 selects the
            // flag passed to the pointer formatter.
            if (VPS7PointerHelper.PointerToString(Convert.ToUInt32(Value), out pointerAdressText, VPMnemonicManager.ActiveMnemonicId == 1033))
            {
              return pointerAdressText;
            }

            // When the value cannot be shown as a pointer, it falls back to the hex literal.
            return this.ValueAsS7Format;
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

    public override UInt64 TryCast(object value)
    {
      S7ValueException = null;
      if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat && value is string)
      {
        value = this.FormatBinaryToValue((string)value);
      }

      // Input is always parsed as hex text, so "10" is read as 16. Null gives 0.
      return value != null ? this.CastHexTo<UInt64>(value.ToString()) : (UInt64)0;
    }

    public override UInt64 VerifyValue()
    {
      ulong checkValue;
      // This follows the same rule as Int64: the value is reparsed only when there is an owner and
      // both D_WORD limits are near zero.
      return (Owner != null &&
              (Math.Abs(S7DataTypeBaseDefinition.DT_S7_D_WORD.MinValue) < Epsilon) &&
              (Math.Abs(S7DataTypeBaseDefinition.DT_S7_D_WORD.MaxValue) < Epsilon) &&
              ulong.TryParse(InternalValue.ToString(CultureInfo.InvariantCulture), out checkValue))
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
