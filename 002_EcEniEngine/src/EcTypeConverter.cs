/*
 * Converts object dictionary entries between raw bytes, typed values, display text and
 * init-command text, with parallel CoE and SoE overloads. Reading starts at ConvertCoeOdEntry or
 * ConvertSoeOdEntry, which turn booleans and enumerations into positions in a constant list and
 * other types into numbers or strings; the string formatters build on that. Writing starts at
 * CreateNewCoeOdValue or CreateNewSoeOdValue, which route to number, string or enumeration
 * encoders that build a value, or null, without touching the entry. The combined helpers encode
 * and then format, and some lend the bytes to RawValue for a call. Other helpers parse hex, access
 * fields in raw buffers and hash text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Logger = EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    ///     Class with helper methods for conversion of types, etc..
    /// </summary>
    public class EcTypeConverter
    {
    /// <summary>
    /// This method takes object dictionary entry as an argument and converts its enum descriptions
    /// </summary>
    /// <param name="coeEntry">object dictionary entry to convert</param>
    /// <returns></returns>
    public static IEnumerable<EcEniCoeOdEnumConstant> ConvertEnumConstants(EcEniCoeOdEntry coeEntry)
        {
            // Returns a fresh copy of the entry's enumeration constants. That is the entry's own
            // description list when one exists, otherwise the shared True/False pair for boolean
            // and bit types, and null for a null entry or any other type. Because each constant is
            // copied, a caller may edit the returned items without altering the entry's
            // description or the shared BoolConstants list.
            List<EcEniCoeOdEnumConstant> enumValues = null;

            if (coeEntry == null)
                    return null;

            // An enumeration description takes precedence over the boolean fallback, so a
            // boolean-typed entry that carries its own description returns its own constants.
            if (coeEntry.CoeOdEnumDescription != null)
            {
                enumValues = coeEntry.CoeOdEnumDescription.Constants;
            }
        else if (coeEntry.Value.Type == EcEniCoeOdDataType.EBoolean ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EBit)
            {
                enumValues = BoolConstants;
            }

            // Select builds a new constant object per item and ToList materializes them at once,
            // so later changes to the source list do not show through the returned list.
            if (enumValues != null)
            return enumValues.Select(val => new EcEniCoeOdEnumConstant
            { Name = val.Name, Value = val.Value}).ToList();

            return null;
        }

        /// <summary>
        /// Shared boolean table whose order matters. ConvertCoeOdEntry reports 0 for true and 1 for
        /// false, UpdateEnumValue maps position 0 back to true, and the init-command formatters
        /// search it by Value, with 1 for true. Reordering it would invert every boolean that is
        /// shown or written through a position. The list object itself is shared by all callers;
        /// ConvertEnumConstants hands out copies of its items instead.
        /// </summary>
        public static readonly List<EcEniCoeOdEnumConstant> BoolConstants = new List<EcEniCoeOdEnumConstant>
        {
            new EcEniCoeOdEnumConstant{Name = "True", Value = 1},
            new EcEniCoeOdEnumConstant{Name = "False", Value = 0},
        };


         /// <summary>
        /// This method takes sercos object dictionary channel entry as an argument and converts its enum descriptions
        /// </summary>
        /// <param name="soeEntry">object dictionary entry to convert</param>
        /// <returns></returns>
        public static IEnumerable<EcEniSoeOdEnumConstant> ConvertEnumConstants(EcEniSoeOdObject soeEntry)
        {
            // Mirrors the CoE overload for SoE objects. Description constants come first,
            // otherwise BoolConstantsSoe for boolean and bit types, and null for anything else.
            // Each returned constant is a new object.
            List<EcEniSoeOdEnumConstant> enumValues = null;

            if (soeEntry == null)
                return null;

            if (soeEntry.SoeOdEnumDescription != null)
            {
                enumValues = soeEntry.SoeOdEnumDescription.Constants;
            }
            else if (soeEntry.Value.Type == EcEniSoeOdDataType.EBoolean ||
                    soeEntry.Value.Type == EcEniSoeOdDataType.EBit)
            {
                enumValues = BoolConstantsSoe;
            }

            if (enumValues != null)
                return enumValues.Select(val => new EcEniSoeOdEnumConstant
                {
                    Name = val.Name,
                    Value = val.Value
                }).ToList();

            return null;
        }

        /// <summary>
        /// SoE counterpart of BoolConstants in the same order, with True at position 0 and False at
        /// position 1. ConvertSoeOdEntry and the SoE UpdateEnumValue both rely on that order.
        /// </summary>
        public static readonly List<EcEniSoeOdEnumConstant> BoolConstantsSoe = new List<EcEniSoeOdEnumConstant>
        {
            new EcEniSoeOdEnumConstant{Name = "True", Value = 1},
            new EcEniSoeOdEnumConstant{Name = "False", Value = 0},
        };
        #region ConvertOd methods

        /// <summary>
        ///     This method takes object dictionary entry as an argument and converts it to appropriate data type (like System.Int32)
        /// </summary>
        /// <param name="coeEntry">object dictionary entry to convert</param>
        /// <returns></returns>
        public static object ConvertCoeOdEntry(EcEniCoeOdEntry coeEntry)
        {
            // Decodes the entry's current value into the form callers work with. Boolean and bit
            // types yield a position in the True/False order, and enumerations yield the position
            // of the matching constant. Types from EBoolean to EReal64 yield the value object's
            // own Value, visible and unicode strings are decoded by ConvertMasterString, and
            // anything else returns the raw bytes. When RawValue is null, the EBit1 to EReal64
            // range gets a zero default and string and array types get an empty string. A null
            // entry returns null.
            if (coeEntry == null)
                return null;

            // True maps to 0 and false to 1 because these are positions in the True/False table,
            // where True comes first; UpdateEnumValue reverses this by treating position 0 as
            // true.
            if (coeEntry.Value.Type == EcEniCoeOdDataType.EBoolean ||
                coeEntry.Value.Type == EcEniCoeOdDataType.EBit)
            {
                return coeEntry.Value.BooleanValue ? 0 : 1;
            }
            if (coeEntry.CoeOdEnumDescription != null)
            {
                var val = coeEntry.Value;
                var enumValues = coeEntry.CoeOdEnumDescription.Constants;

                long value;
                // The read width is chosen by how many constants exist, not by the entry's size.
                // Up to 255 constants reads one byte through Uint8Value, up to 65535 reads two
                // bytes, and more reads four. For example, a description with 3 constants is
                // compared using the one-byte reading of the value.
                if (enumValues.Count <= 0xFF)
                    value = val.Uint8Value;
                else if (enumValues.Count <= 0xFFFF)
                    value = val.Uint16Value;
                else
                    value = val.Uint32Value;

                // Linear search for the first constant whose Value equals the number read; its
                // position is returned. With constants valued 0 and 5 and a stored 5, the result
                // is 1. When nothing matches, the result stays 0, the same as a match on the first
                // constant. Duplicate values resolve to the earliest position.
                int converted = 0;
                int i = 0;
                foreach (EcEniCoeOdEnumConstant enumValue in enumValues)
                {
                    if (enumValue.Value == value)
                    {
                        converted = i;
                        break;
                    }
                    i++;
                }
                return converted;
            }
            // Entries without bytes get a default instead of null. Numeric types borrow the zero
            // value built by CreateNewCoeOdValue, and string and array types become an empty
            // string. Types outside both ranges fall through and return the null RawValue.
            if (coeEntry.Value.RawValue == null)
            {
                if (coeEntry.Value.Type >= EcEniCoeOdDataType.EBit1 &&
                    coeEntry.Value.Type <= EcEniCoeOdDataType.EReal64)
                {
                    // The literal 0 arrives as a boxed int. UpdateNumberValue converts it to the
                    // entry's width; for Real32 or Real64 it is not a float or double, so it goes
                    // through TryParse of "0". If the encoder yields null, control falls through
                    // to the string range test.
                    var val = CreateNewCoeOdValue(coeEntry, 0);
                    if (val != null)
                        return val.Value;
                }
                if (coeEntry.Value.Type >= EcEniCoeOdDataType.EVisibleString &&
                         coeEntry.Value.Type <= EcEniCoeOdDataType.EArrayOfUnsigned32)
                    return "";
            }
            else
            {
                // With bytes present, every type from EBoolean through EReal64 returns the value
                // object's Value property, so the typed decoding is whatever that property gives.
                if (coeEntry.Value.Type >= EcEniCoeOdDataType.EBoolean &&
                    coeEntry.Value.Type <= EcEniCoeOdDataType.EReal64)
                    return coeEntry.Value.Value;
                // The second argument is true only for EUnicodeString, which tells
                // ConvertMasterString which of the two string kinds it is decoding. Octet strings
                // and integer arrays skip this and fall through to the raw byte array.
                if (coeEntry.Value.Type == EcEniCoeOdDataType.EVisibleString ||
                    coeEntry.Value.Type == EcEniCoeOdDataType.EUnicodeString)
                    return coeEntry.ConvertMasterString(coeEntry.Value.RawValue,
                        coeEntry.Value.Type == EcEniCoeOdDataType.EUnicodeString);
            }
            return coeEntry.Value.RawValue;
        }

         /// <summary>
        ///     This method takes sercos object dictionary channel entry as an argument and converts it to appropriate data type (like System.Int32)
        /// </summary>
        /// <param name="soeEntry">object dictionary entry to convert</param>
        /// <returns></returns>
        public static object ConvertSoeOdEntry(EcEniSoeOdObject soeEntry)
        {
            // Decodes SoE objects the same way ConvertCoeOdEntry decodes CoE entries. Booleans
            // give positions in BoolConstantsSoe order, enumeration width is chosen by constant
            // count, numbers give their typed Value, and strings go through ConvertMasterString.
            // Other types return raw bytes, and a null RawValue gives a zero or empty default.
            if (soeEntry == null)
                return null;

            if (soeEntry.Value.Type == EcEniSoeOdDataType.EBoolean ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EBit)
            {
                // True gives 0 and false gives 1, matching True at position 0 in BoolConstantsSoe.
                return soeEntry.Value.BooleanValue ? 0 : 1;
            }
            if (soeEntry.SoeOdEnumDescription != null)
            {
                var val = soeEntry.Value;
                var enumValues = soeEntry.SoeOdEnumDescription.Constants;

                long value;
                // As on the CoE side, the constant count picks the read width, not the object's
                // size; for example, 300 constants read a two-byte value.
                if (enumValues.Count <= 0xFF)
                    value = val.Uint8Value;
                else if (enumValues.Count <= 0xFFFF)
                    value = val.Uint16Value;
                else
                    value = val.Uint32Value;

                int converted = 0;
                int i = 0;
                foreach (var enumValue in enumValues)
                {
                    if (enumValue.Value == value)
                    {
                        converted = i;
                        break;
                    }
                    i++;
                }
                return converted;
            }
            if (soeEntry.Value.RawValue == null)
            {
                if (soeEntry.Value.Type >= EcEniSoeOdDataType.EBit1 &&
                    soeEntry.Value.Type <= EcEniSoeOdDataType.EReal64)
                {
                    // Passes a boxed int 0 to the SoE encoder to obtain the type's zero value; a
                    // null result falls through to the string range check.
                    var val = CreateNewSoeOdValue(soeEntry, 0);
                    if (val != null)
                        return val.Value;
                }
                if (soeEntry.Value.Type >= EcEniSoeOdDataType.EVisibleString &&
                         soeEntry.Value.Type <= EcEniSoeOdDataType.EArrayOfUnsigned32)
                    return "";
            }
            else
            {
                if (soeEntry.Value.Type >= EcEniSoeOdDataType.EBoolean &&
                    soeEntry.Value.Type <= EcEniSoeOdDataType.EReal64)
                    return soeEntry.Value.Value;
                if (soeEntry.Value.Type == EcEniSoeOdDataType.EVisibleString ||
                    soeEntry.Value.Type == EcEniSoeOdDataType.EUnicodeString)
                    return soeEntry.ConvertMasterString(soeEntry.Value.RawValue,
                        soeEntry.Value.Type == EcEniSoeOdDataType.EUnicodeString);
            }
            return soeEntry.Value.RawValue;
        }

        #endregion

        #region ConvertOdToString methods
        /// <summary>
        /// Converts number into to string using default formatting
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private static String ConvertNumberToString(Object num)
        {          
            // Chooses between plain decimal and decimal-plus-hex text from one global flag. X2
            // sets a minimum of two hex digits, so 26 gives "26 (0x1A)" and 300 gives "300
            // (0x12C)". Negative values print the two's-complement digits of their own type width,
            // so an sbyte -1 gives "-1 (0xFF)". Callers here pass only integer types, which the X
            // format needs.
            if (EcEniEngineDefaults.EnableSmartNumberToStringConversion)
            {
                return string.Format("{0} (0x{0:X2})", num);
            }
            return string.Format("{0}", num);
        } 

        /// <summary>
        ///     This method takes object dictionary entry as an argument and converts it to string
        /// </summary>
        /// <param name="coeEntry">object dictionary entry to convert</param>
        /// <returns></returns>
        public static String ConvertCoeOdEntryToString(EcEniCoeOdEntry coeEntry)
        {
            // Builds display text for the entry's current value. A missing entry, value or byte
            // array shows as "-" when smart conversion is on, otherwise as an empty string.
            // Enumerations show the numeric Value of the matched constant, integers go through
            // ConvertNumberToString at their own width, and reals print their own text. Strings
            // are decoded, the EBoolean to EBit8 types show one byte, and octet strings and arrays
            // show as spaced hex pairs.
            if (coeEntry == null || coeEntry.Value == null || coeEntry.Value.RawValue == null)
                return EcEniEngineDefaults.EnableSmartNumberToStringConversion ? "-" : "";

            if (coeEntry.CoeOdEnumDescription != null)
            {
                // ConvertCoeOdEntry returns a boxed int position on this path, so the unboxing
                // cast holds. The position is mapped back to its constant, and that constant's
                // Value is printed rather than its Name. With constants valued 0 and 5 and a
                // stored 5, position 1 gives "5". An empty constant list makes position 0 out of
                // range and yields "?".
                int value = (int)ConvertCoeOdEntry(coeEntry);
                return value >= coeEntry.CoeOdEnumDescription.Constants.Count ? "?" : coeEntry.CoeOdEnumDescription.Constants[value].Value.ToString();
            }
            // Each signed width is read through the accessor of the smallest .NET type that holds
            // it: 24-bit values come from Int32Value and 40 to 56-bit values from Int64Value. With
            // smart conversion on, the hex part therefore shows that type's width, so -1 in an
            // EInteger24 prints as "-1 (0xFFFFFFFF)".
            if (coeEntry.Value.Type == EcEniCoeOdDataType.EInteger8 ||
                coeEntry.Value.Type == EcEniCoeOdDataType.EInteger16 ||
                coeEntry.Value.Type == EcEniCoeOdDataType.EInteger24 ||
                coeEntry.Value.Type == EcEniCoeOdDataType.EInteger32 ||
                coeEntry.Value.Type == EcEniCoeOdDataType.EInteger40 ||
                coeEntry.Value.Type == EcEniCoeOdDataType.EInteger48 ||
                coeEntry.Value.Type == EcEniCoeOdDataType.EInteger56 ||
                coeEntry.Value.Type == EcEniCoeOdDataType.EInteger64)
            {
                if (coeEntry.Value.Type == EcEniCoeOdDataType.EInteger8)
                {
                    return ConvertNumberToString(coeEntry.Value.Int8Value);
                }
                if (coeEntry.Value.Type == EcEniCoeOdDataType.EInteger16)
                {
                    return ConvertNumberToString(coeEntry.Value.Int16Value);
                }
                if (coeEntry.Value.Type == EcEniCoeOdDataType.EInteger24 ||
                    coeEntry.Value.Type == EcEniCoeOdDataType.EInteger32)
                {
                    return ConvertNumberToString( coeEntry.Value.Int32Value);
                }
                if (coeEntry.Value.Type == EcEniCoeOdDataType.EInteger40 ||
                    coeEntry.Value.Type == EcEniCoeOdDataType.EInteger48 ||
                    coeEntry.Value.Type == EcEniCoeOdDataType.EInteger56 ||
                    coeEntry.Value.Type == EcEniCoeOdDataType.EInteger64)
                {
                    return ConvertNumberToString( coeEntry.Value.Int64Value);
                }
                var num = long.Parse(coeEntry.Value.ToString());
                return ConvertNumberToString(num);
            }
            if (coeEntry.Value.Type == EcEniCoeOdDataType.EUnsigned8 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EUnsigned16 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EUnsigned24 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EUnsigned32 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EUnsigned40 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EUnsigned48 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EUnsigned56 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EUnsigned64 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EByte ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EWord ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EDword ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EBitArr8 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EBitArr16 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EBitArr32 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.ETimeOfDay ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.ETimeDifference)
            {                
                // All unsigned, byte, word, bit-array and time types are widened to ulong by
                // parsing the value object's own ToString text, so that text must be a plain
                // non-negative integer for ulong.Parse to succeed. For example, 4096 prints "4096
                // (0x1000)" in smart mode.
                var num = ulong.Parse(coeEntry.Value.ToString());
                return ConvertNumberToString(num);
            }
            if (coeEntry.Value.Type == EcEniCoeOdDataType.EReal32 || coeEntry.Value.Type == EcEniCoeOdDataType.EReal64)
            {
                // NaN is spelled out only in smart mode; otherwise it prints through the value's
                // ToString like every other real.
                if (EcEniEngineDefaults.EnableSmartNumberToStringConversion)
                {
                    if (coeEntry.Value.Type == EcEniCoeOdDataType.EReal32 && float.IsNaN(coeEntry.Value.Real32Value))
                        return "NaN";
                    if (coeEntry.Value.Type == EcEniCoeOdDataType.EReal64 && double.IsNaN(coeEntry.Value.Real64Value))
                        return "NaN";
                }
                return coeEntry.Value.ToString();
            }
            if (coeEntry.Value.Type == EcEniCoeOdDataType.EVisibleString ||
                coeEntry.Value.Type == EcEniCoeOdDataType.EUnicodeString)
            {
                return coeEntry.ConvertMasterString(coeEntry.Value.RawValue,
                    coeEntry.Value.Type == EcEniCoeOdDataType.EUnicodeString);
            }
            // Every type ordered from EBoolean to EBit8 in the data type enumeration is read as a
            // single byte through Uint8Value. Booleans without a description end up here because
            // the integer and unsigned lists above do not name them.
            if (coeEntry.Value.Type >= EcEniCoeOdDataType.EBoolean &&
                coeEntry.Value.Type <= EcEniCoeOdDataType.EBit8)
            {
                return ConvertNumberToString(coeEntry.Value.Uint8Value);
            }
            if (coeEntry.Value.Type == EcEniCoeOdDataType.EOctetString ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger16 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger8 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger32 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfUnsigned32)
            {
                // Each byte becomes two upper-case hex digits followed by a space, and Trim drops
                // the final space. So {0x1F, 0x0A} prints "1F 0A", the same layout
                // ConvertByteArrayToString produces.
                var bytes = coeEntry.Value.RawValue;
                string strValue = bytes.Aggregate("", (current, num) => current + num.ToString("X2") + " ");
                return strValue.Trim();
            }
            return coeEntry.Value.ToString();
        }

        /// <summary>
        ///     This method takes object dictionary entry as an argument and converts it to string
        /// </summary>
        /// <param name="soeEntry">object dictionary entry to convert</param>
        /// <returns></returns>
        public static String ConvertSoeOdEntryToString(EcEniSoeOdObject soeEntry)
        {
            // SoE display text differs from the CoE version in three ways. A missing object, value
            // or byte array always shows "-". Numbers always carry the hex suffix, regardless of
            // EnableSmartNumberToStringConversion. Reals have no NaN special case, and a value
            // whose text starts with "System.Byte" is printed as hex pairs.
            if (soeEntry == null || soeEntry.Value == null || soeEntry.Value.RawValue == null)
                return "-";

            if (soeEntry.SoeOdEnumDescription != null)
            {
                int value = (int)ConvertSoeOdEntry(soeEntry);
                return value >= soeEntry.SoeOdEnumDescription.Constants.Count ? "?" : soeEntry.SoeOdEnumDescription.Constants[value].Value.ToString();
            }
            if (soeEntry.Value.Type == EcEniSoeOdDataType.EInteger8 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EInteger16 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EInteger24 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EInteger32 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EInteger40 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EInteger48 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EInteger56 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EInteger64)
            {
                if (soeEntry.Value.Type == EcEniSoeOdDataType.EInteger8)
                {
                    // Both format slots receive the same value, so {1:X2} prints the
                    // two's-complement digits of the accessor's type; for example, Int16Value -2
                    // gives "-2 (0xFFFE)".
                    return string.Format("{0} (0x{1:X2})", soeEntry.Value.Int8Value,
                        soeEntry.Value.Int8Value);
                }
                if (soeEntry.Value.Type == EcEniSoeOdDataType.EInteger16)
                {
                    return string.Format("{0} (0x{1:X2})", soeEntry.Value.Int16Value,
                        soeEntry.Value.Int16Value);
                }
                if (soeEntry.Value.Type == EcEniSoeOdDataType.EInteger24 ||
                    soeEntry.Value.Type == EcEniSoeOdDataType.EInteger32)
                {
                    return string.Format("{0} (0x{1:X2})", soeEntry.Value.Int32Value,
                        soeEntry.Value.Int32Value);
                }
                if (soeEntry.Value.Type == EcEniSoeOdDataType.EInteger40 ||
                    soeEntry.Value.Type == EcEniSoeOdDataType.EInteger48 ||
                    soeEntry.Value.Type == EcEniSoeOdDataType.EInteger56 ||
                    soeEntry.Value.Type == EcEniSoeOdDataType.EInteger64)
                {
                    return string.Format("{0} (0x{1:X2})", soeEntry.Value.Int64Value,
                        soeEntry.Value.Int64Value);
                }
                string val = soeEntry.Value.ToString();
                Int64 res = Int64.Parse(val);
                return string.Format("{0} (0x{1:X2})", val, res);
            }
            if (soeEntry.Value.Type == EcEniSoeOdDataType.EUnsigned8 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EUnsigned16 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EUnsigned24 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EUnsigned32 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EUnsigned40 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EUnsigned48 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EUnsigned56 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EUnsigned64 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EByte ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EWord ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EDword ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EBitArr8 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EBitArr16 ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EBitArr32)
            {
                // The value object's text is parsed as ulong only to fill the hex slot; the
                // decimal slot reuses the text itself, so 4096 prints "4096 (0x1000)".
                string val = soeEntry.Value.ToString();
                ulong res = ulong.Parse(val);
                return string.Format("{0} (0x{1:X2})", val, res);
            }
            if (soeEntry.Value.Type == EcEniSoeOdDataType.EVisibleString ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EUnicodeString)
            {
                return soeEntry.ConvertMasterString(soeEntry.Value.RawValue,
                    soeEntry.Value.Type == EcEniSoeOdDataType.EUnicodeString);
            }
            if (soeEntry.Value.Type >= EcEniSoeOdDataType.EBoolean &&
                soeEntry.Value.Type <= EcEniSoeOdDataType.EBit8)
            {
                // One byte is read for every type ordered from EBoolean to EBit8; for example, 1
                // prints "1 (0x01)".
                byte val = soeEntry.Value.Uint8Value;
                return string.Format("{0} (0x{1:X2})", val, val);
            }
            if (soeEntry.Value.Type == EcEniSoeOdDataType.EOctetString ||
                     soeEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger16 ||
                     soeEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger8 ||
                     soeEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger32 ||
                     soeEntry.Value.Type == EcEniSoeOdDataType.EArrayOfUnsigned32)
            {
                var bytes = soeEntry.Value.RawValue;
                string strValue = bytes.Aggregate("", (current, num) => current + num.ToString("X2") + " ");
                return strValue.Trim();
            }
            // A text starting with "System.Byte", the form the default ToString of a byte array
            // takes, is replaced by the hex pairs of RawValue, for example "01 02".
            if (soeEntry.Value.ToString().StartsWith("System.Byte"))
            {
                var bytes = soeEntry.Value.RawValue;
                string strValue = bytes.Aggregate("", (current, num) => current + num.ToString("X2") + " ");
                return strValue.Trim();
            }
            return soeEntry.Value.ToString();
        }

        private static string ConvertEnumValueToString(Int32 value, IEnumerable<EcEniCoeOdEnumConstant> enumValues)
        {
            // Reverse enumeration lookup for init-command text. It returns the Name of the first
            // constant whose Value equals value, or the plain decimal text when none does, so an
            // unmatched 7 gives "7". Duplicate values resolve to the earliest constant.
            foreach (EcEniCoeOdEnumConstant enumValue in enumValues)
            {
                if (enumValue.Value == value)
                {
                    return enumValue.Name;
                }
            }
            return value.ToString();
        }

        private static string ConvertEnumValueToString(Int32 value, IEnumerable<EcEniSoeOdEnumConstant> enumValues)
        {
            // SoE twin of the lookup above, working on EcEniSoeOdEnumConstant items with the same
            // first-match and decimal-fallback rules.
            foreach (var enumValue in enumValues)
            {
                if (enumValue.Value == value)
                {
                    return enumValue.Name;
                }
            }
            return value.ToString();
        }

        /// <summary>
        ///     This method takes object dictionary entry as an argument and converts it to string in init commands format
        /// </summary>
        /// <param name="coeEntry">object dictionary entry to convert</param>
        /// <param name="coeOdValue">object dictionary entry value to convert</param>
        /// <returns></returns>
        public static String ConvertCoeOdEntryToStringForInitCmds(EcEniCoeOdEntry coeEntry, EcEniCoeOdValue coeOdValue)
        {
            // Formats a candidate value for init commands. coeEntry supplies the type and
            // enumeration description, and coeOdValue supplies the data, which need not be the
            // entry's current value. Booleans and enumerations give constant names, array types
            // give hex pairs, visible strings give their text without NUL characters, and
            // everything else uses the value's ToString. The Assert call serves as a failure test:
            // a true result leads to the early return, so a null coeOdValue yields null.
            if (Logger.InternalError.Assert(coeOdValue != null,
                "EcTypeConverter.ConvertCoeOdEntryToStringForInitCmds: coeOdValue is null!"))
            {
                return null;
            }
            if (coeEntry == null)
                return null;

            if (coeEntry.Value.Type == EcEniCoeOdDataType.EBoolean ||
                coeEntry.Value.Type == EcEniCoeOdDataType.EBit)
            {
                // Booleans are looked up by Value in BoolConstants, so true gives "True" and false
                // gives "False", rather than the position that ConvertCoeOdEntry returns.
                return ConvertEnumValueToString(coeOdValue.BooleanValue ? 1 : 0, BoolConstants);
            }
            if (coeEntry.CoeOdEnumDescription != null)
            {
                var enumValues = coeEntry.CoeOdEnumDescription.Constants;

                // The width is picked by constant count, as in ConvertCoeOdEntry, and the number
                // is then cast to int for the lookup. A four-byte reading above 2147483647 becomes
                // negative in the default unchecked context and is compared as such.
                ulong value;
                if (enumValues.Count <= 0xFF)
                    value = coeOdValue.Uint8Value;
                else if (enumValues.Count <= 0xFFFF)
                    value = coeOdValue.Uint16Value;
                else
                    value = coeOdValue.Uint32Value;

                return ConvertEnumValueToString((int)value, enumValues);
            }
            if (coeEntry.Value.Type == EcEniCoeOdDataType.EOctetString ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger16 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger8 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger32 ||
                     coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfUnsigned32)
            {
                // Array and octet types print their raw bytes as spaced hex pairs, and a null
                // array prints as an empty string through ConvertByteArrayToString.
                return ConvertByteArrayToString(coeOdValue.RawValue);
            }
            if (coeEntry.Value.Type == EcEniCoeOdDataType.EVisibleString)
            {
                if (coeOdValue.AsciiStringValue == null)
                    return "";
                //Filtering null characters from string which can be possibly added by tools releasing 
                //Issue with Beckhoff C5102 terminal if string contains "\0" and it is not at the very end of the string
                return coeOdValue.AsciiStringValue.Replace("\0", string.Empty);
            }
            return coeOdValue.ToString();
        }
        /// <summary>
        ///     This method takes sercos object dictionary entry as an argument and converts it to string in init commands format
        /// </summary>
        /// <param name="soeEntry">object dictionary entry to convert</param>
        /// <param name="soeOdValue">object dictionary entry value to convert</param>
        /// <returns></returns>
        public static String ConvertSoeOdEntryToStringForInitCmds(EcEniSoeOdObject soeEntry, EcEniSoeOdValue soeOdValue)
        {
            // SoE twin of the init-command formatter with the same branches and the same
            // assert-based null check. The boolean lookup passes the CoE BoolConstants table,
            // whose names and values match BoolConstantsSoe, so the CoE overload of
            // ConvertEnumValueToString is used.
            if (Logger.InternalError.Assert(soeOdValue != null,
                "EcTypeConverter.ConvertSoeOdEntryToStringForInitCmds: soeOdValue is null!"))
            {
                return null;
            }
            if (soeEntry == null)
                return null;

            if (soeEntry.Value.Type == EcEniSoeOdDataType.EBoolean ||
                soeEntry.Value.Type == EcEniSoeOdDataType.EBit)
            {
                return ConvertEnumValueToString(soeOdValue.BooleanValue ? 1 : 0, BoolConstants);
            }
            if (soeEntry.SoeOdEnumDescription != null)
            {
                var enumValues = soeEntry.SoeOdEnumDescription.Constants;

                ulong value;
                if (enumValues.Count <= 0xFF)
                    value = soeOdValue.Uint8Value;
                else if (enumValues.Count <= 0xFFFF)
                    value = soeOdValue.Uint16Value;
                else
                    value = soeOdValue.Uint32Value;

                // Same count-based width and int cast as the CoE formatter, resolved against the
                // SoE constants.
                return ConvertEnumValueToString((int)value, enumValues);
            }
            if (soeEntry.Value.Type == EcEniSoeOdDataType.EOctetString ||
                     soeEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger16 ||
                     soeEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger8 ||
                     soeEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger32 ||
                     soeEntry.Value.Type == EcEniSoeOdDataType.EArrayOfUnsigned32)
            {
                return ConvertByteArrayToString(soeOdValue.RawValue);
            }
            if (soeEntry.Value.Type == EcEniSoeOdDataType.EVisibleString)
            {
                if (soeOdValue.AsciiStringValue == null)
                    return "";
                //Filtering null characters from string which can be possibly added by tools releasing 
                //Issue with Beckhoff C5102 terminal if string contains "\0" and it is not at the very end of the string
                return soeOdValue.AsciiStringValue.Replace("\0", string.Empty);
            }
            return soeOdValue.ToString();
        }
        #endregion

        /// <summary>
        ///     This method takes object dictionary entry as an argument, gets its type and converts it to human readable string.
        /// </summary>
        /// <param name="coeEntry">object dictionary entry to convert</param>
        /// <returns>human readable string with type of the object dictionary entry</returns>
        public static String ConvertCoeOdEntryToType(EcEniCoeOdEntry coeEntry)
        {
            // Describes an entry's type for display. It returns "ENUM" when a description exists;
            // otherwise it returns the name from EcEniCoeOdDataTypeHelper.GetName, with an element
            // count for string and array types and 0 for all others. A null entry or a null value
            // gives an empty string. The element count is BitSize divided by the element size in
            // bits.
            if (coeEntry == null)
                return "";

            if (coeEntry.CoeOdEnumDescription != null)
            {
                return "ENUM";
            }
            if (coeEntry.Value != null)
            {
                if (coeEntry.Value.Type == EcEniCoeOdDataType.EVisibleString ||
                    coeEntry.Value.Type == EcEniCoeOdDataType.EOctetString ||
                    coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger8)
                {
                    // Byte-sized elements use count = BitSize / 8, so a 64-bit visible string is
                    // named with length 8. BitSize is cast to int before the integer division,
                    // which truncates any remainder, so 70 bits also gives 8.
                    return EcEniCoeOdDataTypeHelper.GetName(coeEntry.Value.Type, (int)coeEntry.BitSize / 8);
                }
                if (coeEntry.Value.Type == EcEniCoeOdDataType.EUnicodeString ||
                         coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger16)
                {
                    // Two-byte elements use BitSize / 8 / 2, so 64 bits give 4 unicode characters
                    // or 4 16-bit integers.
                    return EcEniCoeOdDataTypeHelper.GetName(coeEntry.Value.Type, (int)coeEntry.BitSize / 8 / 2);
                }
                if (coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger32 ||
                    coeEntry.Value.Type == EcEniCoeOdDataType.EArrayOfUnsigned32)
                {
                    // Four-byte elements use BitSize / 8 / 4, so 128 bits give 4 array items.
                    return EcEniCoeOdDataTypeHelper.GetName(coeEntry.Value.Type, (int)coeEntry.BitSize / 8 / 4);
                }
            }
            // Every other type is named with a count of 0, and a null value also yields an empty
            // string here.
            return coeEntry.Value == null ? "" : EcEniCoeOdDataTypeHelper.GetName(coeEntry.Value.Type, 0);
        }
        #region UpdateValue methods

        /// <summary>
        /// This method updates numeric value of coe od entry
        /// </summary>
        /// <param name="coeOdEntry">coe od entry to update</param>
        /// <param name="valueToWrite">new value of coe od entry</param>
        ///<returns>Byte array representation of new version o coe od value after update was performed</returns>
        private static EcEniCoeOdValue UpdateNumberValue(EcEniCoeOdEntry coeOdEntry, object valueToWrite)
        {
            // Encodes valueToWrite as a new value of the entry's numeric type; the entry itself is
            // only read. Each supported type converts the input with the Convert method for its
            // .NET width and stores it with SetUint or SetInt and a byte count. Reals are set
            // directly or parsed, and bit types are range-checked before a one-byte store. The new
            // value is returned when its store succeeded, otherwise null.
            var updatedCoeOdEntryValue = new EcEniCoeOdValue
            {
                Type = coeOdEntry.Value.Type
            };
            bool success = false;

            // The blocks below are independent ifs rather than else-ifs. Each range test only
            // narrows the candidates, and the exact type tests inside decide which store runs.
            if (coeOdEntry.Value.Type >= EcEniCoeOdDataType.EBoolean &&
                coeOdEntry.Value.Type <= EcEniCoeOdDataType.EDword)
            {
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EByte)
                {
                    // Each Convert.ToXxx call throws on overflow and on bad text; the caller
                    // turns both into a null result.
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToByte(valueToWrite), 1);
                }
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EWord)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(valueToWrite), 2);
                }
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EDword)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(valueToWrite), 4);
                }
            }
            if (coeOdEntry.Value.Type >= EcEniCoeOdDataType.EUnsigned8 &&
                coeOdEntry.Value.Type <= EcEniCoeOdDataType.ETimeDifference)
            {
                // Convert.ToByte accepts any IConvertible input: the string "200" parses to 200,
                // "300" overflows, and "0x1F" is not decimal text and fails. Floating inputs are
                // rounded to the nearest even integer, so 2.5 stores 2 and 3.5 stores 4.
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EUnsigned8)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToByte(valueToWrite), 1);
                }
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EUnsigned16)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(valueToWrite), 2);
                }
                // Unsigned 24-bit values go through the 32-bit conversion and a 4-byte store. The
                // 40 to 56-bit values and the two time types go through the 64-bit conversion and
                // an 8-byte store. So the range enforced is that of the wider .NET type.
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EUnsigned24 ||
                    coeOdEntry.Value.Type == EcEniCoeOdDataType.EUnsigned32)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(valueToWrite), 4);
                }
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EUnsigned40 ||
                    coeOdEntry.Value.Type == EcEniCoeOdDataType.EUnsigned48 ||
                    coeOdEntry.Value.Type == EcEniCoeOdDataType.EUnsigned56 ||
                    coeOdEntry.Value.Type == EcEniCoeOdDataType.EUnsigned64 ||
                    coeOdEntry.Value.Type == EcEniCoeOdDataType.ETimeOfDay ||
                    coeOdEntry.Value.Type == EcEniCoeOdDataType.ETimeDifference)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt64(valueToWrite), 8);
                }
            }
            if (coeOdEntry.Value.Type >= EcEniCoeOdDataType.EBitArr8 &&
                coeOdEntry.Value.Type <= EcEniCoeOdDataType.EBitArr32)
            {
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBitArr8)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToByte(valueToWrite), 1);
                }
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBitArr16)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(valueToWrite), 2);
                }
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBitArr32)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(valueToWrite), 4);
                }
            }
            if (coeOdEntry.Value.Type >= EcEniCoeOdDataType.EInteger8 &&
                coeOdEntry.Value.Type <= EcEniCoeOdDataType.EInteger64)
            {
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EInteger8)
                {
                    // Signed types mirror the unsigned ones: SByte, Int16, Int32 and Int64
                    // conversions with 1, 2, 4 and 8-byte SetInt stores. Convert.ToSByte rejects
                    // 200 with an OverflowException, and 24-bit values use the Int32 range.
                    success = updatedCoeOdEntryValue.SetInt(Convert.ToSByte(valueToWrite), 1);
                }
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EInteger16)
                {
                    success = updatedCoeOdEntryValue.SetInt(Convert.ToInt16(valueToWrite), 2);
                }
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EInteger24 ||
                    coeOdEntry.Value.Type == EcEniCoeOdDataType.EInteger32)
                {
                    success = updatedCoeOdEntryValue.SetInt(Convert.ToInt32(valueToWrite), 4);
                }
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EInteger40 ||
                    coeOdEntry.Value.Type == EcEniCoeOdDataType.EInteger48 ||
                    coeOdEntry.Value.Type == EcEniCoeOdDataType.EInteger56 ||
                    coeOdEntry.Value.Type == EcEniCoeOdDataType.EInteger64)
                {
                    success = updatedCoeOdEntryValue.SetInt(Convert.ToInt64(valueToWrite), 8);
                }
            }
            if (coeOdEntry.Value.Type >= EcEniCoeOdDataType.EReal32 &&
                coeOdEntry.Value.Type <= EcEniCoeOdDataType.EReal64)
            {
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EReal32)
                {
                    // A boxed float is stored as is. Anything else, including a double or an int,
                    // goes through its ToString and float.TryParse with the current culture, so a
                    // double 1.5 stores 1.5f. Text that does not parse leaves success false and
                    // the result null.
                    if (valueToWrite is float)
                    {
                        updatedCoeOdEntryValue.Real32Value = (float)valueToWrite;
                        success = true;
                    }
                    else
                    {
                        float realValue;
                        if (float.TryParse(valueToWrite.ToString(), out realValue))
                        {
                            updatedCoeOdEntryValue.Real32Value = realValue;
                            success = true;
                        }
                    }
                }
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EReal64)
                {
                    // The same rule applies to Real64: only a boxed double is used directly, and a
                    // float or int is reparsed from its text.
                    if (valueToWrite is double)
                    {
                        updatedCoeOdEntryValue.Real64Value = (double)valueToWrite;
                        success = true;
                    }
                    else
                    {
                        double realValue;
                        if (double.TryParse(valueToWrite.ToString(), out realValue))
                        {
                            updatedCoeOdEntryValue.Real64Value = realValue;
                            success = true;
                        }
                    }
                }
            }
            if (coeOdEntry.Value.Type >= EcEniCoeOdDataType.EBit1 &&
                coeOdEntry.Value.Type <= EcEniCoeOdDataType.EBit8)
            {
                // Bit types are converted to a byte first, so 256 or -1 throw before any check.
                // The byte is then compared with the largest value the width holds, 2^n - 1: EBit3
                // accepts 0 to 7, so 9 is rejected and the method returns null. EBit8's limit of
                // 255 covers every byte value.
                byte intValue = Convert.ToByte(valueToWrite);
                bool isValidValue = false;
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBit1 && intValue <= 1)
                    isValidValue = true;
                else if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBit2 && intValue <= 3)
                    isValidValue = true;
                else if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBit3 && intValue <= 7)
                    isValidValue = true;
                else if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBit4 && intValue <= 15)
                    isValidValue = true;
                else if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBit5 && intValue <= 31)
                    isValidValue = true;
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBit6 && intValue <= 63)
                    isValidValue = true;
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBit7 && intValue <= 127)
                    isValidValue = true;
                if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBit8 && intValue <= 255)
                    isValidValue = true;
                // Every accepted bit value is stored as a single byte, whatever its width.
                if (isValidValue)
                    success = updatedCoeOdEntryValue.SetUint(intValue, 1);
            }
            // success stays false for a type that no branch handled, so an unsupported type also
            // yields null.
            return success ? updatedCoeOdEntryValue : null;
        }

        /// <summary>
        /// This method updates numeric value of sercos coe od entry channel entry
        /// </summary>
        /// <param name="soeOdEntry">coe od entry to update</param>
        /// <param name="valueToWrite">new value of coe od entry</param>
        ///<returns>Byte array representation of new version o coe od value after update was performed</returns>
        private static EcEniSoeOdValue UpdateNumberValue(EcEniSoeOdObject soeOdEntry, object valueToWrite)
        {
            // SoE version of the numeric encoder. Its unsigned range ends at EUnsigned64 and has
            // no time-of-day or time-difference cases. The other blocks, conversions, byte counts
            // and the null-on-failure result match the CoE version.
            var updatedCoeOdEntryValue = new EcEniSoeOdValue
            {
                Type = soeOdEntry.Value.Type
            };
            bool success = false;

            if (soeOdEntry.Value.Type >= EcEniSoeOdDataType.EBoolean &&
                soeOdEntry.Value.Type <= EcEniSoeOdDataType.EDword)
            {
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EByte)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToByte(valueToWrite), 1);
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EWord)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(valueToWrite), 2);
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EDword)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(valueToWrite), 4);
                }
            }
            if (soeOdEntry.Value.Type >= EcEniSoeOdDataType.EUnsigned8 &&
                soeOdEntry.Value.Type <= EcEniSoeOdDataType.EUnsigned64)
            {
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EUnsigned8)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToByte(valueToWrite), 1);
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EUnsigned16)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(valueToWrite), 2);
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EUnsigned24 ||
                    soeOdEntry.Value.Type == EcEniSoeOdDataType.EUnsigned32)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(valueToWrite), 4);
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EUnsigned40 ||
                    soeOdEntry.Value.Type == EcEniSoeOdDataType.EUnsigned48 ||
                    soeOdEntry.Value.Type == EcEniSoeOdDataType.EUnsigned56 ||
                    soeOdEntry.Value.Type == EcEniSoeOdDataType.EUnsigned64)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt64(valueToWrite), 8);
                }
            }
            if (soeOdEntry.Value.Type >= EcEniSoeOdDataType.EBitArr8 &&
                soeOdEntry.Value.Type <= EcEniSoeOdDataType.EBitArr32)
            {
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBitArr8)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToByte(valueToWrite), 1);
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBitArr16)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(valueToWrite), 2);
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBitArr32)
                {
                    success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(valueToWrite), 4);
                }
            }
            if (soeOdEntry.Value.Type >= EcEniSoeOdDataType.EInteger8 &&
                soeOdEntry.Value.Type <= EcEniSoeOdDataType.EInteger64)
            {
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EInteger8)
                {
                    success = updatedCoeOdEntryValue.SetInt(Convert.ToSByte(valueToWrite), 1);
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EInteger16)
                {
                    success = updatedCoeOdEntryValue.SetInt(Convert.ToInt16(valueToWrite), 2);
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EInteger24 ||
                    soeOdEntry.Value.Type == EcEniSoeOdDataType.EInteger32)
                {
                    success = updatedCoeOdEntryValue.SetInt(Convert.ToInt32(valueToWrite), 4);
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EInteger40 ||
                    soeOdEntry.Value.Type == EcEniSoeOdDataType.EInteger48 ||
                    soeOdEntry.Value.Type == EcEniSoeOdDataType.EInteger56 ||
                    soeOdEntry.Value.Type == EcEniSoeOdDataType.EInteger64)
                {
                    success = updatedCoeOdEntryValue.SetInt(Convert.ToInt64(valueToWrite), 8);
                }
            }
            if (soeOdEntry.Value.Type >= EcEniSoeOdDataType.EReal32 &&
                soeOdEntry.Value.Type <= EcEniSoeOdDataType.EReal64)
            {
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EReal32)
                {
                    if (valueToWrite is float)
                    {
                        updatedCoeOdEntryValue.Real32Value = (float)valueToWrite;
                        success = true;
                    }
                    else
                    {
                        float realValue;
                        if (float.TryParse(valueToWrite.ToString(), out realValue))
                        {
                            updatedCoeOdEntryValue.Real32Value = realValue;
                            success = true;
                        }
                    }
                }
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EReal64)
                {
                    if (valueToWrite is double)
                    {
                        updatedCoeOdEntryValue.Real64Value = (double)valueToWrite;
                        success = true;
                    }
                    else
                    {
                        double realValue;
                        if (double.TryParse(valueToWrite.ToString(), out realValue))
                        {
                            updatedCoeOdEntryValue.Real64Value = realValue;
                            success = true;
                        }
                    }
                }
            }
            if (soeOdEntry.Value.Type >= EcEniSoeOdDataType.EBit1 &&
                soeOdEntry.Value.Type <= EcEniSoeOdDataType.EBit8)
            {
                // Same bit-width limits as the CoE encoder: for EBitn the converted byte must not
                // exceed 2^n - 1, so 4 fits EBit3 and 8 does not.
                byte intValue = Convert.ToByte(valueToWrite);
                bool isValidValue = false;
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBit1 && intValue <= 1)
                    isValidValue = true;
                else if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBit2 && intValue <= 3)
                    isValidValue = true;
                else if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBit3 && intValue <= 7)
                    isValidValue = true;
                else if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBit4 && intValue <= 15)
                    isValidValue = true;
                else if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBit5 && intValue <= 31)
                    isValidValue = true;
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBit6 && intValue <= 63)
                    isValidValue = true;
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBit7 && intValue <= 127)
                    isValidValue = true;
                if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBit8 && intValue <= 255)
                    isValidValue = true;
                if (isValidValue)
                    success = updatedCoeOdEntryValue.SetUint(intValue, 1);
            }
            return success ? updatedCoeOdEntryValue : null;
        }

        /// <summary>
        /// This method updates string value of coe od entry
        /// </summary>
        /// <param name="coeOdEntry">coe od entry to update</param>
        /// <param name="valueToWrite">new value of coe od entry</param>
        ///<returns>Byte array representation of new version o coe od value after update was performed</returns>
        private static EcEniCoeOdValue UpdateStringValue(EcEniCoeOdEntry coeOdEntry, object valueToWrite)
        {
            // Encodes text or byte data for string-like types. Visible and unicode strings copy
            // the text, and an empty visible string becomes a single NUL character. Octet strings
            // and integer arrays parse space-separated hex into a buffer of BitSize / 8 bytes. Any
            // other type, or a parse error, returns null. For the two string types, valueToWrite
            // must be a string, since it is cast directly.
            var updatedCoeOdEntryValue = new EcEniCoeOdValue
            {
                Type = coeOdEntry.Value.Type
            };
            bool success = false;

            if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EVisibleString)
            {
                // An empty visible string is replaced by "\0" so that the stored value keeps one
                // character; the init-command formatters strip NUL characters again when printing.
                updatedCoeOdEntryValue.AsciiStringValue = (string)valueToWrite;
                if (updatedCoeOdEntryValue.AsciiStringValue.Length == 0)
                    updatedCoeOdEntryValue.AsciiStringValue = "\0";
                success = true;
            }
            if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EUnicodeString)
            {
                // Unicode strings are stored as given, and an empty one stays empty, unlike the
                // visible string case.
                updatedCoeOdEntryValue.UnicodeStringValue = (string)valueToWrite;
                success = true;
            }
            if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EOctetString ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger16 ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger8 ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger32 ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EArrayOfUnsigned32)
            {                
                // The buffer size is fixed by BitSize/8. Fewer hex tokens leave zero bytes at the
                // end, and more tokens than fit reject the whole value.
                Byte[] updatedRawValue = new Byte[coeOdEntry.BitSize/8];
                bool error = false;
                string dataStr = "";
                UInt32 count = 0;
                // The input may be a byte array or a string. A byte array is first printed as
                // spaced hex and then parsed like text, so both forms share one validation loop;
                // {0x1F, 0x0A} becomes "1F 0A". Any other input type leaves the text empty, which
                // passes the loop and returns an all-zero buffer.
                Byte[] containerArray  = valueToWrite as byte[];
                if (containerArray != null)
                {                    
                    dataStr = ConvertByteArrayToString(containerArray);
                }
                string containerStr = valueToWrite as string;
                if (containerStr != null)
                {                    
                    dataStr = containerStr;
                }

                // Splitting on single spaces turns runs of spaces into empty tokens, which the
                // length test skips, so "1F  0A" also gives two bytes.
                foreach (string buf in dataStr.Trim().Split(' '))
                {
                    if (buf.Length > 0)
                    {
                        int tmp;
                        try
                        {
                            // Each space-separated token is one hex byte, for example "1F 0A"
                            // becomes {0x1F, 0x0A}. A bad token, a token above FF or one past the
                            // buffer rejects the whole value.
                            tmp = Convert.ToInt32(buf, 16);
                        }
                        catch (FormatException)
                        {
                            error = true;
                            break;
                        }
                        catch (OverflowException)
                        {
                            error = true;
                            break;
                        }
                        // Base-16 conversion reads an eight-digit token as a two's-complement int,
                        // so "FFFFFFFF" arrives as -1 and needs the tmp < 0 test, while "100"
                        // arrives as 256. With BitSize 16, a third token finds count already at 2
                        // and fails the last test.
                        if (tmp < 0 || tmp > 255 || count >= updatedRawValue.Length)
                        {
                            error = true;
                            break;
                        }
                        // Parsing the decimal text of tmp gives the same byte as a cast would,
                        // since tmp is already known to lie from 0 to 255.
                        updatedRawValue[count++] = byte.Parse(tmp.ToString());
                    }
                }
                // The buffer is committed only when every token was accepted; a single bad token
                // discards the whole value and the method returns null.
                if (!error)
                {
                    updatedCoeOdEntryValue.RawValue = updatedRawValue;
                    success = true;
                }
            }
            return success ? updatedCoeOdEntryValue : null;
        }

        /// <summary>
        /// This method updates string value of coe od entry
        /// </summary>
        /// <param name="soeOdEntry">coe od entry to update</param>
        /// <param name="valueToWrite">new value of coe od entry</param>
        ///<returns>Byte array representation of new version o coe od value after update was performed</returns>
        private static EcEniSoeOdValue UpdateStringValue(EcEniSoeOdObject soeOdEntry, object valueToWrite)
        {
            // SoE twin of the string encoder with identical rules: NUL for an empty visible
            // string, a direct copy for unicode, and hex tokens into a BitSize / 8 buffer for
            // octet strings and integer arrays.
            var updatedCoeOdEntryValue = new EcEniSoeOdValue
            {
                Type = soeOdEntry.Value.Type
            };
            bool success = false;

            if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EVisibleString)
            {
                updatedCoeOdEntryValue.AsciiStringValue = (string)valueToWrite;
                if (updatedCoeOdEntryValue.AsciiStringValue.Length == 0)
                    updatedCoeOdEntryValue.AsciiStringValue = "\0";
                success = true;
            }
            if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EUnicodeString)
            {
                updatedCoeOdEntryValue.UnicodeStringValue = (string)valueToWrite;
                success = true;
            }
            if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EOctetString ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger16 ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger8 ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger32 ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EArrayOfUnsigned32)
            {
                // The buffer size is fixed by BitSize/8. Extra tokens reject the whole value, and
                // missing tokens stay zero.
                Byte[] updatedRawValue = new Byte[soeOdEntry.BitSize / 8];
                bool error = false;
                string dataStr = "";
                UInt32 count = 0;                
                Byte[] containerArray = valueToWrite as byte[];
                if (containerArray != null)
                {                  
                    dataStr = ConvertByteArrayToString(containerArray);                    
                }
                string containerStr = valueToWrite as string;
                if (containerStr != null)
                {
                    dataStr = containerStr;
                }

                foreach (string buf in dataStr.Trim().Split(' '))
                {
                    if (buf.Length > 0)
                    {
                        int tmp;
                        try
                        {
                            // Same base-16 conversion: "FFFFFFFF" becomes -1 and "1FFFFFFFF"
                            // overflows, and either rejects the value.
                            tmp = Convert.ToInt32(buf, 16);
                        }
                        catch (FormatException)
                        {
                            error = true;
                            break;
                        }
                        catch (OverflowException)
                        {
                            error = true;
                            break;
                        }
                        if (tmp < 0 || tmp > 255 || count >= updatedRawValue.Length)
                        {
                            error = true;
                            break;
                        }
                        updatedRawValue[count++] = byte.Parse(tmp.ToString());
                    }
                }
                if (!error)
                {
                    updatedCoeOdEntryValue.RawValue = updatedRawValue;
                    success = true;
                }
            }
            return success ? updatedCoeOdEntryValue : null;
        }
        /// <summary>
        /// This method updates value of coe od entry if it is of enum type
        /// </summary>
        /// <param name="coeOdEntry">coe od entry to update</param>
        /// <param name="enumValues">enumeration constants to validate</param>
        /// <param name="valueToWrite">new value of coe od entry</param>
        ///<returns>Byte array representation of new version o coe od value after update was performed</returns>
        private static EcEniCoeOdValue UpdateEnumValue(EcEniCoeOdEntry coeOdEntry,
            List<EcEniCoeOdEnumConstant> enumValues, object valueToWrite)
        {
            // Encodes a selection for boolean, bit and enumeration types. valueToWrite must be a
            // boxed int position. For booleans, position 0 means true, matching the True/False
            // table. For enumerations, the position picks a constant whose Value is stored. The
            // storage width follows the current raw value's length, then BitSize, then the
            // constant count. A non-int input or an out-of-range position returns null.
            var updatedCoeOdEntryValue = new EcEniCoeOdValue
            {
                Type = coeOdEntry.Value.Type
            };
            bool success = false;
            // The Assert is used as a failure test. Any value that is not a boxed int, even a long
            // or a string holding a number, is rejected here before any cast.
            if (Logger.InternalError.AssertArgument(valueToWrite is int,
                "UpdateEnumValue: valueToWrite has invalid type!"))
            {
                return null;
            }
            if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBoolean ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EBit)
            {
                // Position 0 is "True" in BoolConstants, so 0 stores true and any other int,
                // including 1 or -5, stores false.
                updatedCoeOdEntryValue.BooleanValue = (int)valueToWrite == 0;
                success = true;
            }
            else
            {
                var selectedIndex = (int)valueToWrite;
                // Bounds test on the position: for example, 3 with a three-constant list returns
                // null. enumValues is non-null here because CreateNewCoeOdValue routes a
                // non-boolean type to this method only when a description exists.
                if (selectedIndex < 0 || selectedIndex >= enumValues.Count)
                {
                    return null;
                }
                int enumValue = enumValues[selectedIndex].Value;

                var writeAttempted = false;
                // The existing value's byte count sets the width first: 1 byte stores 1, 2 bytes
                // store 2, and 3 or 4 bytes store 4. A longer raw value makes no attempt here and
                // falls through to BitSize. Convert throws an OverflowException when the
                // constant's Value does not fit, such as 300 in one byte, and also for negative
                // Values.
                if ((coeOdEntry.Value.RawValue != null) && (coeOdEntry.Value.RawValue.Length > 0))
                {
                    if (coeOdEntry.Value.RawValue.Length <= 1)
                    {
                        success = updatedCoeOdEntryValue.SetUint(Convert.ToByte(enumValue), 1);
                        writeAttempted = true;
                    }
                    else
                    {
                        if (coeOdEntry.Value.RawValue.Length <= 2)
                        {
                            success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(enumValue), 2);
                            writeAttempted = true;
                        }
                        else
                        {
                            if (coeOdEntry.Value.RawValue.Length <= 4)
                            {
                                success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(enumValue), 4);
                                writeAttempted = true;
                            }
                        }
                    }
                }

                // Without usable raw bytes, BitSize decides: up to 8 bits uses 1 byte, up to 16
                // bits uses 2, and anything larger uses 4. For example, a 12-bit entry stores 2
                // bytes.
                if (!writeAttempted && (coeOdEntry.BitSize > 0))
                {
                    writeAttempted = true;
                    if (coeOdEntry.BitSize <= 8)
                    {
                        success = updatedCoeOdEntryValue.SetUint(Convert.ToByte(enumValue), 1);
                    }
                    else
                    {
                        if (coeOdEntry.BitSize <= 16)
                        {
                            success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(enumValue), 2);
                        }
                        else
                        {
                            success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(enumValue), 4);
                        }
                    }
                }

                // Last resort when neither raw bytes nor a positive BitSize exist: 2 bytes for up
                // to 65535 constants, 4 bytes beyond that.
                if (!writeAttempted)
                {
                    if (enumValues.Count <= 0xFFFF)
                        success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(enumValue), 2);
                    else
                        success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(enumValue), 4);
                }
            }
            // success reflects the SetUint result for whichever width was chosen.
            return success ? updatedCoeOdEntryValue : null;
        }

        /// <summary>
        /// This method updates value of sercos coe od entry if it is of enum type
        /// </summary>
        /// <param name="soeOdEntry">coe od entry to update</param>
        /// <param name="enumValues">enumeration constants to validate</param>
        /// <param name="valueToWrite">new value of coe od entry</param>
        ///<returns>Byte array representation of new version o coe od value after update was performed</returns>
        private static EcEniSoeOdValue UpdateEnumValue(EcEniSoeOdObject soeOdEntry,
            List<EcEniSoeOdEnumConstant> enumValues, object valueToWrite)
        {
            // SoE twin of the enumeration encoder. It takes a boxed int position, treats 0 as true
            // for booleans, and uses the same raw-length, BitSize and constant-count order for the
            // storage width.
            var updatedCoeOdEntryValue = new EcEniSoeOdValue
            {
                Type = soeOdEntry.Value.Type
            };
            bool success = false;
            if (Logger.InternalError.AssertArgument(valueToWrite is int,
                "UpdateEnumValue: valueToWrite has invalid type!"))
            {
                return null;
            }
            if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBoolean ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EBit)
            {
                updatedCoeOdEntryValue.BooleanValue = (int)valueToWrite == 0;
                success = true;
            }
            else
            {
                var selectedIndex = (int)valueToWrite;
                if (selectedIndex < 0 || selectedIndex >= enumValues.Count)
                {
                    return null;
                }
                int enumValue = enumValues[selectedIndex].Value;

                var writeAttempted = false;
                if ((soeOdEntry.Value.RawValue != null) && (soeOdEntry.Value.RawValue.Length > 0))
                {
                    if (soeOdEntry.Value.RawValue.Length <= 1)
                    {
                        success = updatedCoeOdEntryValue.SetUint(Convert.ToByte(enumValue), 1);
                        writeAttempted = true;
                    }
                    else
                    {
                        if (soeOdEntry.Value.RawValue.Length <= 2)
                        {
                            success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(enumValue), 2);
                            writeAttempted = true;
                        }
                        else
                        {
                            if (soeOdEntry.Value.RawValue.Length <= 4)
                            {
                                success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(enumValue), 4);
                                writeAttempted = true;
                            }
                        }
                    }
                }

                if (!writeAttempted && (soeOdEntry.BitSize > 0))
                {
                    writeAttempted = true;
                    if (soeOdEntry.BitSize <= 8)
                    {
                        success = updatedCoeOdEntryValue.SetUint(Convert.ToByte(enumValue), 1);
                    }
                    else
                    {
                        if (soeOdEntry.BitSize <= 16)
                        {
                            success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(enumValue), 2);
                        }
                        else
                        {
                            success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(enumValue), 4);
                        }
                    }
                }

                if (!writeAttempted)
                {
                    if (enumValues.Count <= 0xFFFF)
                        success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt16(enumValue), 2);
                    else
                        success = updatedCoeOdEntryValue.SetUint(Convert.ToUInt32(enumValue), 4);
                }
            }
            return success ? updatedCoeOdEntryValue : null;
        }

        /// <summary>
        /// This method updates value of coe od entry
        /// </summary>
        /// <param name="coeOdEntry">coe od entry to update</param>
        /// <param name="valueToWrite">new value of coe od entry</param>
        ///<returns>Byte array representation of new version o coe od value after update was performed</returns>
        public static EcEniCoeOdValue CreateNewCoeOdValue(EcEniCoeOdEntry coeOdEntry, object valueToWrite)
        {
            // Entry point for encoding a new value without changing the entry. Null inputs return
            // null. Numeric types go to UpdateNumberValue, with its FormatException and
            // OverflowException turned into null. String and array types go to UpdateStringValue,
            // and booleans and other described types go to UpdateEnumValue. Types that match none
            // of the branches return null.
            if (Logger.InternalError.Assert(coeOdEntry != null,
                "EcTypeConverter.CreateNewCoeOdValue: coeOdEntry is null!"))
            {
                return null;
            }
            if (Logger.InternalError.Assert(valueToWrite != null,
                "EcTypeConverter.CreateNewCoeOdValue: valueToWrite is null!"))
            {
                return null;
            }

            // enumValues stays null when there is no description. That does no harm for booleans,
            // whose encoder never reads the list, and the enumeration branch otherwise requires a
            // description.
            List<EcEniCoeOdEnumConstant> enumValues = null;
            if (coeOdEntry.CoeOdEnumDescription != null)
            {
                enumValues = coeOdEntry.CoeOdEnumDescription.Constants;
            }

            EcEniCoeOdValue retVal;
            // The numeric range is checked first. Types inside it never reach the string or enum
            // branches below; booleans and bits lie below it and go to the enum branch.
            if (coeOdEntry.Value.Type >= EcEniCoeOdDataType.EByte &&
                coeOdEntry.Value.Type <= EcEniCoeOdDataType.EReal64)
            {
                // Only FormatException and OverflowException from the Convert calls are caught
                // here; the string and enumeration branches return their encoder's result
                // directly.
                try
                {
                    retVal = UpdateNumberValue(coeOdEntry, valueToWrite);
                }
                catch (FormatException)
                {
                    retVal = null;
                }
                catch (OverflowException)
                {
                    retVal = null;
                }
            }
            else if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EVisibleString ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EUnicodeString ||
                coeOdEntry.Value.Type >= EcEniCoeOdDataType.EBit1 && coeOdEntry.Value.Type <= EcEniCoeOdDataType.EBit8 ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EOctetString ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger16 ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger8 ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger32 ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EArrayOfUnsigned32)
            {
                return UpdateStringValue(coeOdEntry, valueToWrite);
            }
            else if (coeOdEntry.Value.Type == EcEniCoeOdDataType.EBoolean ||
                coeOdEntry.Value.Type == EcEniCoeOdDataType.EBit || coeOdEntry.CoeOdEnumDescription != null)
            {
                // The enum branch takes booleans and bits, and types outside the numeric range
                // that carry an enum description.
                return UpdateEnumValue(coeOdEntry, enumValues, valueToWrite);
            }
            else
            {
                // A type outside all three groups that has no description gets null.
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// This method updates value of sercos coe od entry
        /// </summary>
        /// <param name="soeOdEntry">coe od entry to update</param>
        /// <param name="valueToWrite">new value of coe od entry</param>
        ///<returns>Byte array representation of new version o coe od value after update was performed</returns>
        public static EcEniSoeOdValue CreateNewSoeOdValue(EcEniSoeOdObject soeOdEntry, object valueToWrite)
        {
            // SoE entry point with the same null checks and the same number, string and
            // enumeration routing as CreateNewCoeOdValue.
            if (Logger.InternalError.Assert(soeOdEntry != null,
                "EcTypeConverter.CreateNewSoeOdValue: soeOdEntry is null!"))
            {
                return null;
            }
            if (Logger.InternalError.Assert(valueToWrite != null,
                "EcTypeConverter.CreateNewSoeOdValue: valueToWrite is null!"))
            {
                return null;
            }

            List<EcEniSoeOdEnumConstant> enumValues = null;
            if (soeOdEntry.SoeOdEnumDescription != null)
            {
                enumValues = soeOdEntry.SoeOdEnumDescription.Constants;
            }

            EcEniSoeOdValue retVal;
            // The numeric range is checked first. Types inside it never reach the branches below;
            // booleans and bits lie below it and go to the enum branch.
            if (soeOdEntry.Value.Type >= EcEniSoeOdDataType.EByte &&
                soeOdEntry.Value.Type <= EcEniSoeOdDataType.EReal64)
            {
                // As on the CoE side, only FormatException and OverflowException from the numeric
                // encoder become a null result.
                try
                {
                    retVal = UpdateNumberValue(soeOdEntry, valueToWrite);
                }
                catch (FormatException)
                {
                    retVal = null;
                }
                catch (OverflowException)
                {
                    retVal = null;
                }
            }
            else if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EVisibleString ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EUnicodeString ||
                soeOdEntry.Value.Type >= EcEniSoeOdDataType.EBit1 && soeOdEntry.Value.Type <= EcEniSoeOdDataType.EBit8 ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EOctetString ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger16 ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger8 ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EArrayOfInteger32 ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EArrayOfUnsigned32)
            {
                return UpdateStringValue(soeOdEntry, valueToWrite);
            }
            else if (soeOdEntry.Value.Type == EcEniSoeOdDataType.EBoolean ||
                soeOdEntry.Value.Type == EcEniSoeOdDataType.EBit || soeOdEntry.SoeOdEnumDescription != null)
            {
                return UpdateEnumValue(soeOdEntry, enumValues, valueToWrite);
            }
            else
            {
                retVal = null;
            }
            return retVal;
        }
        #endregion

        #region ConvertByteArray methods
        /// <summary>
        /// This method  converts byte array to string
        /// </summary>
        /// <param name="data">byte array to convert</param>
        /// <returns>Returns string representation of byte array.</returns>
        public static String ConvertByteArrayToString(Byte[] data)
        {
            // BitConverter.ToString gives "1F-0A", and replacing the dashes with spaces yields "1F
            // 0A", the form ConvertStringToByteArray reads back. Both a null array and an empty
            // array give an empty string.
            return data != null ? BitConverter.ToString(data).Replace("-", " ") : String.Empty;
        }

        /// <summary>
        /// Converts format string fe. "1F00101" or "1F001 01" to byte array
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] ConvertStringToByteArrayNoBlanks(String data)
        {
            // Splits unspaced hex into two-character tokens and hands them to
            // ConvertStringToByteArray, so "1F0010" becomes "1F 00 10 " and then {0x1F, 0x00,
            // 0x10}. A null argument is rejected by the assert. Any exception, such as the
            // Substring failure on an odd-length string like "1F0", turns into null.
            if (Logger.InternalError.AssertArgument(data != null, "EcTypeConverter.ConvertStringToByteArrayNoBlanks(): data is null!"))
            {
                return null;
            }
            try
            {
                string fixedData = "";
                // Each pass takes exactly two characters, so the input length must be even; the
                // trailing space after the last pair is removed by the Trim in
                // ConvertStringToByteArray.
                for (int i = 0; i < data.Length; i += 2)
                {
                    fixedData += data.Substring(i, 2);
                    fixedData += " ";
                }
                return ConvertStringToByteArray(fixedData);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This method converts string to byte array
        /// </summary>
        /// <param name="data">string to convert</param>
        /// <returns>Returns byte array representation of string.</returns>
        public static Byte[] ConvertStringToByteArray(String data)
        {
            // Parses space-separated hex tokens, one byte each, into an array with one element per
            // token. Null or empty text returns null, as does any token that cannot be read as hex
            // or lies outside 0 to FF. So "1F 0A" gives {0x1F, 0x0A}, while "1F 1G" or "1F 100"
            // gives null. Surrounding spaces are trimmed first.
            if (String.IsNullOrEmpty(data))
                return null;

            String[] hexValues = data.Trim().Split(' ');
            if (hexValues.Length > 0)
            {
                Byte[] retVal = new Byte[hexValues.Length];
                for (int i = 0; i < hexValues.Length; i++)
                {
                    int tmp;
                    try
                    {
                        tmp = Convert.ToInt32(hexValues[i], 16);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    // Base-16 conversion can yield negative ints, for example -1 from "FFFFFFFF",
                    // so the lower bound is needed as well as the upper one.
                    if (tmp < 0 || tmp > 0xFF)
                        return null;
                    retVal[i] = byte.Parse(tmp.ToString());
                }
                return retVal;
            }
            return null;
        }

        /// <summary>
        /// This method converts raw value of coe object dictionary entry to string and
        /// if object dictionary entry is a string (EO_VS or EO_US) then it surrounds converted string with " characters
        /// </summary>
        /// <param name="data">object dictionary entry object to convert</param>
        /// <returns></returns>
        public static string ConvertToByteArrayAsString(object data)
        {
            // Normalizes hex text into the spaced upper-case form. Strings of four or more
            // characters without a space are split into pairs, anything else is read as
            // space-separated tokens, and the parsed bytes are printed back. So "1f00" becomes "1F
            // 00" and "1f" becomes "1F". Text that fails to parse, a non-string argument and an
            // empty string each return an empty string.
            try
            {
                string dataString = data as string;
                if (dataString == null)
                    return "";
                if (dataString.Length > 0)
                {
                    Byte[] tmp;
                    // Strings shorter than four characters take the spaced path even without a
                    // space. So "1F" is a single token, while "1F0" as a single token is 0x1F0,
                    // which is above FF and returns an empty string.
                    if (dataString.Length >= 4 && dataString.IndexOf(' ') == -1)
                    {
                        tmp = ConvertStringToByteArrayNoBlanks(dataString);
                    }
                    else
                    {
                        tmp = ConvertStringToByteArray(dataString);
                    }
                    if (null != tmp)
                        return ConvertByteArrayToString(tmp);
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

        #region ConvertValue methods

        /// <summary>
        /// This method convert object dictionary entry to string
        /// </summary>
        /// <param name="coeOdObject">object dictionary entry object to convert</param>
        /// <param name="newValue">object to convert</param>
        /// <returns>Returns string representation of object dictionary entry</returns>
        public static string CoeOdEntryValueToByteArrayString(EcEniCoeOdEntry coeOdObject, object newValue)
        {
            // Encodes newValue for the entry's type and prints the resulting bytes as spaced hex,
            // so a two-byte type gives two hex pairs. Null arguments return null. A value the
            // encoder rejects returns an empty string, as does a value object without raw bytes.
            if (Logger.InternalError.Assert(coeOdObject != null,
                "EcTypeConverter.CoeOdEntryValueToByteArrayString: coeOdObject is null!"))
            {
                return null;
            }
            if (Logger.InternalError.Assert(newValue != null,
                "EcTypeConverter.CoeOdEntryValueToByteArrayString: newValue is null!"))
            {
                return null;
            }
            var tmp = CreateNewCoeOdValue(coeOdObject, newValue);
            if (tmp == null)
                return "";
            return ConvertByteArrayToString(tmp.RawValue);     
        }

        /// <summary>
        /// This method convert sercos object dictionary channel entry to string
        /// </summary>
        /// <param name="soeOdObject">object dictionary entry object to convert</param>
        /// <param name="newValue">object to convert</param>
        /// <returns>Returns string representation of object dictionary entry</returns>
        public static string SoeOdEntryValueToByteArrayString(EcEniSoeOdObject soeOdObject, object newValue)
        {
            // SoE twin: it encodes with CreateNewSoeOdValue and prints RawValue as hex pairs,
            // returning null for null arguments and an empty string for a rejected value.
            if (Logger.InternalError.Assert(soeOdObject != null,
                "EcTypeConverter.SoeOdEntryValueToByteArrayString: soeOdObject is null!"))
            {
                return null;
            }
            if (Logger.InternalError.Assert(newValue != null,
                "EcTypeConverter.SoeOdEntryValueToByteArrayString: newValue is null!"))
            {
                return null;
            }
            var tmp = CreateNewSoeOdValue(soeOdObject, newValue);
            if (tmp == null)
                return "";
            return ConvertByteArrayToString(tmp.RawValue);
        }

        /// <summary>
        /// This method converts string to object dictionary entry
        /// </summary>
        /// <param name="coeOdObject">object dictionary entry object to update</param>
        /// <param name="newValue">new value of object dictionary entry</param>
        /// <returns></returns>
        public static object CoeOdEntryByteArrayStringToValue(EcEniCoeOdEntry coeOdObject, String newValue)
	    {
            // Decodes hex text as if it were the entry's raw value. The entry's RawValue is
            // swapped for the parsed bytes, ConvertCoeOdEntry runs, and the old bytes are put
            // back, so the entry ends unchanged. Null arguments return a boxed false rather than
            // null. For non-boolean, non-enumeration types, text that does not parse leaves
            // RawValue null for the call, so the result is the zero or empty default for missing
            // bytes.
            if (Logger.InternalError.Assert(coeOdObject != null,
                "EcTypeConverter.CoeOdEntryByteArrayStringToValue: coeOdObject is null!"))
            {
                return false;
            }
            if (Logger.InternalError.Assert(newValue != null,
                "EcTypeConverter.CoeOdEntryByteArrayStringToValue: newValue is null!"))
            {
                return false;
            }
            // The previous array reference is held in tmp and assigned back after decoding; the
            // entry's Value object itself is never replaced.
            var tmp = coeOdObject.Value.RawValue;
            coeOdObject.Value.RawValue = ConvertStringToByteArray(newValue);
            object retVal = ConvertCoeOdEntry(coeOdObject);
            coeOdObject.Value.RawValue = tmp;
            return retVal;
	    }

        /// <summary>
        /// This method converts string to sercos object dictionary channel entry
        /// </summary>
        /// <param name="soeOdObject">object dictionary entry object to update</param>
        /// <param name="newValue">new value of object dictionary entry</param>
        /// <returns></returns>
        public static object SoeOdEntryByteArrayStringToValue(EcEniSoeOdObject soeOdObject, String newValue)
        {
            // SoE twin of the swap, decode and restore sequence, also returning a boxed false for
            // null arguments.
            if (Logger.InternalError.Assert(soeOdObject != null,
                "EcTypeConverter.SoeOdEntryByteArrayStringToValue: soeOdObject is null!"))
            {
                return false;
            }
            if (Logger.InternalError.Assert(newValue != null,
                "EcTypeConverter.SoeOdEntryByteArrayStringToValue: newValue is null!"))
            {
                return false;
            }
            var tmp = soeOdObject.Value.RawValue;
            soeOdObject.Value.RawValue = ConvertStringToByteArray(newValue);
            object retVal = ConvertSoeOdEntry(soeOdObject);
            soeOdObject.Value.RawValue = tmp;
            return retVal;
        }

        /// <summary>
        /// This method converts object dictionary entry to string
        /// </summary>
        /// <param name="coeOdObject">object dictionary entry object to convert</param>
        /// <param name="newValue">object to convert</param>
        /// <returns>Returns string representation of object dictionary entry</returns>
        public static string CoeOdEntryValueToString(EcEniCoeOdEntry coeOdObject, object newValue)
        {
            // Encodes newValue for the entry's type and then formats that candidate with the
            // init-command formatter. An enumeration value becomes a constant name and an octet
            // string comes back as spaced hex. Null arguments give null, and a rejected value
            // gives an empty string.
            if (Logger.InternalError.Assert(coeOdObject != null,
                "EcTypeConverter.CoeOdEntryValueToString: coeOdObject is null!"))
            {
                return null;
            }
            if (Logger.InternalError.Assert(newValue != null,
                "EcTypeConverter.CoeOdEntryValueToString: newValue is null!"))
            {
                return null;
            }
            var tmp = CreateNewCoeOdValue(coeOdObject, newValue);
            if (tmp == null)
                return "";
            // The entry is passed only for its type and description, and the data comes from the
            // new value object, so nothing is swapped here.
            return ConvertCoeOdEntryToStringForInitCmds(coeOdObject, tmp);
        }

        /// <summary>
        /// This method converts sercos object dictionary channel entry to string
        /// </summary>
        /// <param name="soeOdObject">object dictionary entry object to convert</param>
        /// <param name="newValue">object to convert</param>
        /// <returns>Returns string representation of object dictionary entry</returns>
        public static string SoeOdEntryValueToString(EcEniSoeOdObject soeOdObject, object newValue)
        {
            // SoE twin that encodes with CreateNewSoeOdValue and formats with the SoE init-command
            // formatter, with the same null and empty results.
            if (Logger.InternalError.Assert(soeOdObject != null,
                "EcTypeConverter.SoeOdEntryValueToString: soeOdObject is null!"))
            {
                return null;
            }
            if (Logger.InternalError.Assert(newValue != null,
                "EcTypeConverter.SoeOdEntryValueToString: newValue is null!"))
            {
                return null;
            }
            var tmp = CreateNewSoeOdValue(soeOdObject, newValue);
            if (tmp == null)
                return "";
            return ConvertSoeOdEntryToStringForInitCmds(soeOdObject, tmp);
        }

        /// <summary>
        /// This method converts object dictionary entry to string
        /// </summary>
        /// <param name="coeOdObject">object dictionary entry object to convert</param>
        /// <param name="newValue">object to convert</param>
        /// <returns>Returns string representation of object dictionary entry</returns>
        public static string CoeOdEntryValueToFormattedString(EcEniCoeOdEntry coeOdObject, object newValue)
        {
            // Encodes newValue, then formats it as display text. The new bytes are lent to the
            // entry's RawValue while ConvertCoeOdEntryToString runs, and the old bytes are
            // restored afterwards. Null arguments give null, and a rejected value gives an empty
            // string.
            if (Logger.InternalError.Assert(coeOdObject != null,
                "EcTypeConverter.CoeOdEntryValueToFormattedString: coeOdObject is null!"))
            {
                return null;
            }
            if (Logger.InternalError.Assert(newValue != null,
                "EcTypeConverter.CoeOdEntryValueToFormattedString: newValue is null!"))
            {
                return null;
            }
            var tmp = CreateNewCoeOdValue(coeOdObject, newValue);
            if (tmp == null)
                return "";
            // Only the RawValue reference is swapped, so the display shows the new bytes read
            // under the entry's existing type and description.
            var prev = coeOdObject.Value.RawValue;
            coeOdObject.Value.RawValue = tmp.RawValue;
            string retVal = ConvertCoeOdEntryToString(coeOdObject);
            coeOdObject.Value.RawValue = prev;
            return retVal;
        }

        /// <summary>
        /// This method converts sercos object dictionary channel entry to string
        /// </summary>
        /// <param name="soeOdObject">object dictionary entry object to convert</param>
        /// <param name="newValue">object to convert</param>
        /// <returns>Returns string representation of object dictionary entry</returns>
        public static string SoeOdEntryValueToFormattedString(EcEniSoeOdObject soeOdObject, object newValue)
        {
            // SoE twin of the lend, format and restore sequence, using ConvertSoeOdEntryToString
            // for the text.
            if (Logger.InternalError.Assert(soeOdObject != null,
                "EcTypeConverter.SoeOdEntryValueToFormattedString: soeOdObject is null!"))
            {
                return null;
            }
            if (Logger.InternalError.Assert(newValue != null,
                "EcTypeConverter.SoeOdEntryValueToFormattedString: newValue is null!"))
            {
                return null;
            }
            var tmp = CreateNewSoeOdValue(soeOdObject, newValue);
            if (tmp == null)
                return "";
            var prev = soeOdObject.Value.RawValue;
            soeOdObject.Value.RawValue = tmp.RawValue;
            string retVal = ConvertSoeOdEntryToString(soeOdObject);
            soeOdObject.Value.RawValue = prev;
            return retVal;
        }
        #endregion

        /// <summary>
        /// Converts a string representation to an int64 of an number. A string starting with '0x" will be converted to hex.
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static UInt64 ConvertNum(String num, bool signed = false)
        {
            // Parses decimal or "0x"-prefixed hex text into a UInt64, and returns 0 for null or
            // unparsable text. Only the lower-case prefix is recognized, so "0x1A" gives 26 while
            // "0X1A" gives 0. With signed set, decimal text is read as Int64 and reinterpreted, so
            // "-1" gives 18446744073709551615 in the default unchecked context; without it, "-1"
            // gives 0.
            if (num == null)
                return 0;
            if (num.StartsWith("0x"))
            {
                UInt64 val;
                // AllowHexSpecifier on its own admits no sign and no surrounding spaces, so "0x-1"
                // and "0x 1A" give 0.
                if (UInt64.TryParse(num.Replace("0x", ""), NumberStyles.AllowHexSpecifier, null, out val)) return val;
            }
            else
            {
                if (signed)
                {
                    Int64 val;
                    if (Int64.TryParse(num, out val)) return (UInt64)val;
                }
                else
                {
                    UInt64 val;
                    if (UInt64.TryParse(num, out val))
                        return val;
                }
            }
            return 0;
        }

        /// <summary>
        /// Testing if a certain bit in a Byte (bitNumber 0-7) is set and return a boolean if this is the case
        /// </summary>
        /// <param name="b"></param>
        /// <param name="bitNumber"></param>
        /// <returns>true if the bit is set</returns>
        public static bool GetBit(Byte b, int bitNumber)
        {
            // Bit 0 is the least significant bit, so in 0x05 bits 0 and 2 are set. The shift is
            // done on an int, so bit numbers 8 to 31 test bits the byte does not have and return
            // false.
            return ((b & (1 << bitNumber)) != 0);
        }

        /// <summary>
        /// Sets (true) or unsets (false) a certain bit (0-7) of a Byte refered by target.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="bitNumber"></param>
        /// <param name="value"></param>
        public static void SetBits(ref Byte target, int bitNumber, bool value)
        {
            // Sets or clears one bit in place through the ref parameter: 0x05 with bit 1 set
            // becomes 0x07, and 0x05 with bit 0 cleared becomes 0x04. A bit number above 7 is cut
            // off by the byte cast, so the byte comes back unchanged.
            if (value)
            {
                target = (Byte)(target | (Byte)(1 << bitNumber));
            }
            else
            {
                target = (Byte)(target & ~(Byte)(1 << bitNumber));
            }
        }

        /// <summary>
        /// This method converts the value within a byte array to a formatted string
        /// </summary>
        /// <param name="itemData">itemdata</param>
        /// <param name="itemOffset">offset for items</param>
        /// <param name="subItemOffset">offset for subitems (starts at LSB 0, upwards to MSB)</param>
        /// <param name="length">length</param>
        /// <param name="type">objecttype</param>
        /// <returns></returns>
        public static string ReadItemValueAsString(byte[] itemData, uint itemOffset, uint subItemOffset, uint length, string type)
        {
            // Reads a field with bit types always returned as numbers, never as bool, and formats
            // the result as decimal followed by hex in parentheses. For example, a 3-bit field
            // holding 5 gives "5 (0x05)". When ReadItemValue returns its "0" fallback string, the
            // hex format codes do not apply to a string and the text becomes "0 (0x0)".
            var result = ReadItemValue(itemData, itemOffset, subItemOffset, length, type, false);

            return ConvertNumericValueToString(result, length);
        }

        private static string ConvertValueToString(object value, uint bitLength, bool useHexFormat)
        {
            // Renders one value as decimal or hex text, first turning a bool into byte 1 or 0. In
            // hex mode, any field of 8 bits or fewer uses two digits. Wider fields pad to the
            // width of the value's .NET type, and 64-bit values use eight digits only as a
            // minimum, so a longer value keeps all its digits.
            if (value is bool)
                value = ((bool)value) ? (Byte)1 : (Byte)0;

            if (useHexFormat)
            {
                // Small fields use two digits even when the value is an Int32, as ReadItemValue
                // returns for bit fields, so 5 prints "0x05".
                if (bitLength <= 8)
                {
                    return string.Format("0x{0:X2}", value);
                }
                if (value is Byte)
                    return string.Format("0x{0:X2}", value);
                if (value is UInt16)
                    return string.Format("0x{0:X4}", value);
                if (value is UInt32)
                    return string.Format("0x{0:X8}", value);
                if (value is UInt64)
                    return string.Format("0x{0:X8}", value);
                // Negative signed values print their two's-complement digits; for example, Int16
                // -2 in a 16-bit field prints "0xFFFE".
                if (value is sbyte)
                    return string.Format("0x{0:X2}", value);
                if (value is Int16)
                    return string.Format("0x{0:X4}", value);
                if (value is Int32)
                    return string.Format("0x{0:X8}", value);
                // Int64 values use an eight-digit minimum, so -1 prints all sixteen F digits.
                return string.Format("0x{0:X8}", value);
            }
            return value.ToString();
        }

        /// <summary>
        /// Convert a value to String using decimal and hex representations
        /// </summary>
        public static string ConvertNumericValueToString(object value, uint bitLength)
        {
            // Combines the two renderings as "decimal (hex)"; for example, a UInt16 4096 in a
            // 16-bit field gives "4096 (0x1000)". A null value is rejected by the assert and
            // returns null.
            if (Logger.InternalError.Assert(value != null,
                "EcTypeConverter.ConvertNumericValueToString: value is null!"))
            {
                return null;
            }
            var dezFormat = ConvertValueToString(value, bitLength, false);
            var hexFormat = ConvertValueToString(value, bitLength, true);

            return string.Format("{0} ({1})", dezFormat, hexFormat);
        }        

        /// <summary>
        /// Generic method to read object value with a certain lengt at a certain offset and convert it to its appropriate type (like System.Int32)
        /// </summary>
        /// <param name="itemData">byte array for values</param>
        /// <param name="itemOffset">offset of data</param>
        /// <param name="subItemOffset">offset for subitems (starts at LSB 0, upwards to MSB)</param>
        /// <param name="length">length of input data</param>
        /// <param name="type">object type</param>
        /// <param name="bitAsBool">set true to read 1-bit type as boolean</param>
        public static object ReadItemValue(byte[] itemData, uint itemOffset, uint subItemOffset, uint length, string type, bool bitAsBool)
        {
            object val;

            // Reads one field out of a raw byte buffer. Fields shorter than 8 bits are extracted
            // bit by bit from a single byte. Longer fields copy length / 8 bytes into a temporary
            // value object and interpret them by type name. Missing data, a short buffer or any
            // exception gives the string "0", an unknown type name gives the copied bytes as hex
            // text, and bitAsBool turns a 1-bit field into a bool.
            if (itemData == null || itemData.Length <= itemOffset || type == null)
                return "0";

            try
            {
                // Bit path. Only the single byte at itemOffset is loaded, so the field has to fit
                // inside it; any bit whose position passes 7 reads as 0 through GetBit.
                if (length < 8) //will not work for bit arrs!
                {
                    Int32 res = 0;

                    // A bit offset of 8 or more is folded into the byte offset: itemOffset 2 with
                    // subItemOffset 11 becomes itemOffset 3 with subItemOffset 3. The earlier
                    // bounds check used the original itemOffset, so a folded offset past the end
                    // throws, and the catch turns that into "0".
                    if (subItemOffset >= 8)
                    {
                        var itemOffsetFactor = subItemOffset / 8;
                        itemOffset += itemOffsetFactor;
                        subItemOffset -= itemOffsetFactor * 8;
                    }

                    Byte b = itemData[itemOffset];
                    // Bit subItemOffset + i of the source lands in bit i of res. With 0x34,
                    // subItemOffset 2 and length 3, source bits 2, 3 and 4 are 1, 0 and 1, giving
                    // 5.
                    for (Int32 i = 0; i < length; i++)
                    {
                        if (GetBit(b, (Byte)subItemOffset + i))
                        {
                            Int32 k = 1 << i;
                            res |= k;
                        }
                    }

                    //just return the int value
                    if (length == 1 && bitAsBool)
                        val = (res == 1);
                    else
                        val = res;

                }
                else
                {
                    // Byte path. The start is itemOffset plus the whole bytes of subItemOffset,
                    // and length / 8 truncates, so a 12-bit field copies one byte. The buffer must
                    // hold start + length / 8 bytes, or the result is "0".
                    if (itemData.Length >= (itemOffset + (subItemOffset / 8) + (length / 8)))
                    {
                        byte[] newData = new byte[(length / 8)];
                        for (UInt32 i = 0; i < (length / 8); i++)
                        {
                            newData[i] = itemData[(int)(itemOffset + (subItemOffset / 8) + i)];
                        }

                        EcEniCoeOdValue newValue = new EcEniCoeOdValue { RawValue = newData };
                        // The hex text of the copied bytes is the default result and is kept when
                        // the type name matches none of the lists below, for example "1F 00" for
                        // an unrecognized two-byte type.
                        val = ConvertByteArrayToString(newData);

                        // Type names are compared case-sensitively with Equals. The lists are
                        // separate if-chains, but a single string can equal only one name, so at
                        // most one assignment runs. 24-bit names read a 32-bit accessor, and 40 to
                        // 56-bit names read a 64-bit accessor.
                        if (type.Equals("USINT"))
                            val = newValue.Uint8Value;
                        else if (type.Equals("UINT"))
                            val = newValue.Uint16Value;
                        else if (type.Equals("UINT24"))
                            val = newValue.Uint32Value;
                        else if (type.Equals("UDINT"))
                            val = newValue.Uint32Value;
                        else if (type.Equals("UINT40"))
                            val = newValue.Uint64Value;
                        else if (type.Equals("UINT48"))
                            val = newValue.Uint64Value;
                        else if (type.Equals("UINT56"))
                            val = newValue.Uint64Value;
                        else if (type.Equals("ULINT"))
                            val = newValue.Uint64Value;

                        if (type.Equals("BYTE"))
                            val = newValue.Uint8Value;
                        else if (type.Equals("WORD"))
                            val = newValue.Uint16Value;
                        else if (type.Equals("DWORD"))
                            val = newValue.Uint32Value;

                        if (type.Equals("SINT"))
                            val = newValue.Int8Value;
                        else if (type.Equals("INT"))
                            val = newValue.Int16Value;
                        else if (type.Equals("INT24"))
                            val = newValue.Int32Value;
                        else if (type.Equals("DINT"))
                            val = newValue.Int32Value;
                        else if (type.Equals("INT40"))
                            val = newValue.Int64Value;
                        else if (type.Equals("INT48"))
                            val = newValue.Int64Value;
                        else if (type.Equals("INT56"))
                            val = newValue.Int64Value;
                        else if (type.Equals("LINT"))
                            val = newValue.Int64Value;

                        // REAL returns a float and LREAL returns a double.
                        if (type.Equals("REAL"))
                            val = newValue.Real32Value;
                        else if (type.Equals("LREAL"))
                            val = newValue.Real64Value;
                    }
                    else
                    {
                        val = "0";
                    }
                }
            }
            catch
            {
                // Any exception, such as an index past the end after offset folding, returns the
                // string "0" rather than a number, so callers get a different type on failure.
                return "0";
            }

            return val;
        }

        /// <summary>
        /// Generic method to write an object value with a certain length at a certain offset and convert it to its appropriate type (like System.Int32). Subitem based writing has not been tested in all scenarios yet. 1-bit type writing has been implemented without full testing.
        /// </summary>
        /// <param name="itemData">byte array for values</param>
        /// <param name="itemOffset">offset of data</param>
        /// <param name="subItemOffset">offset for subitems (starts at LSB 0, upwards to MSB)</param>
        /// <param name="length">length of input data</param>
        /// <param name="type">object type</param>
        /// <param name="newValue">new value to write to object</param>
        /// <returns></returns>
        public static byte[] WriteItemValue(byte[] itemData, uint itemOffset, uint subItemOffset, uint length, string type, string newValue)
        {
            // Builds the bytes for a new field value without changing itemData. For fields under 8
            // bits, it returns a one-byte array holding the whole containing byte with the field's
            // bits replaced. For byte-sized fields, it returns the encoded value of the type named
            // by type. Null or out-of-range input, a too-short buffer or any exception returns
            // null.
            if (Logger.InternalError.Assert(newValue != null,
                "EcTypeConverter.WriteItemValue: newValue is null!"))
            {
                return null;
            }
            if (itemData == null || itemData.Length <= itemOffset || type == null)
                return null;

            try
            {
                // newValue is parsed once as unsigned decimal or "0x" hex for the unsigned and bit
                // paths; text it cannot read, including negative numbers, becomes 0.
                var res = ConvertNum(newValue);

                byte[] retArray = null;

                if (length < 8) //will not work for bit arrs!
                {
                    // Bit offsets of 8 or more are folded into the byte offset exactly as in
                    // ReadItemValue.
                    if (subItemOffset >= 8)
                    {
                        var itemOffsetFactor = subItemOffset / 8;
                        itemOffset += itemOffsetFactor;
                        subItemOffset -= itemOffsetFactor * 8;
                    }

                    // b is a copy of the buffer byte, so itemData itself is never modified; bit i
                    // of res is written to bit subItemOffset + i. With 0x34, subItemOffset 2,
                    // length 3 and newValue "2", bits 2 to 4 become 0, 1 and 0, and the result is
                    // 0x28. Only the low 8 bits of res are tested, because it is cast to byte.
                    Byte b = itemData[itemOffset];
                    for (Int32 i = 0; i < length; i++)
                    {
                        if (GetBit((Byte)res, i))
                        {
                            SetBits(ref b, (byte)(subItemOffset + i), true);
                        }
                        else
                        {
                            SetBits(ref b, (byte)(subItemOffset + i), false);
                        }
                    }
                    // The returned array holds only the modified byte, not its position, and after
                    // folding that position differs from the itemOffset that was passed in.
                    retArray = new byte[1];
                    retArray[0] = b;

                }
                else
                {
                    //check if byte array has enough fields
                    if (itemData.Length >= (itemOffset + (subItemOffset / 8) + (length / 8)))
                    {
                        // The value object starts from newValue read as spaced hex, and that is
                        // what an unrecognized type name returns. A recognized name then stores
                        // its own encoding below. Decimal "26" read as hex here is 0x26, while
                        // ConvertNum reads it as 26.
                        EcEniCoeOdValue updatedVal = new EcEniCoeOdValue {RawValue = ConvertStringToByteArray(newValue)};

                        // Unsigned names store the ConvertNum result in 1, 2, 4 or 8 bytes, with
                        // 24-bit names stored in 4 bytes and 40 to 56-bit names in 8.
                        if (type.Equals("USINT"))
                            updatedVal.SetUint(res, 1);
                        else if (type.Equals("UINT"))
                            updatedVal.SetUint(res, 2);
                        else if (type.Equals("UINT24") || type.Equals("UDINT"))
                            updatedVal.SetUint(res, 4);
                        else if (type.Equals("UINT40") || type.Equals("UINT48") || type.Equals("UINT56") || type.Equals("ULINT"))
                            updatedVal.SetUint(res, 8);

                        if (type.Equals("BYTE"))
                            updatedVal.SetUint(res, 1);
                        else if (type.Equals("WORD"))
                            updatedVal.SetUint(res, 2);
                        else if (type.Equals("DWORD"))
                            updatedVal.SetUint(res, 4);

                        // Signed names reparse newValue with signed set, so "-1" becomes -1 as a
                        // long. It is parsed for every type but used only by the signed names.
                        var val = (long)ConvertNum(newValue, true);
                        if (type.Equals("SINT"))
                            updatedVal.SetInt(val, 1);
                        else if (type.Equals("INT"))
                            updatedVal.SetInt(val, 2);
                        else if (type.Equals("INT24") || type.Equals("DINT"))
                            updatedVal.SetInt(val, 4);
                        else if (type.Equals("INT40") || type.Equals("INT48") || type.Equals("INT56") || type.Equals("LINT"))
                            updatedVal.SetInt(val, 8);

                        // REAL and LREAL parse newValue with float.Parse and double.Parse in the
                        // current culture, so whether "1,5" or "1.5" is accepted depends on the
                        // machine's decimal separator. A parse failure is caught and returns null.
                        if (type.Equals("REAL"))
                            updatedVal.Real32Value = float.Parse(newValue);
                        else if (type.Equals("LREAL"))
                            updatedVal.Real64Value = double.Parse(newValue);

                        // The returned array is whatever RawValue the value object holds after the
                        // stores; it is not merged into itemData.
                        retArray = updatedVal.RawValue;
                    }
                }

                return retArray;
                
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// This method generates an existing CANOpen or EtherCAT datatype by a giving length
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static string GenerateTypeByLength(uint c)
        {
            // Maps a bit length to a type name. Whole-byte lengths from 8 to 64 give the unsigned
            // names that ReadItemValue and WriteItemValue understand, so 16 gives "UINT". Every
            // other length, including 0, 12 and 72, gives text such as "12 BITs".
            if (c % 8 == 0) //only possibility for byte types
            {
                switch (c)
                {
                    case 8:return "USINT";
                    case 16: return "UINT";
                    case 24: return "UINT24";
                    case 32: return "UDINT";
                    case 40: return "UINT40";
                    case 48: return "UINT48";
                    case 56: return "UINT56";
                    case 64: return "ULINT";
                }
            }
            return string.Format("{0} BITs", c);
        }

        /// <summary>
        /// This method is required for storing xml configuration with encrypted flag set.
        /// </summary>
        /// <param name="data">string to encrypt</param>
        /// <returns></returns>
        public static string GenerateHash(string data)
        {
            // Hashes the UTF-8 bytes of data with MD5 and prints the 16-byte digest as spaced
            // upper-case hex: 47 characters in all, 16 pairs and 15 spaces. A null argument
            // returns null through the argument assert.
            if (Logger.InternalError.AssertArgument(data != null,
                "EcTypeConverter.GenerateHash: data is null!"))
            {
                return null;
            }
            // The using block disposes the MD5 instance once the single hash is computed.
            using (MD5 md5 = MD5.Create())
            {
                return ConvertByteArrayToString(md5.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }
    }
}
