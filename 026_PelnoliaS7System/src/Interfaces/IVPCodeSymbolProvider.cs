/*
 * Declares encode and decode operations over a block's source code, for the whole text or a single
 * line, with separate decode paths for the compiler and for ASCII export. Encode and EncodeLine
 * each have an overload that takes an EVPMnemonicId. The provider holds a symbolic cache and the
 * raw and current source, lists block dependencies, symbol usages and cache entries, and updates
 * symbol mappings through project variables.
 */
using System;
using System.Collections.Generic;
using Pelnolia.S7System.Contracts.Blocks;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Types;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPCodeSymbolProvider
    {
        IVPSymbolicCache Cache { get; }
        string RawSourceCode { get; }
        string SourceCode { get; set; }
        bool RequireEncoding { get; set; }
        bool RequireDecoding { get; set; }
        EVPSourceCodeProviderType Type { get; }
        string Decode();
        string Encode();
		string Encode(EVPMnemonicId mnemonicId);
        string DecodeForCompiler();
        string DecodeForAsciiSourceExport(bool includingSymbols, bool toIec);
        string DecodeLine(string lineOfCode);
        string EncodeLine(string lineOfCode);
		string EncodeLine(string lineOfCode, EVPMnemonicId mnemonicId);
        /// <summary>
        /// withEncoding defaults to true, so callers that omit it get the encoding path.
        /// </summary>
        string DecodeLineForCompiler(string lineOfCode, bool withEncoding = true);
        string GetSymbolAsCaseSensitive(string symbol);
        IEnumerable<IVPS7BlockType> GetBlockDependencies(bool absolute);
        IEnumerable<IVPUsage> GetSymbolUsages();
        IEnumerable<IVPSymbolicCacheEntry> GetSymbolsFromCache(string codeline);
        void OnDispose();

        bool ApplyVariableNameChange(S7Variable.S7Variable variable);
        void ResetSymbolMappingBySymbolVariable(IVPS7ProjectVariable symbolVariable);
        void ChangeSymbolNameMappingBySymbolVariable(IVPS7ProjectVariable symbolVariable);

        bool HasSymbolUsageBySymbolName(string symbolName);
    }
}
