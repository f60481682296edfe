/*
 * Holds one single-precision float S7 value. TryCast turns incoming text or objects into that
 * float, and several string properties render it. Most non-default display formats do not convert
 * the number. They reinterpret the float's four raw bytes as a 32-bit integer, then show that
 * integer as binary, decimal, characters, a time, a time of day or a pointer. The interface setter
 * runs input through TryCast, copies the result into ValueAsRealFormat and raises change
 * notifications for the three string views.
 */
namespace Pelnolia.S7System.S7Value
{
  using System;
  using System.Globalization;
  using System.Linq;
  using System.Text;

  using Enumeration;
  using Extension;
  using Extension.Compiler;
  using Interfaces;

  using VPSystem.VPFunctions;
  using VPSystem.VPManagement.SettingsManagement;
  using VPSystem.VPTypes.Interfaces;

  using Interface;
  using Base;
  using S7Datatype.Base;
  using Exception;

  /// <summary>
  /// The vp s 7 variable value real.
  /// </summary>
  public class VPS7VariableValueReal : VPS7Value<Single>, IVPS7VariableValue
  {
    #region constructors
    /// <summary>
    /// Initializes a new instance of the VPS7VariableValueReal class.
    /// </summary>
    /// <param name="owner">
    /// The owner.
    /// </param>
    public VPS7VariableValueReal(IVPS7Variable owner)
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
      // Formats with the en-US culture and the "e" specifier, which gives six decimals and a
      // three-digit exponent, so 1.5 becomes "1.500000e+000".
      get { return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", Value); }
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
    /// Gets the value as display format string.
    /// </summary>
    public string ValueAsDisplayFormat
    {
      get
      {
        EVPS7VariableValueDisplayFormat format = ValueDisplayFormat;
        switch (format)
        {
          case EVPS7VariableValueDisplayFormat.BinaryFormat:
            // GetBytes followed by ToInt32 reads the IEEE 754 bit pattern as an integer rather
            // than converting the number, so 1.0f becomes 1065353216 (0x3F800000), not 1.
            return this.FormatValueToBinary(BitConverter.ToInt32(BitConverter.GetBytes(Value), 0));
          case EVPS7VariableValueDisplayFormat.HexFormat:
            var hex = BitConverter.GetBytes(Value);
            // The four raw bytes are combined into one unsigned word and written as eight
            // upper-case hex digits after the DW#16# prefix.
            return string.Format(
              CultureInfo.InvariantCulture,
              "DW#16#{0:X8}",
              ByteHelper.Instance.MakeUInt32(hex[0], hex[1], hex[2], hex[3]));
          case EVPS7VariableValueDisplayFormat.DecimalFormat:
            // Shows the same signed bit pattern as the binary case, so 1.0f is shown as
            // "L#1065353216".
            return "L#" + BitConverter.ToInt32(BitConverter.GetBytes(Value), 0);
          case EVPS7VariableValueDisplayFormat.CharFormat:
            // Values within 1e-06 of zero show an empty string. Any other value has its unsigned
            // bit pattern turned into characters and wrapped in single quotes.
            return Math.Abs(Value) < 1e-06 ? "" : "'" +
                    this.CastDWordToCharString(BitConverter.ToUInt32(BitConverter.GetBytes(Value), 0))
                    + "'";
          case EVPS7VariableValueDisplayFormat.TimeFormat:
            // The unsigned bit pattern is taken as a count of milliseconds, so 1.0f becomes a span
            // of 1065353216 ms.
            return VPS7VariableValueIecTime.MakeS7FormatStream(new TimeSpan(BitConverter.ToUInt32(BitConverter.GetBytes(Value), 0) * TimeSpan.TicksPerMillisecond));
          case EVPS7VariableValueDisplayFormat.TimeOfDayFormat:
            return VPS7VariableValueTimeOfDay.MakeS7FormatStream(new TimeSpan(BitConverter.ToUInt32(BitConverter.GetBytes(Value), 0) * TimeSpan.TicksPerMillisecond));
          case EVPS7VariableValueDisplayFormat.PointerFormat:
            string pointerAdressText;
            // The last argument is true only when the active mnemonic id equals 1033. If
            // PointerToString fails, the S7 format string is returned instead.
            if (VPS7PointerHelper.PointerToString(BitConverter.ToUInt32(BitConverter.GetBytes(Value), 0), out pointerAdressText, VPMnemonicManager.ActiveMnemonicId == 1033))
            {
              return "P#" + pointerAdressText;
            }

            return this.ValueAsS7Format;
          default:
            return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", Value);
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
        // A null input sets the value to zero and returns early. In that case ValueAsRealFormat is
        // not updated and no change notification is raised.
        if (value == null)
        {
          Value = 0;
          return;
        }

        Value = TryCast(value);
        // ValueAsRealFormat is kept equal to the cast result after every non-null assignment.
        ValueAsRealFormat = Value;

        OnPropertyChanged("ValueAsString");
        OnPropertyChanged("ValueAsS7Format");
        OnPropertyChanged("ValueAsDisplayFormat");
      }
    }
    #endregion

    #endregion

    #endregion


    #region public methods
    public override float TryCast(object value)
    {
      base.TryCast(value);
      // The exception slot is reset after the base call, so no exception left by that call is
      // still visible afterwards.
      S7ValueException = null;
      
      if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat &&
          value is string)
      {
        value = this.FormatBinaryToValue((string)value);
      }
      else if (value is string && value.ToString().Contains("#"))
      {
        value = value.ToString().GetSequenceAfterToken("#", StringComparison.Ordinal);
      }

      return this.CastTo<float>(value, true);
    }

    public override float VerifyValue()
    {
      float checkValue;
      // The clamping branch runs only when an owner is set and both DT_S7_REAL limits are within
      // Epsilon of zero. In every other case the stored InternalValue is returned unchanged.
      if (Owner != null && (Math.Abs(S7DataTypeBaseDefinition.DT_S7_REAL.MinValue) < Epsilon) &&
          (Math.Abs(S7DataTypeBaseDefinition.DT_S7_REAL.MaxValue) < Epsilon) && float.TryParse(InternalValue.ToString(CultureInfo.InvariantCulture), out checkValue))
      {
        if (checkValue < S7DataTypeBaseDefinition.DT_S7_REAL.MinValue)
        {
          checkValue = (ushort)S7DataTypeBaseDefinition.DT_S7_REAL.MinValue;
        }
        else if (checkValue > S7DataTypeBaseDefinition.DT_S7_REAL.MaxValue)
        {
          checkValue = (ushort)S7DataTypeBaseDefinition.DT_S7_REAL.MaxValue;
        }

        return checkValue;
      }

      return InternalValue;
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
