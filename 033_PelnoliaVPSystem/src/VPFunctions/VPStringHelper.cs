/*
 * Lenient conversions between strings, numbers and byte arrays. The parsers accept hex (with "0x"
 * or any text up to an "x"), octal with a leading zero, and decimal text. Most of them stop at the
 * first invalid character and return the value of the digits read so far, or 0, instead of
 * throwing. The Is...String checks return the count of valid characters, or 0 when the text is
 * invalid. AnyStringToInt dispatches on the prefix to the hex, octal or decimal parser. Double
 * conversion uses the en-GB culture and accepts commas as decimal points.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pelnolia.VPSystem.VPFunctions
{
  public class VPStringHelper
  {
    /// <summary>
    /// Concatenates the arrays in order and skips null entries; for example, {1,2}, null, {3} gives
    /// {1,2,3}. A null argument returns null, and no arguments return an empty array.
    /// </summary>
    public static byte[] AddByteArray(params byte[][] arrays)
    {
      if (arrays == null)
      {
        return null;
      }

      var intSize = 0L;
      var dim = arrays.GetLength(0);
      // Länge der Arrays zusammenzählen
      for (var actArray = 0; actArray < dim; actArray++)
      {
        if (null != arrays[actArray])
        {
          intSize += arrays[actArray].Length;
        }
      }
      var bytes = new byte[intSize];

      // Arrays aneinanderhängen
      intSize = 0;
      for (var actArray = 0; actArray < dim; actArray++)
      {
        if (null != arrays[actArray])
        {
          Array.Copy(arrays[actArray], 0, bytes, intSize, arrays[actArray].Length);
          intSize += arrays[actArray].Length;
        }
      }
      return bytes;
    }

    /// <summary>
    /// Trims the text and ignores case; only "true", "1" and "0x1" give true. Anything else,
    /// including null, "yes" or "2", gives false.
    /// </summary>
    public static bool StringToBool(string str)
    {
      if (string.IsNullOrEmpty(str))
      {
        return false;
      }

      str = str.Trim().ToLower();
      switch (str)
      {
        case "true":
          return true;
        case "false":
          return false;
        case "1":
          return true;
        case "0":
          return false;
        case "0x1":
          return true;
        case "0x0":
          return false;
      }
      return false;
    }

    /// <summary>
    /// The cast keeps the low 32 bits (unchecked by default), so "FFFFFFFF" gives -1.
    /// </summary>
    public static int HexStringToInt(string str)
    {
      return (int)HexStringToLong(str);
    }

    public static long HexStringToLong(string str)
    {
      if (string.IsNullOrEmpty(str))
      {
        return 0;
      }

      try
      {
        // The marker is stripped before parsing. If Int64.Parse then fails, for example on
        // trailing text or overflow, the manual parser reads the leading hex digits instead;
        // "0x1Fz" gives 31.
        str = RemoveHexMarker(str);
        return Int64.Parse(str, NumberStyles.HexNumber);
      }
      catch
      {
      }

      return HexStringToLongSpecial(str);
    }

    public static int HexStringToIntSpecial(string str)
    {
      return (int)HexStringToLongSpecial(str);
    }

    /// <summary>
    /// Accumulates hex digits up to the first non-hex character; for example, "1Fz" gives 31. A
    /// null string throws on Trim.
    /// </summary>
    public static long HexStringToLongSpecial(string str)
    {
      long lval = 0;

      str = str.Trim();
      str = RemoveHexMarker(str);

      var strSize = str.Length;

      for (var i = 0; i < strSize; i++)
        {
          long actHex;
          if (str[i] >= '0' && str[i] <= '9')
          {
            actHex = Convert.ToInt64(str[i] - '0');
          }
          else if (str[i] >= 'A' && str[i] <= 'F')
          {
            actHex = Convert.ToInt64(str[i] - 'A' + 10);
          }
          else if (str[i] >= 'a' && str[i] <= 'f')
          {
            actHex = Convert.ToInt64(str[i] - 'a' + 10);
          }
          else
          {
            break;
          }


        lval = (lval * 16) + actHex;
      }
      return lval;
    }

    /// <summary>
    /// Formats as uppercase hex without a prefix; num must be an integral type, because the X
    /// format throws FormatException for values such as a double.
    /// </summary>
    public static string IntToHexString(object num)
    {
      return String.Format("{0:X}", num);
    }

    /// <summary>
    /// Returns the number of characters after the optional marker when all of them are hex digits,
    /// otherwise 0; "0x1AF" gives 3, "1G" gives 0, and an empty string gives 0.
    /// </summary>
    public static int IsHexString(string str)
    {
      var err = 0;

      if (str == null)
      {
        return 0;
      }

      str = str.Trim();
      str = str.ToUpper();
      str = RemoveHexMarker(str);

      var strSize = str.Length;
      for (var i = 0; i < strSize; i++)
      {
        if (str[i] < '0' || str[i] > '9')
        {
          if (str[i] < 'A' || str[i] > 'F')
          {
            err = 0;
            break;
          }
        }
        err = i + 1;
      }

      return err;
    }

    /// <summary>
    /// Like IsHexString, but requires a literal "0x" or "0X" prefix followed by at least one digit;
    /// "0x" alone gives 0.
    /// </summary>
    public static int IsHex0XString(string str)
    {
      var err = 0;

      if (str == null)
      {
        return 0;
      }

      str = str.Trim();
      str = str.ToUpper();
      if (str.Length < 3) // 0x1AF 
      {
        return 0;
      }
      if (str[0] != '0')
      {
        return 0;
      }
      if (str[1] != 'X')
      {
        return 0;
      }

      str = str.Substring(2);
      for (var i = 0; i < str.Length; i++)
      {
        if (str[i] < '0' || str[i] > '9')
        {
          if (str[i] < 'A' || str[i] > 'F')
          {
            err = 0;
            break;
          }
        }
        err = i + 1;
      }
      return err;
    }

    /// <summary>
    /// Counts the characters when the whole string is decimal digits with an optional leading
    /// minus; "-12" gives 3, "1-2" gives 0, and a lone "-" gives 1. Null throws.
    /// </summary>
    public static int IsDecString(string str)
    {
      var err = 0;
      str = str.Trim();
      var strSize = str.Length;

      for (var i = 0; i < strSize; i++)
      {
        if (str[i] < '0' || str[i] > '9')
        {
          if (!(i == 0 && str[0] == '-'))
          {
            err = 0;
            break;
          }
        }
        err = i + 1;
      }
      return err;
    }

    /// <summary>
    /// Unsigned variant of IsDecString: any sign makes the result 0.
    /// </summary>
    public static int IsDecUString(string str)
    {
      var err = 0;
      str = str.Trim();
      var strSize = str.Length;

      for (var i = 0; i < strSize; i++)
      {
        if (str[i] < '0' || str[i] > '9')
        {
          err = 0;
          break;
        }
        err = i + 1;
      }
      return err;
    }

    /// <summary>
    /// Reads leading octal digits and stops at the first other character, so "0179" gives 15 (from
    /// 017).
    /// </summary>
    public static int OctStringToInt(string str)
    {
      var erg = 0;

      str = str.Trim();
      var strSize = str.Length;

      for (var i = 0; i < strSize; i++)
      {
        if (str[i] < '0' || str[i] > '7')
        {
          break;
        }
        var actOct = Convert.ToInt32(str[i] - '0');
        erg = (erg * 8) + actOct;
      }
      return erg;
    }

    /// <summary>
    /// Drops one leading underscore. With more than two characters, "0x" or "#x" selects hex and a
    /// leading "0" selects octal; otherwise the text is read as decimal. So "0x1f" gives 31, "017"
    /// gives 15 and "_42" gives 42, while two-character inputs such as "07" always go to
    /// StringToInt.
    /// </summary>
    public static int AnyStringToInt(string str)
    {
      if (string.IsNullOrEmpty(str))
      {
        return 0;
      }

      int i;

      str = str.Trim();
      str = str.ToLower();
      if (str.Length == 0)
      {
        return 0;
      }
      if (str[0] == '_')
      {
        str = str.Remove(0, 1);
      }

      var strSize = str.Length;
      if (strSize > 2)
      {
        var pr = str.Substring(0, 2);
        if ((pr == "0x" && strSize > 2) ||
            (pr == "#x" && strSize > 2))
        {
          str = str.Substring(2);
          i = HexStringToInt(str);
        }
        else if (str.Substring(0, 1) == "0")
        {
          i = OctStringToInt(str);
        }
        else
        {
          i = StringToInt(str);
        }
      }
      else
      {
        i = StringToInt(str);
      }
      return i;
    }

    // String in einen int-Wert wandeln
    public static int StringToInt(string str)
    {
      return (int)StringToLong(str);
    }

    /// <summary>
    /// Tries long.TryParse first. On failure it handles "0x" hex, which passes through int and is
    /// truncated to 32 bits, and then reads an optional minus and the leading decimal digits;
    /// "12abc" gives 12 and "-7.5" gives -7.
    /// </summary>
    public static long StringToLong(string str)
    {
      long lretval;
      if (long.TryParse(str, out lretval))
      {
        return lretval;
      }

      if (string.IsNullOrEmpty(str))
      {
        return 0L;
      }

      lretval = 0;

      str = str.Trim();
      if (str.Length == 0)
      {
        return 0L;
      }
      if (IsHex0XString(str) > 0)
      {
        str = str.Substring(2);
        return HexStringToInt(str);
      }

      var strSize = str.Length;
      var blNeg = false;
      if (str[0] == '-')
      {
        str = str.Remove(0, 1);
        strSize--;
        blNeg = true;
      }
      for (var i = 0; i < strSize; i++)
      {
        var iVal = Convert.ToInt32(str[i] - '0');

        if (iVal < 0 || iVal > 9)
        {
          break;
        }
        lretval = (lretval * 10) + iVal;
      }
      if (blNeg)
      {
        lretval = -lretval;
      }
      return lretval;
    }

    /// <summary>
    /// Only "0x" text goes through AnyStringToInt, so "017" is decimal 17 here, unlike in
    /// AnyStringToInt.
    /// </summary>
    public static int GetStringValue(string str)
    {
      int iRetwert;
      if (IsHex0XString(str) != 0)
      {
        iRetwert = AnyStringToInt(str);
      }
      else
      {
        iRetwert = StringToInt(str);
      }
      return iRetwert;

    }

    public static string CastToString(double value, string format = null)
    {
      // The en-GB culture fixes the decimal separator to a point, so 1.5 gives "1.5" whatever the
      // machine culture.
      var culture = CultureInfo.CreateSpecificCulture("en-GB");

      if (string.IsNullOrEmpty(format))
      {
        return string.Format(culture, "{0}", value);
      }

      return string.Format(culture, format, value);
    }

    public static bool CastToDouble(string value, out double newValue)
    {
      var culture = CultureInfo.CreateSpecificCulture("en-GB");
      newValue = 0;
      if (string.IsNullOrEmpty(value))
      {
        return false;
      }

      // Commas become points before parsing, so "1,5" parses as 1.5. "1,000.5" becomes "1.000.5"
      // and fails, returning false with newValue 0.
      value = value.Replace(',', '.');
      // wenn der vom User eingegeben String kein Double ist,
      //    dann soll auch kein Fehler provoziert werden 
      if (double.TryParse(value, NumberStyles.Number, culture, out newValue))
      {
        return true;
      }
      return false;

    }


    // die überflüssige 0x-Vorsatz entfernen:
    private static string RemoveHexMarker(string str)
    {
      // Cuts through the first "x" of either case found after position 0, so "0x1F" gives "1F" and
      // a leading "x" is kept. A later "x" also cuts: "abx12" gives "12".
      var iCut = str.ToLower().IndexOf("x", StringComparison.Ordinal);
      if (0 < iCut)
      {
        return (str.Substring(iCut + 1));
      }
      return (str);
    }


  }
}
