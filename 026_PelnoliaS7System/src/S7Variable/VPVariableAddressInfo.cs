/*
 * Parses a text S7 address into prefix, block number, byte and bit parts, then derives the operand
 * area and base data type from the prefix. ParseAddress normalises the text and splits off any
 * DB/DI block number or "->" part into PreFixInternal and OperandIndex. It hands the rest to the
 * base parser and then checks the result with ValidateAddressInfo. CreateAddressInfo and
 * SetAddressInfoExplicite run the base step first and then SubstituateOperandInfo, which fills
 * OperandType and calls SubstituateDatatypeSpecification. ToString rebuilds the canonical text,
 * which validation matches against regular expressions. Errors in these steps are logged rather
 * than thrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    ///     Class to describes a complex siemens S7 address information for a variable.
    /// </summary>
    public class VPVariableAddressInfo : VPS7AddressInfoBase
    {
        #region Properties (4)

        /// <summary>
        /// Set only by SubstituateOperandInfo; it is UnKnown when the prefix is empty or matches no
        /// known token or name.
        /// </summary>
        public EVPS7VariableOperandType OperandType { get; private set; }

        public string OperandTypeAsString => OperandType.OperandTypeAsString();

        /// <summary>
        /// Filled by SubstituateDatatypeSpecification and left unchanged when no branch applies,
        /// for example a DataBlock prefix without a DBB, DBW, DBD or DBX suffix.
        /// </summary>
        public S7DataTypeBaseDefinition DataTypeBase { get; set; }
        
        /// <summary>
        /// Block number taken from the DB/DI part, e.g. 10 for "DB10.DBW4"; it is assigned only
        /// when digits are found and parse as a ushort.
        /// </summary>
        public ushort OperandIndex { get; private set; }
        
        #endregion Properties

        #region Constructors (1)

        public VPVariableAddressInfo() : base()
        {
        }

        #endregion Constructors

        #region Methods (9)

        // Private Methods (4) 

#pragma warning disable CA1822 // Mark members as static
        private void ValidateAddressInfo()
        {
            // Nothing to check when the address is already invalid or has no prefix, so IsValid
            // stays as it is.
            if (!IsValid || string.IsNullOrEmpty(PreFix))
            {
                return;
            }

            // Matches against the text rebuilt by ToString, which has spaces removed from the
            // prefix and one separator before the byte address.
            var cAddress = ToString();
            var cByteAccessType = string.Empty;

            //Determines the type of byte access... (D(B|I) <id>.)
            var m = Regex.Match(cAddress, @"((S?D(B|I))\s*(\d(_?\d)*))",
                RegexOptions.IgnoreCase);
            // The block part such as "DB10" is kept so that its length counts toward the
            // full-length test at the end.
            if (m.Success)
            {
                cByteAccessType = m.Value;
            }

            // First tries a bit address: an input or output token, M, L, DBX or DIX, then byte.bit
            // with an optional ":P", e.g. "M 10.3".
            var pattern = @"((?<=\s?)(\.?\.?(["
                                  + VPS7TokenProvider.GetToken(EVPS7Token.EPipeToken,
                                        "E") + VPS7TokenProvider.GetToken(EVPS7Token.APipeToken,
                                        "A") +
                                  @"ML]|((DI|DB)X)))\s*((\d(_?\d)*))\.((\d(_?\d)*)(:P)?))";

            m = Regex.Match(cAddress, pattern, RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                // Otherwise tries byte, word and double-word forms that share these area
                // alternatives, including the peripheral tokens, DI and DB; each attempt appends
                // its size letter B, W or D.
                pattern = @"((?<=\s?)(\.?\.?([" +
                          VPS7TokenProvider.GetToken(EVPS7Token.EPipeToken, "E") +
                          VPS7TokenProvider.GetToken(EVPS7Token.APipeToken, "A") + 
                          "ML]|" + 
                          VPS7TokenProvider.GetToken(EVPS7Token.PEPipeToken, "PE") + "|" + 
                          VPS7TokenProvider.GetToken(EVPS7Token.PAPipeToken, "PA") + "|" + 
                          "DI|DB)";
                
                m = Regex.Match(cAddress,
                    pattern + "B)\\s*((\\d(_?\\d)*)(:P)?))",
                    RegexOptions.IgnoreCase);
                if (!m.Success)
                {
                    m = Regex.Match(cAddress, pattern + "W)\\s*((\\d(_?\\d)*)(:P)?))",
                        RegexOptions.IgnoreCase);
                    if (!m.Success)
                    {
                        m = Regex.Match(cAddress, pattern + "D)\\s*((\\d(_?\\d)*)(:P)?))",
                            RegexOptions.IgnoreCase);
                        if (!m.Success)
                        {
                            // Timer form: "T" followed by digits; because the digits use \d*, a
                            // bare "T" also matches.
                            m = Regex.Match(cAddress, @"(T\s*(\d*))",
                                RegexOptions.IgnoreCase);
                        }

                        if (!m.Success)
                        {
                            // Counter form: the counter token followed by digits.
                            m = Regex.Match(cAddress,
                                @"(" + VPS7TokenProvider.GetToken(EVPS7Token.CAreaToken, "Z") + @"\s*(\d*))",
                                RegexOptions.IgnoreCase);
                        }
                    }
                }
            }

            // Valid only if the range check passes and the block part plus the matched operand
            // cover the whole rebuilt text. For "MW 10" the word pattern matches all 5 characters,
            // so it passes; if nothing matched, m.Length is 0 and any non-empty text fails.
            // Addresses using "->" skip the length test.
            IsValid =
                CheckAddressByOperandType() && ((cByteAccessType.Length +
                                                 m.Length == cAddress.Length) ||
                                                RawAddress.Contains("->"));
        }

        private bool CheckAddressByOperandType()
        {
            switch (OperandType)
            {
                case EVPS7VariableOperandType.Output:
                case EVPS7VariableOperandType.Input:
                case EVPS7VariableOperandType.Memory:
                case EVPS7VariableOperandType.Counter:
                case EVPS7VariableOperandType.Timer:
                case EVPS7VariableOperandType.POutput:
                case EVPS7VariableOperandType.PInput:
                    // Areas addressed by byte need a ByteAddress of at most 65535; the block,
                    // local, symbol table and unknown types always pass.
                    return ByteAddress <= ushort.MaxValue;

                case EVPS7VariableOperandType.UnKnown:
                case EVPS7VariableOperandType.OrganisationBlock:
                case EVPS7VariableOperandType.DataBlock:
                case EVPS7VariableOperandType.FunctionCall:
                case EVPS7VariableOperandType.SystemFunctionCall:
                case EVPS7VariableOperandType.FunctionBlock:
                case EVPS7VariableOperandType.SystemFunctionBlock:
                case EVPS7VariableOperandType.ParameterBlock:
                case EVPS7VariableOperandType.DataInstanceBlock:
                case EVPS7VariableOperandType.Local:
                case EVPS7VariableOperandType.SymbolTable:
                default: return true;
            }
        }

        /// <summary>
        ///     Validates an address stream against common mistake
        /// </summary>
        /// <param name="addressStream"></param>
        /// <returns>validated address</returns>
        private static string ValidateAddressStream(string addressStream)
        {
            // Example: "DB10DBW4" matches "DB10", which has no "DB10." and no "->", so a dot is
            // inserted and the result is "DB10.DBW4".
            var result = addressStream;
            var matchByteAccessType = Regex.Match(result, @"\s*(D[BI])\s*([0-9])+");
            if (matchByteAccessType.Success && !Regex.IsMatch(result, @"->") &&
                result.IndexOf(matchByteAccessType.Value + ".", StringComparison.Ordinal) < 0)
            {
                // The dot is added only when text follows the block part, so "DB10" alone stays
                // unchanged.
                if (result.TrimEnd().Length + 1 > matchByteAccessType.Length + 1)
                {
                    // The insert position is the length of the match, which is the end of the
                    // block part when it starts the string.
                    result = result.Insert(matchByteAccessType.Length, ".");
                }
            }

            return result;
        }

        private void SubstituateOperandInfo()
        {
            // Resetting first keeps a type from an earlier parse from surviving when no case below
            // applies.
            OperandType = EVPS7VariableOperandType.UnKnown;
            if (string.IsNullOrEmpty(PreFix))
            {
                // With an empty prefix the method returns before the data type step, so
                // DataTypeBase keeps its previous value.
                return;
            }

            // Each area has pipe, equal, push, pop and bit token variants, and all of them map to
            // the same operand type.
            switch (PrefixTokenId)
            {
                case EVPS7Token.PEPipeToken:
                case EVPS7Token.PEEqualToken:
                case EVPS7Token.PEPushToken:
                case EVPS7Token.PEPopToken:
                case EVPS7Token.PEBitToken:
                    OperandType = EVPS7VariableOperandType.PInput;
                    break;
                case EVPS7Token.PAPipeToken:
                case EVPS7Token.PAEqualToken:
                case EVPS7Token.PAPushToken:
                case EVPS7Token.PAPopToken:
                case EVPS7Token.PABitToken:
                    OperandType = EVPS7VariableOperandType.POutput;
                    break;
                case EVPS7Token.EPipeToken:
                case EVPS7Token.EEqualToken:
                case EVPS7Token.EPushToken:
                case EVPS7Token.EPopToken:
                case EVPS7Token.EBitToken:
                    OperandType = EVPS7VariableOperandType.Input;
                    break;
                case EVPS7Token.APipeToken:
                case EVPS7Token.AEqualToken:
                case EVPS7Token.APushToken:
                case EVPS7Token.APopToken:
                case EVPS7Token.ABitToken:
                    OperandType = EVPS7VariableOperandType.Output;
                    break;
                case EVPS7Token.CAreaToken:
                    OperandType = EVPS7VariableOperandType.Counter;
                    break;
                // With no recognised token id, the prefix text is tested by name and the first hit
                // wins. SFB and SFC are checked before FB and FC, and PE and PA before E and A.
                // When nothing hits, the type stays UnKnown, as it does for token ids not listed.
                case EVPS7Token.EOF:
                    if (PreFix.ExistsToken("SFB"))
                    {
                        OperandType = EVPS7VariableOperandType.SystemFunctionBlock;
                    }
                    else if (PreFix.ExistsToken("SFC"))
                    {
                        OperandType = EVPS7VariableOperandType.SystemFunctionCall;
                    }
                    else if (PreFix.ExistsToken("UDT"))
                    {
                        OperandType = EVPS7VariableOperandType.ParameterBlock;
                    }
                    else if (PreFix.ExistsToken("DB"))
                    {
                        OperandType = EVPS7VariableOperandType.DataBlock;
                    }
                    else if (PreFix.ExistsToken("DI"))
                    {
                        OperandType = EVPS7VariableOperandType.DataInstanceBlock;
                    }
                    else if (PreFix.ExistsToken("OB"))
                    {
                        OperandType = EVPS7VariableOperandType.OrganisationBlock;
                    }
                    else if (PreFix.ExistsToken("FB"))
                    {
                        OperandType = EVPS7VariableOperandType.FunctionBlock;
                    }
                    else if (PreFix.ExistsToken("FC"))
                    {
                        OperandType = EVPS7VariableOperandType.FunctionCall;
                    }
                    else if (PreFix.ExistsToken("VAT"))
                    {
                        OperandType = EVPS7VariableOperandType.SymbolTable;
                    }
                    else if (PreFix.ExistsToken("M"))
                    {
                        OperandType = EVPS7VariableOperandType.Memory;
                    }
                    else if (PreFix.ExistsToken("L"))
                    {
                        OperandType = EVPS7VariableOperandType.Local;
                    }
                    else if (PreFix.ExistsToken("T"))
                    {
                        OperandType = EVPS7VariableOperandType.Timer;
                    }
                    else if (PreFix.ExistsToken("PE"))
                    {
                        OperandType = EVPS7VariableOperandType.PInput;
                    }
                    else if (PreFix.ExistsToken("PA"))
                    {
                        OperandType = EVPS7VariableOperandType.POutput;
                    }
                    else if (PreFix.ExistsToken("E"))
                    {
                        OperandType = EVPS7VariableOperandType.Input;
                    }
                    else if (PreFix.ExistsToken("A"))
                    {
                        OperandType = EVPS7VariableOperandType.Output;
                    }
                    else if (PreFix.ExistsToken("Z"))
                    {
                        OperandType = EVPS7VariableOperandType.Counter;
                    }

                    break;
            }

            // Runs last because the data type depends on the operand type set above.
            SubstituateDatatypeSpecification();
        }

        /// <summary>
        /// Derived classes can override this mapping. An address already marked as a bit address
        /// takes BOOL whatever its operand type.
        /// </summary>
        protected virtual void SubstituateDatatypeSpecification()
        {
            try
            {
                if (IsBitAddress)
                {
                    DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BOOL;
                }
                else
                {
                    switch (OperandType)
                    {
                        case EVPS7VariableOperandType.UnKnown:
                            DataTypeBase = S7DataTypeBaseDefinition.DT_S7_ANY;
                            break;
                        case EVPS7VariableOperandType.OrganisationBlock:
                            DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_OB;
                            break;
                        case EVPS7VariableOperandType.DataBlock:
                        case EVPS7VariableOperandType.DataInstanceBlock:
                            // The size comes from the block suffix in PreFixInternal; with no
                            // suffix, DataTypeBase keeps its value.
                            if (PreFixInternal.ExistsToken(new[] { "DBB", "DIB" }))
                            {
                                DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BYTE;
                            }
                            else if (PreFixInternal.ExistsToken(new[] { "DBW", "DIW" }))
                            {
                                DataTypeBase = S7DataTypeBaseDefinition.DT_S7_WORD;
                            }
                            else if (PreFixInternal.ExistsToken(new[] { "DBD", "DID" }))
                            {
                                DataTypeBase = S7DataTypeBaseDefinition.DT_S7_D_WORD;
                            }
                            else if (PreFixInternal.ExistsToken(new[] { "DBX", "DIX" }))
                            {
                                DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BOOL;
                                // Marking a DBX/DIX address as a bit address makes ToString append
                                // ".bit".
                                IsBitAddress = true;
                            }
                            break;
                        case EVPS7VariableOperandType.FunctionBlock:
                            DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_FB;
                            break;
                        case EVPS7VariableOperandType.FunctionCall:
                            DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_FC;
                            break;
                        case EVPS7VariableOperandType.SystemFunctionCall:
                            DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_SFC;
                            break;
                        case EVPS7VariableOperandType.SystemFunctionBlock:
                            DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BLOCK_SFB;
                            break;
                        case EVPS7VariableOperandType.Output:
                        case EVPS7VariableOperandType.Input:
                        case EVPS7VariableOperandType.Memory:
                        case EVPS7VariableOperandType.POutput:
                        case EVPS7VariableOperandType.PInput:
                        case EVPS7VariableOperandType.Local:
                            // B, W and D are tested in this order; a prefix with none of them,
                            // such as a plain M, is treated as a single bit.
                            if (PreFixInternal.ExistsToken("B"))
                            {
                                DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BYTE;
                            }
                            else if (PreFixInternal.ExistsToken("W"))
                            {
                                DataTypeBase = S7DataTypeBaseDefinition.DT_S7_WORD;
                            }
                            else if (PreFixInternal.ExistsToken("D"))
                            {
                                DataTypeBase = S7DataTypeBaseDefinition.DT_S7_D_WORD;
                            }
                            else
                            {
                                DataTypeBase = S7DataTypeBaseDefinition.DT_S7_BOOL;
                                IsBitAddress = true;
                            }

                            break;
                        case EVPS7VariableOperandType.Counter:
                            // Counters and timers get fixed types; ParameterBlock and SymbolTable
                            // have no case and leave DataTypeBase unchanged.
                            DataTypeBase = S7DataTypeBaseDefinition.DT_S7_COUNTER;
                            break;
                        case EVPS7VariableOperandType.Timer:
                            DataTypeBase = S7DataTypeBaseDefinition.DT_S7_TIMER;
                            break;
                    }
                }
            }
            catch (System.Exception exception)
            {
                // Failures are logged and not rethrown, so callers continue with whatever was
                // assigned before the error.
                VPLoggingFunctions.Error(this, exception.Message);
            }
        }
#pragma warning restore CA1822 // Mark members as static

        protected override void ParseAddress(string addressStream)
        {
            // Empty input returns before Clear, so the previous address state remains.
            if (string.IsNullOrEmpty(addressStream))
            {
                return;
            }

            try
            {
                Clear();

                var nIndex = 0;

                // Adds a missing dot after a DB/DI block number so the block part can be split at
                // the dot.
                addressStream = ValidateAddressStream(addressStream);


                // Detects a DB or DI block number (DBX, DBB, DBW and DBD are excluded by the
                // lookahead) or a "->" separator. Without either, nIndex stays 0 and the whole
                // text goes to the base parser.
                var bysteAccessType = Regex.Match(addressStream, @"((D(B|I))(?!(X|B|W|D)))|(->)",
                    RegexOptions.IgnoreCase);
                if (bysteAccessType.Success)
                {
                    // With a dot or "->" present, the block number becomes part of the prefix;
                    // without them, copying stops at the first digit.
                    var IndexOperand = Regex.IsMatch(addressStream, @"\.|(->)");

                    // For "DB10.DBW4" this copies "DB10" into PreFixInternal and leaves nIndex at
                    // 4, on the dot.
                    foreach (var c in addressStream.TakeWhile(c => c != '.' && c != '-' && c != ' '))
                    {
                        if (!IndexOperand && char.IsNumber(c))
                        {
                            break;
                        }

                        PreFixInternal += c;
                        nIndex++;
                    }

                    // E.g. "DB" alone is consumed entirely, so nothing is left to parse and the
                    // address is marked invalid.
                    if (nIndex >= addressStream.Length)
                    {
                        IsValid = false;
                        return;
                    }

                    // The two characters of "->" are skipped and not added to the prefix.
                    if (addressStream[nIndex] == '-')
                    {
                        nIndex++;
                    }

                    if (addressStream[nIndex] == '>')
                    {
                        nIndex++;
                    }

                    // The dot after the block number joins the prefix, giving "DB10." with nIndex
                    // 5.
                    if (char.IsPunctuation(addressStream[nIndex]))
                    {
                        PreFixInternal += addressStream[nIndex];
                        nIndex++;
                    }

                    // Takes the first run of digits in the prefix, so "DB10." yields 10. A prefix
                    // without digits gives an empty string, the parse fails and OperandIndex is
                    // left untouched.
                    if (ushort.TryParse(PreFixInternal.SkipWhile(c => !char.IsNumber(c))
                        .TakeWhile(char.IsNumber).Aggregate(string.Empty, (current, c) => current + c),
                        out var OperandIndex))
                    {
                        this.OperandIndex = OperandIndex;
                    }
                }

                // E.g. "DB10." ends right after the dot, so there is no operand left and the
                // address is invalid.
                if (nIndex >= addressStream.Length)
                {
                    IsValid = false;
                    return;
                }

                // The remainder, e.g. "DBW4", is parsed by the base class; ValidateAddressInfo
                // then checks the combined result and may clear IsValid.
                base.ParseAddress(addressStream.Substring(nIndex));

                ValidateAddressInfo();
            }
            catch (System.Exception exception)
            {
                // Any parsing exception is logged and swallowed, leaving the fields as they were
                // set before it.
                VPLoggingFunctions.Error(this, exception.Message);
            }
        }

        public override void CreateAddressInfo()
        {
            try
            {
                // The base step must run first because SubstituateOperandInfo reads the prefix and
                // token id it produces.
                base.CreateAddressInfo();

                SubstituateOperandInfo();
            }
            catch (System.Exception exception)
            {
                VPLoggingFunctions.Error(this, exception.Message);
            }
        }


        /// <summary>
        /// Marks the address valid without ValidateAddressInfo; IsValid is set only if neither step
        /// throws.
        /// </summary>
        public override void SetAddressInfoExplicite(EVPS7Token tokenId, string prefix, string offset)
        {
            try
            {
                base.SetAddressInfoExplicite(tokenId, prefix, offset);

                SubstituateOperandInfo();
                IsValid = true;
            }
            catch (System.Exception exception)
            {
                VPLoggingFunctions.Error(this, exception.Message);
            }
        }
        
        public override string ToString()
        {
            var result = string.Empty;

            if (string.IsNullOrEmpty(PreFix) && ByteAddress == 0)
            {
                // Gives an empty string when there is no prefix and the byte address is 0.
                return result;
            }

            var preFix = string.Empty;

            // Keeps "->" as the separator when the raw input used it; otherwise a single space is
            // used.
            var areaMarker = RawAddress?.Contains("->") == true ? "->" : " ";

            if (!string.IsNullOrWhiteSpace(PreFix))
            {
                preFix = PreFix.Replace(" ", "");
            }
            // E.g. prefix "M", byte 10 and bit 3 give "M 10.3"; a whitespace-only prefix leaves
            // just the separator and the number, e.g. " 5".
            result = string.Format("{0}{1}{2:d}", preFix, areaMarker, ByteAddress);

            if (IsBitAddress)
            {
                result += string.Format(".{0}", BitAddress);
            }

            return result;
        }

        #endregion Methods
    }
}
