/*
 * Analyzes source code into usages, and returns the regex matches of a string within one code
 * line.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.Consistency.CodeAnalyzer
{
    public interface IVPCodeAnalyzer
    {
        IEnumerable<IVPUsage> AnalyzeSourceCode(string sourceCode);

        MatchCollection FindUsages(string codeline, string s);
    }
}
