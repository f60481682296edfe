using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Extension;

namespace Pelnolia.S7System.Consistency.CodeAnalyzer
{
    /// <summary>
    /// Base class for Code Analyzer
    /// </summary>
    /// <remarks>
    /// Based on certain source code, the implementation retrieves following information from code:
    ///     - Symbolic and Absolute operands (Inputs, Outputs, Memory, Timer, Counter, Data)
    ///     - Peripheral operands
    ///     - Instance data blocks
    ///     - Jump Marks
    ///     - Special constructs like arrays and / or structs/UDT's
    ///     and will returned as <see cref="IVPAnalyzedCodeLine"/>
    /// </remarks>
    public abstract class VPCodeAnalyzerBase : IVPCodeAnalyzer
    {
        #region Private data 

        /// <summary>
        /// Guard that lets the indexer-stripping step in
        /// AnalyseOperandWhichHasNoSymbolicCorrespondence recurse only one level.
        /// </summary>
        private bool _recursionLock;

        #endregion

        #region Inheritance Interface

        /// <summary>
        /// Analyzes a source code and computes a list of <see cref="IVPUsage"/>(absolute, symbolic, periphery, instance db, jumps)
        /// </summary>
        /// <param name="sourceCode">the source code, which is to be analyzed</param>
        /// <returns>list with scanned usages</returns>
        protected abstract IEnumerable<IVPUsage> AnalyzeSourceCodeInternal(string sourceCode);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes the analyzer with the code and the symbolic cache to be used
        /// </summary>
        /// <param name="s7Code">the <see cref="IVPS7Code"/></param>
        /// <param name="symbolicCache">the <see cref="IVPSymbolicCache"/></param>
        protected VPCodeAnalyzerBase(IVPS7Code s7Code, IVPSymbolicCache symbolicCache)
        {
            this.S7Code = s7Code;
            this.SymbolicCache = symbolicCache;
        }

        #endregion

        #region IVPCodeAnalyzer

        /// <summary>
        /// Analyzes a source code and computes a list of <see cref="IVPUsage"/>(absolute, symbolic, periphery, instance db, jumps)
        /// </summary>
        /// <param name="sourceCode">the source code, which is to be analyzed</param>
        /// <returns>list with scanned usages</returns>
        public IEnumerable<IVPUsage> AnalyzeSourceCode(string sourceCode)
        {
            // Null or whitespace source yields an empty sequence and skips the derived analysis.
            if (sourceCode.IsNullOrWhitespace())
            {
                yield break;
            }

            // Because this is an iterator, analysis runs lazily and is repeated each time the
            // result is enumerated.
            foreach (var item in AnalyzeSourceCodeInternal(sourceCode))
            {
                yield return item;
            }
        }

        /// <summary>
        /// Returns patterns which was found in code
        /// </summary>
        /// <param name="code">the code which should be inspected for patterns</param>
        /// <param name="pattern">the pattern which should be looked for</param>
        /// <returns>all found patterns</returns>
        public virtual MatchCollection FindUsages(string code, string pattern)
        {
            // The pattern is treated as a regular expression, so callers must escape literal
            // brackets and braces.
            var result = Regex.Matches(code, pattern);

            return result;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the <see cref="IVPS7Code"/> on which the analysis shall be performed
        /// </summary>
        protected IVPS7Code S7Code
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="IVPSymbolicCache" /> on which the analysis shall be performed
        /// </summary>
        public IVPSymbolicCache SymbolicCache
        {
            get;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns absolute or symbolic name from SymbolicCacheEntry
        /// </summary>
        /// <param name="symbolicCacheEntry">the <see cref="IVPSymbolicCacheEntry"/> to be used</param>
        /// <param name="getAbsolute">Specifies whether to receive the absolute or symbolic operand name</param>
        /// <returns>name of the operand</returns>
        protected string GetOperandFromCacheEntry(IVPSymbolicCacheEntry symbolicCacheEntry, bool getAbsolute = true)
        {
            // A missing cache entry gives an empty name instead of null.
            if (symbolicCacheEntry == null)
            {
                return string.Empty;
            }

            return getAbsolute ? symbolicCacheEntry.Absolute : symbolicCacheEntry.SymbolName;
        }

        /// <summary>
        /// Looks for matching entry within the Symbolic Cache
        /// </summary>
        /// <param name="operand">the name of the operand</param>
        /// <param name="getFromSymbolicOperand">Specifies whether to retrieve the entry with symbolic or absolute operand name</param>
        /// <returns></returns>
        protected IVPSymbolicCacheEntry GetEntryfromSymbolCache(string operand, bool getFromSymbolicOperand = true)
        {
            if (getFromSymbolicOperand)
            {
                // Lookups are scoped by the owning block's symbol variable id, so one alias can
                // resolve differently per block.
                var symbolId = this.SymbolicCache.FetchIdByAlias(operand, ((IVPConsistencyMemberBlock)this.S7Code.CodeUnit).SymbolVariable.Id);
                return this.GetCacheEntryFromGuid(symbolId);
            }
            else
            {
                var symbolId = this.SymbolicCache.FetchIdByAddress(operand, ((IVPConsistencyMemberBlock)this.S7Code.CodeUnit).SymbolVariable.Id);
                return this.GetCacheEntryFromGuid(symbolId);
            }
        }
        /// <summary>
        /// Computes and returns the operand type
        /// </summary>
        /// <param name="value">the value for which the operand type shall be computed</param>
        /// <param name="s7VariableBase"></param>
        /// <returns>the operand type</returns>
        protected EVPS7VariableOperandType GetOperandType(string value, VPS7VariableBase s7VariableBase)
        {
            // Without a variable the type starts as UnKnown; a ":P" suffix only promotes Input and
            // Output, so UnKnown stays UnKnown.
            EVPS7VariableOperandType varOprndTyp = s7VariableBase != null ? s7VariableBase.OperandType : EVPS7VariableOperandType.UnKnown;

            varOprndTyp = this.CheckForPeriphery(value, varOprndTyp);

            return varOprndTyp;
        }

        private IVPSymbolicCacheEntry GetCacheEntryFromGuid(Guid symbolId)
        {
            // Guid.Empty stands for "not found" from the alias or address lookup and is never
            // passed to Fetch.
            if (symbolId != Guid.Empty)
            {
                return this.SymbolicCache.Fetch(symbolId);
            }

            return null;
        }

        /// <summary>
        /// Checks for peripheral operand
        /// </summary>
        /// <param name="operand">the operand</param>
        protected string CheckForPeriphery(string operand)
        {
            // Gives back the operand without its first character only when it is absolute
            // periphery and has no symbol entry; otherwise gives null.
            if (VPPeripheryHelper.IsAbsolutePeripheryOperand(operand))
            {
                if (this.GetEntryfromSymbolCache(operand, false) == null)
                {
                    return operand.Remove(0, 1);
                }
            }

            return null;
        }

        /// <summary>
        /// Extracts all Absolut and symbolic operand used within the code, that follows the assignment
        /// </summary>
        /// <param name="operand">the operand which is to be analyzed</param>
        /// <param name="hasIndirection">specifies if the operand holds an indirect adressing</param>
        /// <returns>list with <see cref="IVPSymbolicCacheEntry"/> information</returns>
        protected IEnumerable<IVPSymbolicCacheEntry> AnalyzeOperand(string operand, bool hasIndirection)
        {
            // Indirect operands yield one null entry instead of guessing, so callers still see one
            // result for the operand.
            if (hasIndirection)
            {
                // hotfix for VSNET-2028 : if operand is of form a[rth_rt] then either pair not found in cache (if a is at input) or
                // the if a is an array it was determined to be a constant!!! 
                // OR var rt from the cache where for others we need the copy. 
                yield return null;
                yield break;
            }
            
            // Handle structs separately
            var structBlocks = this.FindUsages(operand, @"//{{sd}.*{/sd}}");
            if (structBlocks != null && structBlocks.Count > 0)
            {
                foreach (var structBlock in structBlocks)
                {
                    var structPathName = structBlock.ToString().Replace("//{{sd}", "").Replace("{/sd}}", "");
                    if (!string.IsNullOrWhiteSpace(structPathName))
                    {
                        var ids = structPathName.Split(new string[] { "|;" }, StringSplitOptions.RemoveEmptyEntries);
                        // Only markers with exactly two parts are resolved; malformed markers and
                        // unparsable guids are skipped silently.
                        if (ids.Length == 2)
                        {
                            Guid id;
                            if (Guid.TryParse(ids[0], out id))
                            {
                                yield return this.GetCacheEntryFromGuid(id);
                            }
                        }
                    }
                }

                // Once struct markers are found, no constant or absolute lookup is tried for the
                // same operand.
                yield break;
            }

            // Handle constants: Constants, Literals, x[y] -> x
            var constParts = FindUsages(operand, "\".*\"");
            if (constParts != null && constParts.Count > 0)
            {
                foreach (var constPart in constParts)
                {
                    var constStr = constPart.ToString().Trim();
                    // Quoted parts are looked up as symbol aliases, quotes included.
                    yield return GetEntryfromSymbolCache(constStr);
                }
            }
            else
            {
                // Standard handling
                var entry = GetEntryfromSymbolCache(operand, false);
                // If the address with a trailing ":P" has no entry, the lookup is retried without
                // the two-character suffix.
                if (entry == null &&  operand.EndsWith(":P", StringComparison.InvariantCultureIgnoreCase))
                {
                    entry = GetEntryfromSymbolCache(operand.Remove(operand.Length - 2), false);
                }
                yield return entry;
            }
        }

        /// <summary>
        /// Retrieves the indirection sequence from the operand string
        /// </summary>
        /// <param name="operand">the operand</param>
        /// <param name="splitIfCommaExists">only applicable in case of accessing an array like e.g. "RECEIVE_DATA[RECEIVE_INDEX,I]".
        /// In case that this option is activated -> "I" would be returned as the indirection sequence.</param>
        protected string GetIndirectionSequence(string operand, bool splitIfCommaExists = true)
        {
            // Operands without both brackets have no indirection.
            if (!operand.Contains("[") || !operand.Contains("]"))
            {
                return null;
            }

            var idxOpen = operand.IndexOf("[", StringComparison.Ordinal);
            var idxClose = operand.IndexOf("]", StringComparison.Ordinal);

            // The first "]" must come after the first "[" and be the last character, so "A[i].x"
            // and "A[i]B" give null.
            if ((idxOpen > idxClose) || ((idxClose + 1) != operand.Length))
            {
                return null;
            }

            var sequence = operand.GetSequenceBetweenTokens("[", "]");

            if (sequence.Length == 0)
            {
                return null;
            }

            // A dot outside the index marks a struct path, which is not handled as simple
            // indirection.
            if (operand.Replace(sequence, string.Empty).Contains("."))
            {
                return null;
            }

            // Special handling:
            // In case of accessing something like "RECEIVE_DATA[RECEIVE_INDEX,I]" -> "I" is returned as the indirection sequence
            if (splitIfCommaExists)
            {
                var idx = sequence.IndexOf(',');
                // Only the part after the first comma is kept, and only if the comma is not last:
                // "[X,I]" gives "I", while "[X,]" keeps "X,".
                if (idx >= 0 && idx < (sequence.Length - 1))
                {
                    sequence = sequence.Substring(idx + 1);
                }
            }

            sequence = sequence.Trim();
            return sequence;
        }

        /// <summary>
        /// Analyzes operand which has no symbolic correspondence
        /// </summary>
        protected EVPS7VariableOperandType AnalyseOperandWhichHasNoSymbolicCorrespondence(string operand)
        {
            // Extract the operand base - type 
            if (operand.IsNullOrWhitespace() || operand.IsJumpMark())
            {
                return EVPS7VariableOperandType.UnKnown;
            }

            // The token id name is compared by prefix, so the order of the checks below decides
            // which type wins.
            var token = VPS7TokenProvider.GetTokenId(operand).ToString();

            if (token.StartsWith("Input"))
            {
                return EVPS7VariableOperandType.Input;
            }
            else if (token.StartsWith("Output"))
            {
                return EVPS7VariableOperandType.Output;
            }
            else if (Regex.IsMatch(operand, @"^M[BWD]?\s*[0-9\[]"))
            {
                return EVPS7VariableOperandType.Memory;
            }
            else if (Regex.IsMatch(operand, @"^T\s*[0-9\[]"))
            {
                return EVPS7VariableOperandType.Timer;
            }
            else if (token.StartsWith("Counter"))
            {
                return EVPS7VariableOperandType.Counter;
            }
            else if (token.StartsWith("PeripheralInput"))
            {
                return EVPS7VariableOperandType.PInput;
            }
            else if (token.StartsWith("PeripheralOutput"))
            {
                return EVPS7VariableOperandType.POutput;
            }
            else if (operand.StartsWith("DB"))
            {
                return EVPS7VariableOperandType.DataBlock;
            }
            else if (operand.StartsWith("DI"))
            {
                return EVPS7VariableOperandType.DataInstanceBlock;
            }
            else if (token == EVPS7Token.Unknown.ToString())
            {
                // An unknown token carrying a number or bit sequence is retried with that part
                // removed, for example a struct name left over from an address.
                var match = Regex.Match(operand, VPS7Regexes.NumberAndBitSeqeunce, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    var structPart = operand.Replace(match.Value, string.Empty).Trim();
                    return AnalyseOperandWhichHasNoSymbolicCorrespondence(structPart);
                }
                else
                {
                    // Check for possible indirection. i.e. "Customer[anIndex]" can be the name of a private/public variable within a data block
                    var idxVal = this.GetIndirectionSequence(operand, false);
                    try
                    {
                        // Strips one bracketed index and retries once; the lock stops deeper
                        // recursion, and finally clears it even when returning.
                        if (false == _recursionLock && (false == idxVal.IsNullOrWhitespace() && operand.Contains("]") && operand.Contains("[")))
                        {
                            _recursionLock = true;
                            var sanitizedOperand = operand.Replace("[" + idxVal + "]", string.Empty).Trim();
                            return AnalyseOperandWhichHasNoSymbolicCorrespondence(sanitizedOperand);
                        }
                    }
                    finally
                    {
                        _recursionLock = false;
                    }

                }
            }
            return EVPS7VariableOperandType.UnKnown;
        }


        /// <summary>
        /// Checks of the operand is a periphery operand
        /// </summary>
        protected virtual EVPS7VariableOperandType CheckForPeriphery(string operand, EVPS7VariableOperandType operandtype)
        {
            // The suffix check ignores case, so ":p" also marks periphery.
            if (operand.EndsWith(":P", StringComparison.InvariantCultureIgnoreCase))
            {
                if (operandtype == EVPS7VariableOperandType.Input)
                {
                    operandtype = EVPS7VariableOperandType.PInput;
                }
                else if (operandtype == EVPS7VariableOperandType.Output)
                {
                    operandtype = EVPS7VariableOperandType.POutput;
                }
            }

            return operandtype;
        }
        #endregion
    }
}
