/*
 * Finds operand usages in text-based source code by splitting it into lines, turning each line
 * into zero or more analyzed entries of operator and operand, and resolving each operand against
 * the symbolic cache. AnalyzeSourceCodeInternal drives this lazily: AnalyzeCodeLine parses a line,
 * CheckSpecialCases adds entries for indirection and pointers and strips a periphery marker, and
 * the base class's AnalyzeOperand yields cache entries. One usage is produced per cache entry,
 * carrying symbol, absolute address, access type and operand type. The field
 * _codeUnitInterfaceVariables carries a called block's interface across lines, so later parameter
 * lines take read or write access from its IN, OUT or IN_OUT group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Constants;

namespace Pelnolia.S7System.Consistency.CodeAnalyzer
{
    public class VPCodeAnalyzerTextBased : VPCodeAnalyzerBase
    {
        /// <summary>
        /// Interface variables of the block last resolved from the cache; cleared whenever a line
        /// without ':=' is parsed, so it only applies to the parameter lines that follow that
        /// block's resolution.
        /// </summary>
        private List<IVPS7Variable> _codeUnitInterfaceVariables;

        public VPCodeAnalyzerTextBased(IVPS7Code s7Code, IVPSymbolicCache symbolicCache) :
            base(s7Code, symbolicCache)
        {
            _codeUnitInterfaceVariables = null;
        }

        protected override IEnumerable<IVPUsage> AnalyzeSourceCodeInternal(string sourceCode)
        {
            // Each extracted line carries its text and its line number.
            var sourceLines = sourceCode.ExtractLinesOfStream(VPEncodings.UiEncoding);
            foreach (VPCodeLine codeLine in sourceLines)
            {
                var analyzedCodeLines = AnalyzeCodeLine(codeLine);
                foreach (var analyzedCodeLine in analyzedCodeLines)
                {
                    if (analyzedCodeLine == null)
                    {
                        continue;
                    }
                    // A null cache entry means the operand has no symbolic correspondence; such
                    // operands are handled in the first branch below.
                    var symbolicCacheEntries = AnalyzeOperand(analyzedCodeLine.Operand, analyzedCodeLine.HasIndirection);
                    foreach (var symbolicCacheEntry in symbolicCacheEntries)
                    {
                        var symbolName = string.Empty;
                        if (symbolicCacheEntry == null)
                        {
                            // Boolean literals have no address and produce no usage.
                            if (analyzedCodeLine.Operand.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase) ||
                                analyzedCodeLine.Operand.Equals("FALSE", StringComparison.InvariantCultureIgnoreCase))
                            {
                                continue;
                            }
                            // Operands without a cache entry still become usages when their
                            // operand type can be classified; unknown ones are skipped.
                            var operandtype = AnalyseOperandWhichHasNoSymbolicCorrespondence(analyzedCodeLine.Operand);
                            if (operandtype == EVPS7VariableOperandType.UnKnown)
                            {
                                continue;
                            }
                            var usageOperand = analyzedCodeLine.Operand;
                            // For a symbolic operand the symbolic segment is looked up without
                            // quotes; if it has an absolute address, that address replaces the
                            // segment in the reported address, while Symbol keeps the operand as
                            // written.
                            if (usageOperand.HasSymbolic())
                            {
                                symbolName = usageOperand;
                                var rel = usageOperand.GetLineSymbolicSegment();
                                var symbEntry = GetEntryfromSymbolCache(rel.Replace("\"", string.Empty), true);
                                if (symbEntry != null && !symbEntry.Absolute.IsNullOrWhitespace())
                                {
                                    usageOperand = usageOperand.Replace(rel, symbEntry.Absolute);
                                }
                            }
                            GetValueAccessTypeForCodeUnitInterfaceVariable(analyzedCodeLine);
                            // SymbolId stays empty because no cache entry backs this usage.
                            yield return new VPUsage
                            {
                                Operand = analyzedCodeLine.Operand,
                                Network = S7Code.Network.Number,
                                Line = analyzedCodeLine.LineNumber,
                                SymbolId = Guid.Empty,
                                Symbol = symbolName,
                                ValueAccessType = analyzedCodeLine.ValueAccessType,
                                AbsoluteAddress = usageOperand,
                                LineContent = analyzedCodeLine.CodeLine,
                                Operandtype = operandtype
                            };
                        }
                        else
                        {
                            // Loads the interface when this entry is a block, then applies the
                            // stored interface to this line's operator; the order lets a block
                            // resolved here be used at once.
                            GetInterfaceVariablesForCodeUnit(symbolicCacheEntry);
                            GetValueAccessTypeForCodeUnitInterfaceVariable(analyzedCodeLine);
                            var datatype = symbolicCacheEntry.Source as VPS7VariableBase;
                            var operand = analyzedCodeLine.Operand;
                            var absoluteOperand = symbolicCacheEntry.Absolute;
                            symbolName = symbolicCacheEntry.SymbolName;
                            // An operand written with the ':P' suffix whose resolved address is a
                            // plain input or output address, such as 'IW10', is reported as
                            // 'PIW10', and its symbol gets the ':P' suffix.
                            if (operand.EndsWith(VPPeripheryHelper.PeripherySuffix) && VPPeripheryHelper.IsAbsoluteInputOutputOperand(absoluteOperand))
                            {
                                absoluteOperand = VPPeripheryHelper.PeripheryPostfix + absoluteOperand;
                                analyzedCodeLine.Operand = absoluteOperand;
                                symbolName = VPPeripheryHelper.AddPeripherySuffix(symbolName);
                            }
                            // Set when CheckForPeripheryTextBased removed the operand's first
                            // character; that character is put back as 'P' on both the reported
                            // operand and the absolute address, and the suffixed symbol becomes
                            // the operand used for the type check.
                            if (analyzedCodeLine.IsPeriphery)
                            {
                                symbolName = VPPeripheryHelper.AddPeripherySuffix(symbolName);
                                operand = symbolName;
                                analyzedCodeLine.Operand = VPPeripheryHelper.PeripheryPostfix + analyzedCodeLine.Operand;
                                absoluteOperand = VPPeripheryHelper.PeripheryPostfix + absoluteOperand;
                            }
                            // datatype is null when the entry's source is not a VPS7VariableBase,
                            // and GetOperandType receives it as it is.
                            var operandType = GetOperandType(operand, datatype);
                            yield return new VPUsage
                            {
                                Operand = analyzedCodeLine.Operand,
                                Network = S7Code.Network.Number,
                                Line = analyzedCodeLine.LineNumber,
                                SymbolId = symbolicCacheEntry.SymbolId,
                                Symbol = symbolName,
                                ValueAccessType = analyzedCodeLine.ValueAccessType,
                                AbsoluteAddress = absoluteOperand,
                                LineContent = analyzedCodeLine.CodeLine,
                                Operandtype = operandType
                            };
                        }

                    }
                }
            }
        }

        private void GetValueAccessTypeForCodeUnitInterfaceVariable(IVPAnalyzedCodeLine analyzedCodeLine)
        {
            // Matches this line's operator, which on a ':=' line is the parameter name, against
            // the stored interface; no stored list, no matching name, or a group other than the
            // three below leaves the access type unchanged.
            if (_codeUnitInterfaceVariables?.FirstOrDefault(x => x.Name == analyzedCodeLine.Operator) is { } variable)
            {
                // Group names are compared with ordinal, case-sensitive equality.
                if (variable.GroupName.Equals("IN"))
                {
                    analyzedCodeLine.ValueAccessType = EVPAssignmentType.Read;
                }
                else if (variable.GroupName.Equals("OUT"))
                {
                    analyzedCodeLine.ValueAccessType = EVPAssignmentType.Write;
                }
                else if (variable.GroupName.Equals("IN_OUT"))
                {
                    analyzedCodeLine.ValueAccessType = EVPAssignmentType.ReadWrite;
                }
            }
        }

        private void GetInterfaceVariablesForCodeUnit(IVPSymbolicCacheEntry symbolicCacheEntry)
        {
            if (symbolicCacheEntry.Source == null)
            {
                return;
            }
            // Only entries that resolve to FC, FB, SFB or SFC blocks are looked up; any other
            // entry leaves the stored list as it was.
            if (symbolicCacheEntry.Source.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_FC ||
                symbolicCacheEntry.Source.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_FB ||
                symbolicCacheEntry.Source.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SFB ||
                symbolicCacheEntry.Source.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SFC)
            {
                // The code unit is found by matching its SymbolId to the cache entry's Id within
                // the owning project, and the union of its variables becomes the lookup list.
                if (symbolicCacheEntry.Source is VPS7ProjectVariableBase projectVariable &&
                    projectVariable.S7ProjectInstance.GetCodeUnits.CodeUnits.FirstOrDefault(x => x.SymbolId == symbolicCacheEntry.Id) is { } codeUnit)
                {
                    _codeUnitInterfaceVariables = codeUnit.SymbolTable.UnionOfVariables().ToList();
                }
            }
        }
        /// <summary>
        /// Turns one source line into zero or more analyzed entries. Comment lines, blank lines and
        /// lines where FindLineJumpCommand finds anything yield nothing. Any exception is flushed
        /// as a system exception and an empty list returned, so one bad line does not end the
        /// analysis.
        /// </summary>
        private IEnumerable<IVPAnalyzedCodeLine> AnalyzeCodeLine(VPCodeLine codeLine)
        {
            try
            {
                var analyzedCodeLines = new List<IVPAnalyzedCodeLine>();

                var text = codeLine.Text;
                if (text.IsCommentLine())
                {
                    return analyzedCodeLines;
                }
                var line = text.GetCodeLineWithoutComment().Trim();
                if (line.IsNullOrWhitespace() || !line.FindLineJumpCommand().IsNullOrWhitespace())
                {
                    return analyzedCodeLines;
                }
                var analyzedCodeLine = CreateAnalyzedCodeLineWithLineNumberAndLineContent(codeLine);

                // A 'name := operand' line gives one entry with the parameter as operator; if the
                // split does not give exactly two parts, control falls through to the empty result
                // at the end.
                if (line.ExistsToken(":="))
                {
                    string[] callParameterSequences = line.GetCallParameterSequences(false);
                    if (callParameterSequences.Length == 2)
                    {
                        analyzedCodeLine.Operator = callParameterSequences[0].Trim();
                        analyzedCodeLine.Operand = callParameterSequences[1].Trim();
                        analyzedCodeLines.Add(analyzedCodeLine);
                        // No access type is set here; for these lines it comes from the called
                        // block's interface during usage building.
                        CheckSpecialCases(codeLine, analyzedCodeLine, analyzedCodeLines);
                        return analyzedCodeLines;
                    }
                }
                else
                {
                    // A statement without ':=' ends any parameter list, so the stored interface is
                    // dropped.
                    _codeUnitInterfaceVariables = null;
                    // A leading jump mark is removed by keeping the text after its colon, so
                    // 'M001: L MW10' becomes 'L MW10'.
                    if (line.IsLineJumpMark())
                    {
                        line = line.GetSequenceAfterToken(":", StringComparison.Ordinal);
                        line = line.TrimStart();
                    }
                    var index = line.IndexOf(" ", StringComparison.Ordinal); // first space is responsible, that it is an a operator, not a="hallo welt"
                    // Splits at the first space, so 'L MW10' gives operator 'L' and operand
                    // 'MW10'; a line with no space, such as a lone 'SET', yields no entries.
                    if (index > 0)
                    {
                        var operand = line.Substring(index).Trim();
                        var op = line.Substring(0, index).Trim();
                        // A block call with a parameter sequence gives one entry per operand,
                        // split first on the quoted-name separator and otherwise on commas; these
                        // entries are added in reverse order and skip the special-case checks and
                        // access-type step.
                        if (line.IsBlockCallWithParametersSequence())
                        {
                            IEnumerable<string> operands = SplitOperand(operand, "\" , \"", true);
                            if (!operands.Any())
                            {
                                operands = SplitOperand(operand, ",", false);
                            }
                            if (operands.Any())
                            {
                                foreach (var value in operands.Reverse())
                                {
                                    var newAnalyzedCodeLine = CreateAnalyzedCodeLineWithLineNumberAndLineContent(codeLine);
                                    newAnalyzedCodeLine.Operator = op;
                                    newAnalyzedCodeLine.Operand = value.Trim();
                                    analyzedCodeLines.Add(newAnalyzedCodeLine);
                                }
                                return analyzedCodeLines;
                            }
                        }

                        // Reached also when no split produced any operand, so the whole operand
                        // stays one entry.
                        analyzedCodeLine.Operand = operand;
                        analyzedCodeLine.Operator = op;
                        analyzedCodeLines.Add(analyzedCodeLine);
                        CheckSpecialCases(codeLine, analyzedCodeLine, analyzedCodeLines);

                        // Runs after the special-case checks so that entries they added, or that
                        // replaced the original, get an access type too.
                        foreach (var analyzedLine in analyzedCodeLines)
                        {
                            SetValueAccessType(analyzedLine);
                        }
                        return analyzedCodeLines;
                    }
                }
            }
            catch (System.Exception exception)
            {
                new VPSystemException(this, "::AnalyzeString", exception).Flush();
            }
            return new List<IVPAnalyzedCodeLine>();
        }

        /// <summary>
        /// Order matters: indirection sets HasIndirection first, which makes CheckForPointer skip
        /// that operand; the periphery check then works on the original entry's operand.
        /// </summary>
        private void CheckSpecialCases(VPCodeLine codeLine, IVPAnalyzedCodeLine analyzedCodeLine, List<IVPAnalyzedCodeLine> analyzedCodeLines)
        {
            CheckForIndirection(codeLine, analyzedCodeLine, analyzedCodeLines);
            CheckForPointer(codeLine, analyzedCodeLine, analyzedCodeLines);
            CheckForPeripheryTextBased(analyzedCodeLine);
        }

        private void CheckForPeripheryTextBased(IVPAnalyzedCodeLine analyzedCodeLine)
        {
            // CheckForPeriphery comes from the base class; any non-null result marks the entry as
            // periphery and removes its first character, which usage building restores as 'P'.
            if (CheckForPeriphery(analyzedCodeLine.Operand) is { })
            {
                analyzedCodeLine.Operand = analyzedCodeLine.Operand.Remove(0, 1);
                analyzedCodeLine.IsPeriphery = true;
            }
        }

        /// <summary>
        /// Read is checked first: operators whose token id starts with And, Nand or OpenDataBlock,
        /// or whose text starts with O, X or L, read. Otherwise operators starting with '=', Z, S,
        /// R, T, FR, FP or FN, or whose first character's token id starts with Counter, write.
        /// Anything else keeps its current access type.
        /// </summary>
        private void SetValueAccessType(IVPAnalyzedCodeLine analyzedCodeLine)
        {
            var operatorToken = VPS7TokenProvider.GetTokenId(analyzedCodeLine.Operator).ToString();
            if (operatorToken.StartsWith("And")
                || operatorToken.StartsWith("Nand")
                || operatorToken.StartsWith("OpenDataBlock")
                || analyzedCodeLine.Operator.StartsWith("O")
                || analyzedCodeLine.Operator.StartsWith("X")
                || analyzedCodeLine.Operator.StartsWith("L"))
            {
                analyzedCodeLine.ValueAccessType = EVPAssignmentType.Read;
            }
            else if (analyzedCodeLine.Operator.StartsWith("=")
                     || analyzedCodeLine.Operator.StartsWith("Z")
                     || analyzedCodeLine.Operator.StartsWith("S")
                     || analyzedCodeLine.Operator.StartsWith("R")
                     || analyzedCodeLine.Operator.StartsWith("T")
                     || analyzedCodeLine.Operator.StartsWith("FR")
                     || analyzedCodeLine.Operator.StartsWith("FP")
                     || analyzedCodeLine.Operator.StartsWith("FN")
                     || VPS7TokenProvider.GetTokenId(analyzedCodeLine.Operator[0].ToString(CultureInfo.InvariantCulture)).ToString().StartsWith("Counter"))
            {
                analyzedCodeLine.ValueAccessType = EVPAssignmentType.Write;
            }
        }
        /// <summary>
        /// A direct pointer operand replaces every entry collected so far with the pointed-to
        /// address. The 'P#' prefix and any matched data-type part are removed, and spaces are
        /// squeezed out of non-symbolic addresses, so 'P#M 10.0' with no data-type part becomes
        /// 'M10.0'.
        /// </summary>
        private void CheckForPointer(VPCodeLine codeLine, IVPAnalyzedCodeLine analyzedCodeLine, List<IVPAnalyzedCodeLine> analyzedCodeLines)
        {
            if (analyzedCodeLine.Operand.IsPointer() && !analyzedCodeLine.HasIndirection)
            {
                analyzedCodeLines.Clear();
                var newOperand = analyzedCodeLine.Operand.ReplaceFirst("P#", string.Empty);
                var matchVariabletype = Regex.Match(newOperand, VPS7Regexes.AnyPointerDataTypeDefinitionPart, RegexOptions.IgnoreCase);
                var newOperandWithoutPrefix = newOperand;
                if (matchVariabletype.Success)
                {
                    newOperandWithoutPrefix = newOperand.Replace(matchVariabletype.Value, string.Empty).Trim();
                }
                var isSymbolic = newOperandWithoutPrefix.HasSymbolic();
                if (!isSymbolic)
                {
                    newOperandWithoutPrefix = newOperandWithoutPrefix.Replace(" ", string.Empty);
                }

                var newStandardAnalyzedCodeLine = CreateAnalyzedCodeLineWithLineNumberAndLineContent(codeLine);
                newStandardAnalyzedCodeLine.Operator = analyzedCodeLine.Operator;
                newStandardAnalyzedCodeLine.Operand = newOperandWithoutPrefix;
                analyzedCodeLines.Add(newStandardAnalyzedCodeLine);
                // For a symbolic target a second entry holds only the symbolic segment, so it
                // resolves against the cache on its own.
                if (isSymbolic)
                {
                    //Resolve symbolic as a new operand
                    var symbolicAddress = newOperandWithoutPrefix.GetLineSymbolicSegment();
                    var newPointerSymbolicCacheEntry = CreateAnalyzedCodeLineWithLineNumberAndLineContent(codeLine);
                    newPointerSymbolicCacheEntry.Operator = analyzedCodeLine.Operator;
                    newPointerSymbolicCacheEntry.Operand = symbolicAddress;
                    analyzedCodeLines.Add(newPointerSymbolicCacheEntry);
                }
                else
                {
                    //Check for pointer to db.dbX
                    if (newOperandWithoutPrefix.Contains(".") && newOperandWithoutPrefix.StartsWith("DB"))
                    {
                        //Pointer to data block can also be specified in the form P#DB<number>.DBX...
                        //In that case, the data block is added as an operand

                        //take first part of split
                        string paramDb = newOperand.Split('.').FirstOrDefault();
                        // For 'P#DB5.DBX0.0' this extra entry gets the operand 'DB5', the text
                        // before the first dot.
                        var newOperandPointerCacheEntry = CreateAnalyzedCodeLineWithLineNumberAndLineContent(codeLine);
                        newOperandPointerCacheEntry.Operator = analyzedCodeLine.Operator;
                        newOperandPointerCacheEntry.Operand = paramDb;
                        analyzedCodeLines.Add(newOperandPointerCacheEntry);
                    }
                }
            }
        }

        /// <summary>
        /// When the base class's GetIndirectionSequence finds an indirection part, that part
        /// becomes its own entry with the same operator, and the original entry is marked
        /// HasIndirection, which AnalyzeOperand and CheckForPointer then take into account.
        /// </summary>
        private void CheckForIndirection(VPCodeLine codeLine, IVPAnalyzedCodeLine analyzedCodeLine, List<IVPAnalyzedCodeLine> analyzedCodeLines)
        {
            string indirectionSegment = GetIndirectionSequence(analyzedCodeLine.Operand, true);
            if (!indirectionSegment.IsNullOrWhitespace())
            {
                var newIndirectOperandAnalyzedCodeLine = CreateAnalyzedCodeLineWithLineNumberAndLineContent(codeLine);
                newIndirectOperandAnalyzedCodeLine.ValueAccessType = analyzedCodeLine.ValueAccessType;
                newIndirectOperandAnalyzedCodeLine.Operator = analyzedCodeLine.Operator;
                newIndirectOperandAnalyzedCodeLine.Operand = indirectionSegment;
                analyzedCodeLines.Add(newIndirectOperandAnalyzedCodeLine);
                analyzedCodeLine.HasIndirection = true;
            }
        }
        /// <summary>
        /// Returns an empty list when the separator is absent, which lets the caller try the next
        /// separator. With formatSymbolic each piece is trimmed and re-quoted: '"A" , "B"' splits
        /// into '"A' and 'B"', which become '"A"' and '"B"'. Empty pieces are dropped.
        /// </summary>
        private List<string> SplitOperand(string operand, string split, bool formatSymbolic)
        {
            var operands = new List<string>();
            if (operand.IsNullOrWhitespace())
            {
                return operands;
            }
            if (operand.Contains(split))
            {
                var splits = operand.Split(new[] { split }, StringSplitOptions.RemoveEmptyEntries).ToList();
                foreach (var value in splits)
                {
                    var formattedValue = value;
                    if (formatSymbolic)
                    {
                        formattedValue = "\"" + value.Trim().Replace("\"", string.Empty) + "\"";
                    }
                    operands.Add(formattedValue);
                }
            }
            return operands;
        }

        /// <summary>
        /// Each entry starts with the raw line text and its line number; the caller fills in
        /// operator, operand and flags.
        /// </summary>
        private IVPAnalyzedCodeLine CreateAnalyzedCodeLineWithLineNumberAndLineContent(VPCodeLine codeLine)
        {
            return new VPAnalyzedCodeLine
            {
                CodeLine = codeLine.Text,
                LineNumber = (int)codeLine.Nr
            };
        }
    }
}
