/*
 * Typed readers for LINQ to XML attributes. Most of them treat a missing attribute or unparsable
 * text as a default: false, an empty string, Guid.Empty, 0 or default(T). GetNumeric<T> reports
 * conversion failures through a flushed VPSystemException and then returns default. GetEnum throws
 * for non-enum types and for unknown names.
 */
using System;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPException;

namespace Pelnolia.VPSystem.VPFunctions.Xml
{
  public static class VPXmlAttributExtension
  {
    public static bool GetBool(this XAttribute attribut)
    {
      // Only "true" in any letter case counts as true; "1" or " true" gives false.
      return attribut != null && Equals(attribut.Value.ToUpper(), bool.TrueString.ToUpper());
    }
    public static bool GetBool(this XAttribute attribut, bool defaultValue)
    {
      return attribut != null ? Equals(attribut.Value.ToUpper(), bool.TrueString.ToUpper()) : defaultValue;
    }

    public static string GetString(this XAttribute attribut)
    {
      if ((attribut != null) && !string.IsNullOrEmpty(attribut.Value))
      {
        return attribut.Value;
      }
      return string.Empty;
    }
    public static string GetString(this XAttribute attribut, string defaultValue)
    {
      if ((attribut != null) && !string.IsNullOrEmpty(attribut.Value))
      {
        return attribut.Value;
      }
      return defaultValue;
    }

    public static Guid GetGuid(this XAttribute attribut)
    {
      Guid guid;
      if (attribut != null && Guid.TryParse(attribut.Value, out guid))
      {
        return guid;
      }
      return Guid.Empty;
    }

    public static long GetNumeric(this XAttribute attribut)
    {
      long result;
      // Parses an integer with the current culture, so decimal text such as "1.5" gives 0.
      if (attribut != null && long.TryParse(attribut.Value, out result))
      {
        return result;
      }
      return 0;
    }

    public static TType GetNumeric<TType>(this XAttribute attribut) where TType : struct
    {
      var value = default(TType);
      try
      {
        // Convert.ChangeType parses with the current culture; "3.5" converted to int fails, is
        // reported, and yields 0.
        if ((attribut != null) && (!string.IsNullOrEmpty(attribut.Value)))
          value = (TType)Convert.ChangeType(attribut.Value, typeof (TType));
      }
      catch (Exception ex)
      {
        VPSystemException myException = new VPSystemException(attribut, "::GetNumeric", ex);
        myException.Flush();
      }
      return value;
    }


    public static double GetReal(this XAttribute attribut)
    {
      double retValue;
      if (attribut != null && double.TryParse(attribut.Value, out retValue))
      {
        return retValue;
      }
      return 0;
    }

    public static T GetEnum<T>(this XAttribute attribut) where T : struct, IConvertible
    {
      if (!typeof(T).IsEnum)
      {
        throw new ArgumentException(@"T must be an enumerated type");
      }

      var value = default(T);
      if (attribut != null)
      {
        // Enum.Parse is case-sensitive here and also accepts numeric text; an unknown name throws
        // ArgumentException.
        value = (T)Enum.Parse(typeof(T), attribut.Value);
      }
      return value;
    }
  }
}
