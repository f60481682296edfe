/*
 * Models the S7 CHAR element type as one value in one byte, moving between raw text, a double and
 * a byte stream. RawToByteStream goes through RawToDouble, so hex-prefixed and decimal input both
 * end as a single byte, and ByteToValueString gives the first byte back as decimal text. The two
 * TryParse overloads check user text as a character.
 */
using System;
using System.Globalization;
using System.Windows;

using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Datatype.Elementar
{
  internal class S7Char : S7DataTypeBaseDefinition
  {
    internal S7Char(string tag)
      : base(tag, null)
    { }

    public override bool IsNumerical
    {
      get { return true; }
    }

    public override int CountValues
    {
      get { return 1; }
    }

    public override int SizeInByte
    {
      get { return 1; }
    }

    public override Type ValueType
    {
      get { return typeof(System.Char); }
    }

    public override string DatatypeDescription
    {
      get { return Langloader.GetText(20000150); }
    }

    public override double MinValue
    {
      get { return 0; }
    }

    public override double MaxValue
    {
      get { return ushort.MaxValue; }
    }

    public override EVPS7DataTypes Type
    {
      get { return EVPS7DataTypes.CHAR; }
    }

    public override bool IsS7VariableType
    {
      get { return true; }
    }

    public override S7DataTypeBaseDefinition Clone()
    {
      return new S7Char(Tag);
    }

    public override byte[] RawToByteStream(string value)
    {
      return new byte[] { (byte)RawToDouble(value) };
    }

    public override string ByteToValueString(byte[] arr)
    {
      return arr[0].ToString(CultureInfo.InvariantCulture);
    }


    public override double RawToDouble(string value)
    {
      // Text after HexPrefix is read as hex digits; other text is parsed as a double and truncated
      // to a byte, so "65.7" becomes 65.
      if (value.StartsWith(HexPrefix))
      {
        value = value.Remove(0, HexPrefix.Length);
        return byte.Parse(value, NumberStyles.HexNumber);
      }
      else
        return (byte)double.Parse(value);
    }


    public override string RawToString(double value, string displayFormat)
    {
      if (displayFormat.Contains("X"))
      {
        // Hex formats get HexPrefix in front, so 65 with "{0:X2}" gives HexPrefix plus "41".
        return HexPrefix + string.Format(displayFormat, (short)value);
      }
      else
      {
        return string.Format(displayFormat, value);
      }
    }

    public override string TryParse(string valueAsString)
    {
      try
      {
        char result;
        // Empty text is rejected first, and text that is not exactly one character also gives
        // null.
        if ((valueAsString.Length > 0) && System.Char.TryParse(valueAsString, out result))
          return result.ToString(CultureInfo.InvariantCulture);
      }
      catch (System.Exception ex)
      {
        return "Illegal characters or " + ex.Message;
      }
      return null;
    }

    public override bool TryParse<TType>(string valueAsString, out TType value)
    {
      value = default(TType);
      if (typeof(TType) == typeof(System.Char))
      {
        // Quotes are stripped so "'A'" parses as A.
        valueAsString = valueAsString.Replace("'", "");
        if (valueAsString.IndexOf('$') >= 0)
        {
          // Only these three codes are converted; the digits after $ are read as a decimal byte,
          // so "$13" becomes char 13.
          if ((valueAsString == "$00") || (valueAsString == "$10") || (valueAsString == "$13"))
            valueAsString = Convert.ToString(Convert.ToChar(byte.Parse(valueAsString.Replace("$", "").Trim())));
        }
        char charValue;
        if (System.Char.TryParse(valueAsString, out charValue))
        {
          value = (TType)Convert.ChangeType(charValue, TypeCode.Char);
          return true;
        }
        byte charCode;
        // Multi-digit text such as "65" is taken as a character code and gives 'A'.
        if (byte.TryParse(valueAsString, out charCode))
        {
          value = (TType)Convert.ChangeType(charCode, TypeCode.Char);
          return true;
        }
      }
      // False for any TType other than char or for text neither branch accepts.
      return false;
    }
  }
}
