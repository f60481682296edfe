using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Parsing and writing helpers for the ESI, ENI and configuration XML files.
    /// Parse errors give the type's MaxValue, which callers check and report.
    /// </summary>
    public static class EcXmlUtility
    {
        /// <summary>
        /// Parses an ESI hex number ("#x1A00"), a C hex number ("0x1A00") or a decimal number.
        /// </summary>
        public static uint ParseHexInt(string value)
        {
            return ParseHexInt(value, null, null);
        }

        public static uint ParseHexInt(EcSerializationInfo serInfo, XPathNavigator node)
        {
            // A missing node gives the error value, just as bad text does.
            return node == null ? uint.MaxValue : ParseHexInt(node.Value, serInfo, node);
        }

        public static uint ParseHexInt(string value, EcSerializationInfo serInfo, XPathNavigator node)
        {
            ulong result;
            // Empty, unreadable and too large text all give uint.MaxValue. A real value of
            // #xFFFFFFFF cannot be told apart from an error.
            return TryParseNumber(value, out result) && result <= uint.MaxValue ? (uint)result : uint.MaxValue;
        }

        public static uint ParseUint(EcSerializationInfo serInfo, XPathNavigator node)
        {
            return node == null ? uint.MaxValue : ParseUint(node.Value, serInfo, node);
        }

        public static uint ParseUint(string value, EcSerializationInfo serInfo, XPathNavigator node)
        {
            return ParseHexInt(value, serInfo, node);
        }

        public static int ParseInt(string value, EcSerializationInfo serInfo, XPathNavigator node)
        {
            if (string.IsNullOrEmpty(value))
                return int.MaxValue;
            var text = value.Trim();
            // TryParseNumber accepts no sign, so a leading minus is removed here and applied
            // afterwards.
            var negative = text.StartsWith("-");
            ulong result;
            if (!TryParseNumber(negative ? text.Substring(1) : text, out result))
                return int.MaxValue;
            // Hex values of 32 bit are taken as two's complement (e.g. #xFFFFFFFF is -1).
            if (!negative && result <= uint.MaxValue && result > int.MaxValue && !IsDecimal(text))
                return unchecked((int)(uint)result);
            // The negative limit is 2^31 so that "-2147483648" fits. Larger decimals, and hex
            // beyond 32 bits, give the error value.
            if (result > (negative ? 2147483648UL : int.MaxValue))
                return int.MaxValue;
            // Negating through long avoids overflow at 2147483648, which only fits after negation.
            return negative ? (int)-(long)result : (int)result;
        }

        public static bool ParseBoolean(string value)
        {
            return ParseBoolean(null, value);
        }

        /// <summary>
        /// xs:boolean: "true"/"1" give true, everything else false.
        /// </summary>
        public static bool ParseBoolean(EcSerializationInfo serInfo, string value)
        {
            if (value == null)
                return false;
            var text = value.Trim();
            return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Any text without a #x or 0x prefix counts as decimal, and a sign or other text then
        /// fails parsing.
        /// </summary>
        static bool IsDecimal(string text)
        {
            return !(text.StartsWith("#x", StringComparison.OrdinalIgnoreCase) || text.StartsWith("0x", StringComparison.OrdinalIgnoreCase));
        }

        static bool TryParseNumber(string value, out ulong result)
        {
            result = 0;
            if (string.IsNullOrEmpty(value))
                return false;
            var text = value.Trim();
            if (!IsDecimal(text))
                return ulong.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out result);
            // NumberStyles.None admits digits only: no sign, no group separator, no decimal point.
            return ulong.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Reports a wrong value in the file being read to the engine of the serialization info.
        /// </summary>
        public static void ReportEsiError(EcSerializationInfo serInfo, XPathNavigator node, string text)
        {
            // Without an engine to notify, the report is dropped silently.
            if (serInfo == null || serInfo.DeviceConfiguration == null || serInfo.DeviceConfiguration.EniEngine == null)
                return;
            int line = 0, pos = 0;
            var lineInfo = node as IXmlLineInfo;
            // Position stays 0/0 unless the navigator carries line info.
            if (lineInfo != null && lineInfo.HasLineInfo())
            {
                line = lineInfo.LineNumber;
                pos = lineInfo.LinePosition;
            }
            serInfo.DeviceConfiguration.EniEngine.Notify(EcEniEngineCode.EWrnParsingEsiFileFailed, serInfo.CurrentXmlSource,
                string.Format("Invalid value of {0}: '{1}'", text, node == null ? "" : node.Value), line, pos);
        }

        public static void WriteOptionalBoolAttr(XmlWriter writer, string name, bool? value)
        {
            if (value.HasValue)
                writer.WriteAttributeString(name, value.Value ? "true" : "false");
        }

        public static void WriteOptionalIntAttr(XmlWriter writer, string name, long? value)
        {
            if (value.HasValue)
                writer.WriteAttributeString(name, value.Value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// xs:hexBinary text of the bytes ("" for null).
        /// </summary>
        public static string ToHexBinary(byte[] data)
        {
            if (data == null)
                return "";
            var sb = new StringBuilder(data.Length * 2);
            // Two upper-case digits per byte, e.g. {0x1A, 0x00} gives "1A00".
            foreach (var b in data)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// Bytes of an xs:hexBinary text; whitespace is skipped, an odd or invalid text gives null.
        /// </summary>
        public static byte[] ParseHexBinary(string value)
        {
            if (value == null)
                return null;
            var sb = new StringBuilder();
            foreach (var c in value)
                if (!char.IsWhiteSpace(c))
                    sb.Append(c);
            var text = sb.ToString();
            // After whitespace is removed, an odd digit count fails, e.g. "1A0".
            if (text.Length % 2 != 0)
                return null;
            var data = new byte[text.Length / 2];
            for (var i = 0; i < data.Length; i++)
            {
                if (!byte.TryParse(text.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out data[i]))
                    return null;
            }
            return data;
        }

        /// <summary>
        /// Image bytes of an hexBinary element (ImageData16x14).
        /// </summary>
        public static byte[] EncodeImage(string value)
        {
            return ParseHexBinary(value);
        }

        /// <summary>
        /// Image of an ESI icon element: ImageData16x14 holds the bitmap as hexBinary, ImageFile16x14
        /// names a file beside the ESI.
        /// </summary>
        public static byte[] ParseImage(EcSerializationInfo serInfo, string elementName, string content, string esiName)
        {
            if (string.IsNullOrEmpty(content))
                return null;
            // The name comparison is case-sensitive. Any element other than ImageFile16x14 is
            // treated as hexBinary content.
            if (!"ImageFile16x14".Equals(elementName))
                return EncodeImage(content);

            var io = EcEniFile.GlobalIoManager;
            Stream stream = null;
            try
            {
                // The name is resolved relative to the ESI. A file that cannot be found gives no
                // image.
                stream = io.GetReadRelativeFileStream(content, esiName);
                if (stream == null)
                    return null;
                var ms = new MemoryStream();
                CopyStream(stream, ms);
                return ms.ToArray();
            }
            catch (Exception)
            {
                // A failed read yields no image rather than an exception.
                return null;
            }
            finally
            {
                // The stream is released on every path, including after an exception.
                io.ReleaseStream(stream);
            }
        }

        /// <summary>
        /// Copies the rest of the input to the output (also as input.CopyStream(output)).
        /// </summary>
        public static void CopyStream(this Stream input, Stream output)
        {
            var buffer = new byte[32768];
            int read;
            // Read returning 0 marks the end. Short reads write only the bytes actually read.
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                output.Write(buffer, 0, read);
        }

        /// <summary>
        /// Turns the separators of a path written on another platform into this platform's.
        /// </summary>
        public static string FixPlatformPath(string path)
        {
            if (path == null)
                return null;
            // Both separators are replaced, so a path mixing '\' and '/' works on either platform.
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        #region Node helpers for the ESI-like XML of the info classes

        internal static string GetText(XPathNavigator node, string xpath)
        {
            var child = node == null ? null : node.SelectSingleNode(xpath);
            return child == null ? null : child.Value;
        }

        internal static uint? GetUint(XPathNavigator node, string xpath)
        {
            var text = GetText(node, xpath);
            // Missing, empty and unreadable text all give null, so callers supply defaults with
            // ??.
            if (string.IsNullOrEmpty(text))
                return null;
            var value = ParseHexInt(text);
            return value == uint.MaxValue ? (uint?)null : value;
        }

        internal static int? GetInt(XPathNavigator node, string xpath)
        {
            var text = GetText(node, xpath);
            if (string.IsNullOrEmpty(text))
                return null;
            var value = ParseInt(text, null, null);
            return value == int.MaxValue ? (int?)null : value;
        }

        internal static double? GetDouble(XPathNavigator node, string xpath)
        {
            var text = GetText(node, xpath);
            double value;
            // Null text fails TryParse and gives null. The invariant culture requires '.' as the
            // decimal point.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
        }

        internal static bool? GetBool(XPathNavigator node, string xpath)
        {
            var text = GetText(node, xpath);
            // Missing text gives null. Present text other than "1" or "true" gives false.
            return string.IsNullOrEmpty(text) ? (bool?)null : ParseBoolean(text);
        }

        internal static string ToHex(long value, int digits)
        {
            // digits is a minimum width, so longer values are not cut, e.g. ToHex(0x12345, 4)
            // gives "#x12345".
            return "#x" + value.ToString("X" + digits);
        }

        internal static void WriteElement(XmlWriter writer, string name, object value)
        {
            // An empty nullable boxes to null, so an absent optional value writes no element.
            if (value == null)
                return;
            string text;
            // Booleans are written in lower case as xs:boolean. Convert.ToString would give
            // "True".
            if (value is bool)
                text = (bool)value ? "true" : "false";
            else if (value is byte[])
                text = ToHexBinary((byte[])value);
            else
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            writer.WriteElementString(name, text);
        }

        internal static void WriteAttr(XmlWriter writer, string name, object value)
        {
            // As with elements, a null or empty nullable writes no attribute.
            if (value == null)
                return;
            if (value is bool)
                writer.WriteAttributeString(name, (bool)value ? "true" : "false");
            else
                writer.WriteAttributeString(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
