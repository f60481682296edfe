/*
 * Types relating SCL source lines to the STL (AWL) lines the compiler produced. One type holds a
 * line range per SCL line, one holds a single variable access with its SCL position and AWL range,
 * and one groups the accesses of an SCL line. ParseListFromCompilerString reads compiler output
 * with a per-line regex and groups accesses by SCL line. It sorts each group by column and returns
 * the groups in ascending line order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    [DebuggerDisplay("{SclLineNumber} --> {StlStartLineNumber}..{StlEndLineNumber} [{StlLineCount}]")]
    public class VPSclToStlLineMapping
    {
        public int SclLineNumber { get; private set; }
        public int StlStartLineNumber { get; private set; }
        public int StlEndLineNumber { get; private set; }
        /// <summary>
        /// The range is inclusive: start 10 and end 12 give 3 lines, and equal start and end give
        /// 1.
        /// </summary>
        public int StlLineCount { get { return StlEndLineNumber - StlStartLineNumber + 1; } }

        public VPSclToStlLineMapping(int sclLineNumber, int stlStartLineNumber, int stlEndLineNr)
        {
            SclLineNumber = sclLineNumber;
            StlStartLineNumber = stlStartLineNumber;
            StlEndLineNumber = stlEndLineNr;
        }
    }

    [DebuggerDisplay("{Address} ({SymbolicName}), IsWrite:{IsWrite}, SCL:{SclLine}:{SclColumnIndex}, AWL:{AwlStartLine}-{AwlEndLine}")]
    public class VPCompilerSclVariableInfo
    {
        public string Address { get; private set; }
        public string SymbolicName { get; private set; }
        public bool IsWrite { get; private set; }
        public int SclLine { get; private set; }
        public int SclColumnIndex { get; private set; }
        public int AwlStartLine { get; private set; }
        public int AwlEndLine { get; private set; }

        public VPCompilerSclVariableInfo(string address, string symbolicName, bool isWrite, int sclLine, int sclColumnIndex, int awlStartLine, int? awlEndLine = null)
        {
            Address = address;
            SymbolicName = symbolicName;
            IsWrite = isWrite;
            SclLine = sclLine;
            SclColumnIndex = sclColumnIndex;
            AwlStartLine = awlStartLine;
            // Without an end line the access covers a single AWL line, the start line.
            AwlEndLine = awlEndLine ?? awlStartLine;
        }
    }

    public class VPCompilerSclLineToVariablesMapping
    {
        private readonly List<VPCompilerSclVariableInfo> _usedVariables;
        public int LineNumber { get; private set; }
        public IReadOnlyList<VPCompilerSclVariableInfo> UsedVariables { get { return _usedVariables; } }

        public VPCompilerSclLineToVariablesMapping(int lineNumber, List<VPCompilerSclVariableInfo> usedVariables)
        {
            LineNumber = lineNumber;
            // A null list is replaced by an empty one, so UsedVariables is never null.
            _usedVariables = usedVariables ?? new List<VPCompilerSclVariableInfo>();
        }

        /// <summary>
        /// Parse into a <see cref="VPCompilerSclLineToVariablesMapping"/> object list from a compiler output stream.
        /// </summary>
        public static List<VPCompilerSclLineToVariablesMapping> ParseListFromCompilerString(string compilerString)
        {
            // Null, empty or whitespace-only input returns an empty list, never null.
            if (string.IsNullOrWhiteSpace(compilerString))
            {
                return new List<VPCompilerSclLineToVariablesMapping>();
            }

            var varsByAlgorithmLine = new Dictionary<int, List<VPCompilerSclVariableInfo>>();

            // SCL)LINE:POS-STARTLINE:ENDLINE VAR (=)(ALIAS)

            var regex = new Regex(@"^\s*(?<SclLine>\d+):(?<SclColumn>\d+)-((?<AwlStartLine>\d+):)?(?<AwlEndLine>\d+)\s+(?<IsWrite>=)?(?<Address>[^()=\s]+)(\((?<Alias>[^()\s]+)\))?\s*$", RegexOptions.CultureInvariant | RegexOptions.Multiline);
            // Multiline makes ^ and $ work per line, so each line such as "12:5-40:42
            // =Addr(Alias)" or "12:5-42 Addr" is one match. Lines in any other form are skipped
            // silently.
            var matches = regex.Matches(compilerString);
            foreach (Match m in matches)
            {
                // Digits too large for Int32 make Convert.ToInt32 throw an OverflowException.
                var sclAlgorithmLine = Convert.ToInt32(m.Groups["SclLine"].Value, CultureInfo.InvariantCulture);
                // The column is made zero-based: "12:5-..." gives index 4.
                var sclColumnIndex = Convert.ToInt32(m.Groups["SclColumn"].Value, CultureInfo.InvariantCulture) - 1;
                var awlEndLine = Convert.ToInt32(m.Groups["AwlEndLine"].Value, CultureInfo.InvariantCulture);
                var awlStartLine = m.Groups["AwlStartLine"].Success ? Convert.ToInt32(m.Groups["AwlStartLine"].Value, CultureInfo.InvariantCulture) : awlEndLine;
                // A leading "=" before the address marks a write access.
                var isWrite = m.Groups["IsWrite"].Success;
                var varName = m.Groups["Address"].Value.Trim();
                // Uses the alias in parentheses if one is present. Otherwise a name containing "#"
                // loses its leading and trailing "#" ("#Speed" gives "Speed"). Anything else gets
                // a null alias.
                var varAlias = m.Groups["Alias"].Success ? m.Groups["Alias"].Value.Trim() : varName.Contains("#") ? varName.Trim('#') : null;

                List<VPCompilerSclVariableInfo> usedVariables;
                // The first access on an SCL line creates that line's list, and later accesses
                // append to it.
                if (!varsByAlgorithmLine.ContainsKey(sclAlgorithmLine))
                {
                    usedVariables = varsByAlgorithmLine[sclAlgorithmLine] = new List<VPCompilerSclVariableInfo>();
                }
                else
                {
                    usedVariables = varsByAlgorithmLine[sclAlgorithmLine];
                }

                usedVariables.Add(new VPCompilerSclVariableInfo(varName, varAlias, isWrite, sclAlgorithmLine, sclColumnIndex, awlStartLine, awlEndLine));
            }

            // SclLine is equal within a group, so entries are effectively sorted by column.
            // OrderBy is stable, so accesses at the same column keep their output order. Groups
            // come out in ascending SCL line order.
            return varsByAlgorithmLine
                                .Select(kv => new VPCompilerSclLineToVariablesMapping(kv.Key, kv.Value.OrderBy(uv => uv.SclLine).ThenBy(uv => uv.SclColumnIndex).ToList()))
                                .OrderBy(lm => lm.LineNumber)
                                .ToList();
        }
    }
}
