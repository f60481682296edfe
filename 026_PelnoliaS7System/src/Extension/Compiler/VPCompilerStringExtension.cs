using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Types;

namespace Pelnolia.S7System.Extension.Compiler
{
    /// <summary>
    /// String helpers that the compiler and the address handling use on code lines and addresses.
    /// </summary>
    public static class VPCompilerStringExtension
    {
        /// <summary>
        /// Characters that end a name or address in a code line and are trimmed before saving.
        /// </summary>
        public static readonly char[] Terminator = { ' ', '\t', '\r', '\n', ';' };

        /// <summary>
        /// True when the token occurs in the text (case is ignored).
        /// </summary>
        public static bool ExistsToken(this string text, string token)
        {
            return text != null && !string.IsNullOrEmpty(token) && text.IndexOf(token, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// True when any of the tokens occurs in the text.
        /// </summary>
        public static bool ExistsToken(this string text, string[] tokens)
        {
            return tokens != null && tokens.Any(text.ExistsToken);
        }

        /// <summary>
        /// The text after the first occurrence of the token, or null when the token is missing.
        /// </summary>
        public static string GetSequenceAfterToken(this string text, string token, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
        {
            var index = text?.IndexOf(token, comparison) ?? -1;
            return index < 0 ? null : text.Substring(index + token.Length);
        }

        /// <summary>
        /// The text between the first start token and the next end token, or null when either is missing.
        /// </summary>
        public static string GetSequenceBetweenTokens(this string text, string startToken, string endToken)
        {
            var rest = text.GetSequenceAfterToken(startToken, StringComparison.Ordinal);
            var end = rest?.IndexOf(endToken, StringComparison.Ordinal) ?? -1;
            return end < 0 ? null : rest.Substring(0, end);
        }

        /// <summary>
        /// The number that directly follows the token, or null when the token or the number is missing.
        /// </summary>
        public static int? GetIntAfterToken(this string text, string token)
        {
            var rest = text.GetSequenceAfterToken(token, StringComparison.Ordinal);
            var digits = rest == null ? string.Empty : new string(rest.TrimStart().TakeWhile(c => char.IsDigit(c) || c == '-').ToArray());
            return int.TryParse(digits, out var value) ? value : (int?)null;
        }

        /// <summary>
        /// True when the address is an address of the local data (L, LB, LW, LD).
        /// </summary>
        public static bool IsLocalData(this string address)
        {
            return address != null && Regex.IsMatch(address.Trim(), "^" + VPS7Regexes.IsLocalData, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The lines of the text, numbered from 1, after a round trip through the encoding (so
        /// characters the encoding cannot hold appear as it maps them).
        /// </summary>
        public static VPCodeLines ExtractLinesOfStream(this string text, Encoding encoding)
        {
            var lines = new VPCodeLines();
            if (string.IsNullOrEmpty(text))
            {
                return lines;
            }
            var content = encoding == null ? text : encoding.GetString(encoding.GetBytes(text));
            var parts = content.Replace("\r\n", "\n").Split('\n');
            for (var i = 0; i < parts.Length; i++)
            {
                lines.Add((uint)(i + 1), parts[i].TrimEnd('\r'));
            }
            return lines;
        }

        public static VPCodeLines ExtractLinesOfStream(this StringBuilder text, Encoding encoding)
        {
            return text?.ToString().ExtractLinesOfStream(encoding) ?? new VPCodeLines();
        }

        /// <summary>
        /// Number of lines that hold code: neither empty nor a comment line.
        /// </summary>
        public static int CountOfCodeLines(this StringBuilder text)
        {
            return text?.ToString().ExtractLinesOfStream(null).GetLineTexts().Count(line => !string.IsNullOrWhiteSpace(line) && !line.IsCommentLine()) ?? 0;
        }

        public static bool IsCommentLine(this string line)
        {
            return line != null && line.TrimStart().StartsWith("//", StringComparison.Ordinal);
        }

        /// <summary>
        /// The line up to a "//" comment that is not inside a quoted symbol.
        /// </summary>
        public static string GetCodeLineWithoutComment(this string line)
        {
            if (line == null)
            {
                return string.Empty;
            }
            var inQuotes = false;
            for (var i = 0; i < line.Length - 1; i++)
            {
                if (line[i] == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (!inQuotes && line[i] == '/' && line[i + 1] == '/')
                {
                    return line.Substring(0, i);
                }
            }
            return line;
        }

        /// <summary>
        /// True when the text holds a symbol in double quotes, e.g. "Motor".X.
        /// </summary>
        public static bool HasSymbolic(this string text)
        {
            var start = text?.IndexOf('"') ?? -1;
            return start >= 0 && text.IndexOf('"', start + 1) > start;
        }

        /// <summary>
        /// The first quoted symbol of the text with its quotes, or an empty string.
        /// </summary>
        public static string GetLineSymbolicSegment(this string text)
        {
            if (!text.HasSymbolic())
            {
                return string.Empty;
            }
            var start = text.IndexOf('"');
            return text.Substring(start, text.IndexOf('"', start + 1) - start + 1);
        }

        /// <summary>
        /// True for a jump label: a name of up to four characters that starts with a letter or
        /// underscore and ends with ':'.
        /// </summary>
        public static bool IsJumpMark(this string text)
        {
            return text != null && Regex.IsMatch(text.Trim(), "^[A-Za-z_][A-Za-z0-9_]{0,3}:$");
        }

        // STL jump instructions, international and German mnemonics.
        private const string JumpCommands = "JU|JL|JC|JCN|JCB|JNB|JBI|JNBI|JO|JOS|JZ|JN|JP|JM|JPZ|JMZ|JUO|LOOP|SPA|SPL|SPB|SPBN|SPBB|SPBNB|SPBI|SPBIN|SPO|SPS|SPZ|SPN|SPP|SPM|SPPZ|SPMZ|SPU";

        /// <summary>
        /// True when the line begins with a jump label followed by an instruction, e.g. "M001: L MW 10".
        /// </summary>
        public static bool IsLineJumpMark(this string line)
        {
            return line != null && Regex.IsMatch(line.TrimStart(), "^[A-Za-z_][A-Za-z0-9_]{0,3}:(?!=)");
        }

        /// <summary>
        /// The jump instruction of the line (after an optional jump label), or an empty string.
        /// </summary>
        public static string FindLineJumpCommand(this string line)
        {
            var match = line == null ? null : Regex.Match(line.Trim(), "^([A-Za-z_][A-Za-z0-9_]{0,3}:(?!=))?[ \\t]*(" + JumpCommands + ")([ \\t]|$)", RegexOptions.IgnoreCase);
            return match != null && match.Success ? match.Groups[2].Value : string.Empty;
        }

        /// <summary>
        /// The parts of a parameter line "FORMAL := actual", split at ":=".
        /// </summary>
        public static string[] GetCallParameterSequences(this string line, bool removeEmptyEntries)
        {
            return (line ?? string.Empty).Split(new[] { ":=" }, removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
        }

        /// <summary>
        /// True for a block call that names several operands, e.g. CALL FB 1, DB 1.
        /// </summary>
        public static bool IsBlockCallWithParametersSequence(this string line)
        {
            return line != null && Regex.IsMatch(line.Trim(), "^CALL[ \\t]+[^,]+,.+", RegexOptions.IgnoreCase);
        }

        // A block call: CALL, CC or UC and the called block up to a comma or comment.
        private static readonly Regex BlockCall = new Regex("^(CALL|CC|UC)[ \\t]+([^,;/]+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// True when the line calls a block with CALL, CC or UC, e.g. CALL FB 1, DB 1.
        /// </summary>
        public static bool IsBlockCallSequence(this string line)
        {
            return line != null && BlockCall.IsMatch(line.Trim());
        }

        /// <summary>
        /// The called block of a call line, e.g. "FB 1" of "CALL FB 1, DB 1", or null for another line.
        /// </summary>
        public static string GetBlockTokenSequence(this string line)
        {
            var match = line == null ? null : BlockCall.Match(line.Trim());
            return match != null && match.Success ? match.Groups[2].Value.Trim() : null;
        }

        /// <summary>
        /// Type and number of a block token such as "FC 12" or "SFC14"; UNKNOWN and 0 when it names none.
        /// </summary>
        public static S7Block.VPS7BlockType GetCallTokenInfo(this string token)
        {
            var match = token == null ? null : Regex.Match(token.Trim(), @"^([A-Za-z]+)[ \t]*(\d+)$");
            return match != null && match.Success && ushort.TryParse(match.Groups[2].Value, out var number)
                ? new S7Block.VPS7BlockType(S7Block.S7BlockTypes.Parse(match.Groups[1].Value), number)
                : new S7Block.VPS7BlockType();
        }

        /// <summary>
        /// Type and number of the block that a call line calls.
        /// </summary>
        public static S7Block.VPS7BlockType GetCallTokenInstanceInfo(this string line)
        {
            return line.GetBlockTokenSequence().GetCallTokenInfo();
        }

        public static bool IsPointer(this string text)
        {
            return text != null && text.TrimStart().StartsWith("P#", StringComparison.OrdinalIgnoreCase);
        }

        public static string ReplaceFirst(this string text, string oldValue, string newValue)
        {
            var index = text?.IndexOf(oldValue, StringComparison.Ordinal) ?? -1;
            return index < 0 ? text : text.Substring(0, index) + newValue + text.Substring(index + oldValue.Length);
        }

        // 2#... with at most 8, 16 or 32 binary digits (underscores may group them).
        public static bool IsByteBinaryConstantValue(this string text) => IsBinaryConstant(text, 8);

        public static bool IsWordBinaryConstantValue(this string text) => IsBinaryConstant(text, 16);

        public static bool IsDWordBinaryConstantValue(this string text) => IsBinaryConstant(text, 32);

        private static bool IsBinaryConstant(string text, int maxDigits)
        {
            if (text == null || !text.StartsWith("2#", StringComparison.Ordinal))
            {
                return false;
            }
            var digits = text.Substring(2).Replace("_", string.Empty);
            return digits.Length > 0 && digits.Length <= maxDigits && digits.All(c => c == '0' || c == '1');
        }

        /// <summary>
        /// C#0 to C#999: a counter value in BCD.
        /// </summary>
        public static bool IsCounterBcdValue(this string text)
        {
            return text != null && Regex.IsMatch(text.Trim(), "^[Cc]#[0-9]{1,3}$");
        }

        // B#(b1, b2) and B#(b1, b2, b3, b4) with bytes 0 to 255.
        public static bool IsWordDoubleByteConstantValue(this string text) => IsByteTuple(text, 2);

        public static bool IsDWordQuadByteConstantValue(this string text) => IsByteTuple(text, 4);

        private static bool IsByteTuple(string text, int count)
        {
            var match = text == null ? null : Regex.Match(text.Trim(), @"^[Bb]#\((.*)\)$");
            if (match == null || !match.Success)
            {
                return false;
            }
            var parts = match.Groups[1].Value.Split(',');
            return parts.Length == count && parts.All(part => byte.TryParse(part.Trim(), out _));
        }
    }
}
