/*
 * Represents one key/value line of a GSD file and converts its value text on demand. One
 * constructor takes the key from the caller and reads the text after '='. It keeps appending
 * following lines while a line ends in '\', advancing the caller's lineNo through the ref
 * parameter. The other constructor splits a raw line itself, skipping ';' and '#' comment lines
 * and cutting an inline ';' comment. The numeric, bool and byte-array getters remove spaces
 * (ByteArrayValue also removes backslashes) from StringValue itself, so reading one changes what
 * StringValue and StringValueOnly return afterwards.
 */
using System.Collections.Generic;
using System.Globalization;
using Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.Entries
{
    public class VPGsdSimpleEntry
    {
        #region public properties
        public string GsdLine { get; set; }
        public string Key { get; set; }
        public string StringValue { get; set; }
        public bool BoolValue
        {
            get
            {
                if (string.IsNullOrEmpty(StringValue)) return false;

                StringValue = StringValue.Replace(" ", string.Empty); //replace whitespaces
                return VPStringHelper.StringToBool(StringValue);
            }
        }
        public byte ByteValue
        {
            get
            {
                if (string.IsNullOrEmpty(StringValue)) return 0;

                StringValue = StringValue.Replace(" ", string.Empty); //replace whitespaces
                return (byte)VPStringHelper.GetStringValue(StringValue);
            }
        }
        /// <summary>
        /// Turns a list such as 0x01,0x02,\ into a two-byte array. Backslashes and spaces are
        /// removed and one trailing comma is dropped. Each part then goes through
        /// VPStringHelper.GetStringValue before the byte cast. Returns null when nothing is left
        /// after stripping.
        /// </summary>
        public byte[] ByteArrayValue
        {
            get
            {
                if (string.IsNullOrEmpty(StringValue)) return null;

                StringValue = StringValue.Replace("\\", string.Empty);
                StringValue = StringValue.Replace(" ", string.Empty);

                if (string.IsNullOrEmpty(StringValue)) return null;
                if (StringValue[StringValue.Length - 1] == ',')
                    StringValue = StringValue.Substring(0, StringValue.Length - 1);

                var array = StringValue.Split(',');
                if (array.Length == 0) return null;

                var returnValue = new byte[array.Length];

                for (var counter = 0; counter < array.Length; counter++)
                {
                    returnValue[counter] = (byte)(VPStringHelper.GetStringValue(array[counter]));
                }
                return returnValue;
            }
        }

        public ushort WordValue
        {
            get
            {
                if (string.IsNullOrEmpty(StringValue)) return 0;

                StringValue = StringValue.Replace(" ", string.Empty); //replace whitespaces
                return (ushort)VPStringHelper.GetStringValue(StringValue);
            }
        }

        public int IntValue
        {
            get
            {
                if (string.IsNullOrEmpty(StringValue)) return 0;

                StringValue = StringValue.Replace(" ", string.Empty); //replace whitespaces
                return VPStringHelper.GetStringValue(StringValue);
            }
        }
        public string StringValueOnly
        {
            get
            {
                if (string.IsNullOrEmpty(StringValue)) return string.Empty;

                // Gives the text between the first two double quotes, so "Module A" yields Module
                // A; with fewer than two quotes the whole StringValue is returned unchanged.
                var firstMark = StringValue.IndexOf('"');
                if (firstMark == -1) return StringValue;

                var secondMark = StringValue.IndexOf('"', firstMark + 1);
                if (secondMark == -1) return StringValue;

                return StringValue.Substring(firstMark + 1, secondMark - firstMark - 1);
            }
        }
        /// <summary>
        /// Returns the index given in braces within the key, decimal or hexadecimal (0x...).
        /// For example, the key may be: 
        ///     prm_text_ref(9)
        /// then the index 9 is returned. If no valid index is found, -1 is returned.
        /// </summary>
        public int IntKeyInfo
        {
            get
            {
                var posOfFistBrace = Key.IndexOf('(');
                var posOfSecondBrace = Key.IndexOf(')');
                if (posOfFistBrace != -1 && posOfSecondBrace != -1 && posOfSecondBrace > posOfFistBrace)
                {
                    var index = Key.Substring(posOfFistBrace + 1, posOfSecondBrace - posOfFistBrace - 1);
                    int intIndex;
                    if (int.TryParse(index, out intIndex)) return intIndex;

                    // The prefix check is case-sensitive: (0x1F) yields 31, while (0X1F) falls
                    // through to -1.
                    if (index.StartsWith("0x"))
                    {
                        if (int.TryParse(index.Remove(0, 2), NumberStyles.AllowHexSpecifier, null, out intIndex))
                        {
                            return intIndex;
                        }
                    }
                    return -1;
                }
                return -1;
            }
        }
        #endregion

        #region constructor
        public VPGsdSimpleEntry(string key, string[] gsdLines, ref int lineNo)
        {
            var firstline = gsdLines[lineNo];

            // The key comes from the caller and is normalized; the line at lineNo only supplies
            // the value, and a line whose '=' is missing or first gets an empty value.
            Key = VPGsdFile.NormalizeString(key);
            GsdLine = firstline;

            var posOfEqualSign = firstline.IndexOf('=');
            if (posOfEqualSign > 0)
            {
                StringValue = firstline.Substring(posOfEqualSign + 1, firstline.Length - posOfEqualSign - 1);
                StringValue = VPGsdFile.NormalizeString(StringValue);
                StringValue = StringValue.Replace("\\", string.Empty);

                // While the current line ends in '\', lineNo is advanced and the next line, with
                // backslashes removed, is appended. The caller's index then points at the last
                // consumed line. An empty next line, or one holding only backslashes, ends the
                // join.
                while (firstline[firstline.Length - 1] == '\\')
                {
                    firstline = gsdLines[++lineNo];
                    if (string.IsNullOrEmpty(firstline)) break;

                    var secondline = firstline;
                    secondline = secondline.Replace("\\", string.Empty);
                    if (string.IsNullOrEmpty(secondline)) break;

                    StringValue += secondline;
                }
            }
            else
            {
                StringValue = string.Empty;
            }
        }

        public VPGsdSimpleEntry(string line)
        {
            GsdLine = line;
            if (line.Length == 0) return;
            // Empty lines and comment lines leave Key and StringValue null, as does a line whose
            // '=' is missing or is the first character.
            if (line[0] == ';' || line[0] == '#') return;
            var posOfEqualSign = line.IndexOf('=');

            if (posOfEqualSign <= 0) return;
            // The key is lowercased and its spaces are removed, so Max_Module = 8 ;x gives the key
            // max_module; the value is not normalized here.
            Key = line.Substring(0, posOfEqualSign).ToLower();
            Key = Key.Replace(" ", string.Empty);
            if (posOfEqualSign > 0)
            {
                StringValue = line.Substring(posOfEqualSign + 1, line.Length - posOfEqualSign - 1);
                // Cuts an inline comment: the value ' 8 ;x' becomes ' 8 ', whose spaces the
                // numeric getters remove later. A ';' that is the first character of the value is
                // kept.
                var posOfTextTag = StringValue.IndexOf(';');
                if (posOfTextTag > 0)
                {
                    StringValue = StringValue.Substring(0, posOfTextTag);
                }
            }
            else
            {
                StringValue = string.Empty;
            }
        }
        #endregion
    }
}
