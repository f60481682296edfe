using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// Names of the CoE data types as used in ESI dictionaries, and their parsing.
    /// </summary>
    public static class EcEniCoeOdDataTypeHelper
    {
        /// <summary>
        /// Parse maps names back by searching these values, so each name must occur only once.
        /// </summary>
        static readonly Dictionary<EcEniCoeOdDataType, string> Names = new Dictionary<EcEniCoeOdDataType, string>
        {
            { EcEniCoeOdDataType.EBoolean, "BOOL" }, { EcEniCoeOdDataType.EBit, "BIT" }, { EcEniCoeOdDataType.EByte, "BYTE" },
            { EcEniCoeOdDataType.EWord, "WORD" }, { EcEniCoeOdDataType.EDword, "DWORD" },
            { EcEniCoeOdDataType.EBit1, "BIT1" }, { EcEniCoeOdDataType.EBit2, "BIT2" }, { EcEniCoeOdDataType.EBit3, "BIT3" },
            { EcEniCoeOdDataType.EBit4, "BIT4" }, { EcEniCoeOdDataType.EBit5, "BIT5" }, { EcEniCoeOdDataType.EBit6, "BIT6" },
            { EcEniCoeOdDataType.EBit7, "BIT7" }, { EcEniCoeOdDataType.EBit8, "BIT8" },
            { EcEniCoeOdDataType.EBitArr8, "BITARR8" }, { EcEniCoeOdDataType.EBitArr16, "BITARR16" }, { EcEniCoeOdDataType.EBitArr32, "BITARR32" },
            { EcEniCoeOdDataType.EInteger8, "SINT" }, { EcEniCoeOdDataType.EInteger16, "INT" }, { EcEniCoeOdDataType.EInteger24, "INT24" },
            { EcEniCoeOdDataType.EInteger32, "DINT" }, { EcEniCoeOdDataType.EInteger40, "INT40" }, { EcEniCoeOdDataType.EInteger48, "INT48" },
            { EcEniCoeOdDataType.EInteger56, "INT56" }, { EcEniCoeOdDataType.EInteger64, "LINT" },
            { EcEniCoeOdDataType.EUnsigned8, "USINT" }, { EcEniCoeOdDataType.EUnsigned16, "UINT" }, { EcEniCoeOdDataType.EUnsigned24, "UINT24" },
            { EcEniCoeOdDataType.EUnsigned32, "UDINT" }, { EcEniCoeOdDataType.EUnsigned40, "UINT40" }, { EcEniCoeOdDataType.EUnsigned48, "UINT48" },
            { EcEniCoeOdDataType.EUnsigned56, "UINT56" }, { EcEniCoeOdDataType.EUnsigned64, "ULINT" },
            { EcEniCoeOdDataType.EReal32, "REAL" }, { EcEniCoeOdDataType.EReal64, "LREAL" },
            { EcEniCoeOdDataType.ETimeOfDay, "TIME_OF_DAY" }, { EcEniCoeOdDataType.ETimeDifference, "TIME_DIFFERENCE" },
            { EcEniCoeOdDataType.EVisibleString, "STRING" }
        };

        /// <summary>
        /// Element type of the types that are arrays in ESI dictionaries.
        /// </summary>
        static readonly Dictionary<EcEniCoeOdDataType, string> ArrayElements = new Dictionary<EcEniCoeOdDataType, string>
        {
            { EcEniCoeOdDataType.EOctetString, "BYTE" }, { EcEniCoeOdDataType.EUnicodeString, "UINT" },
            { EcEniCoeOdDataType.EArrayOfInteger8, "SINT" }, { EcEniCoeOdDataType.EArrayOfInteger16, "INT" },
            { EcEniCoeOdDataType.EArrayOfInteger32, "DINT" }, { EcEniCoeOdDataType.EArrayOfUnsigned32, "UDINT" }
        };

        /// <summary>
        /// Name of the type; strings and arrays with the element count, e.g. "STRING(8)",
        /// "ARRAY [0..3] OF BYTE".
        /// </summary>
        public static string GetName(EcEniCoeOdDataType type, int elementCount = 0)
        {
            string name;
            // Without a count, e.g. "ARRAY OF BYTE"; with 4, "ARRAY [0..3] OF BYTE".
            if (ArrayElements.TryGetValue(type, out name))
                return elementCount > 0 ? string.Format("ARRAY [0..{0}] OF {1}", elementCount - 1, name) : "ARRAY OF " + name;
            // Types in neither table, such as EUnknown, are named "Unknown".
            if (!Names.TryGetValue(type, out name))
                return "Unknown";
            return type == EcEniCoeOdDataType.EVisibleString && elementCount > 0 ? string.Format("STRING({0})", elementCount) : name;
        }

        /// <summary>
        /// Type of an ESI type name, EUnknown if it is none of the CoE data types.
        /// </summary>
        public static EcEniCoeOdDataType Parse(string name)
        {
            if (string.IsNullOrEmpty(name))
                return EcEniCoeOdDataType.EUnknown;
            // Case and surrounding spaces are ignored.
            name = name.Trim().ToUpperInvariant();
            // Prefix tests accept sized names, e.g. "STRING(8)" gives EVisibleString.
            if (name.StartsWith("STRING"))
                return EcEniCoeOdDataType.EVisibleString;
            if (name.StartsWith("OCTET_STRING"))
                return EcEniCoeOdDataType.EOctetString;
            if (name.StartsWith("UNICODE_STRING"))
                return EcEniCoeOdDataType.EUnicodeString;
            if (name.StartsWith("ARRAY"))
            {
                // The element type is the text after the last space, e.g. "ARRAY [0..3] OF BYTE"
                // gives BYTE and so EOctetString; elements outside ArrayElements give EUnknown.
                var element = name.Substring(name.LastIndexOf(' ') + 1);
                var array = ArrayElements.FirstOrDefault(e => e.Value == element);
                // A default pair, with a null Value, means no match.
                return array.Value == null ? EcEniCoeOdDataType.EUnknown : array.Key;
            }
            switch (name)
            {
                case "BOOLEAN":
                    return EcEniCoeOdDataType.EBoolean;
                case "INTEGER8":
                    return EcEniCoeOdDataType.EInteger8;
                case "INTEGER16":
                    return EcEniCoeOdDataType.EInteger16;
                case "INTEGER32":
                    return EcEniCoeOdDataType.EInteger32;
                case "UNSIGNED8":
                    return EcEniCoeOdDataType.EUnsigned8;
                case "UNSIGNED16":
                    return EcEniCoeOdDataType.EUnsigned16;
                case "UNSIGNED32":
                    return EcEniCoeOdDataType.EUnsigned32;
                case "REAL32":
                    return EcEniCoeOdDataType.EReal32;
                case "REAL64":
                    return EcEniCoeOdDataType.EReal64;
            }
            var known = Names.FirstOrDefault(n => n.Value == name);
            return known.Value == null ? EcEniCoeOdDataType.EUnknown : known.Key;
        }
    }
}
