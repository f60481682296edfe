/*
 * Answers symbol lookups from an IVPSymbolicCache. A symbol name and optional scope are resolved
 * to a cache id, the cached VPS7SymbolVariable is read, and its name, raw operand address and data
 * type are returned as a VPSymbolInfo.
 */
using System;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Variable;

namespace Pelnolia.S7System.Types
{
    public class VPSymbolicCacheSymbolLookup : IVPSymbolLookup
    {
        private IVPSymbolicCache SymbolicCache { get; set; }

        public VPSymbolicCacheSymbolLookup(IVPSymbolicCache symbolicCache)
        {
            if (symbolicCache == null)
            {
                throw new ArgumentNullException(nameof(symbolicCache));
            }
            this.SymbolicCache = symbolicCache;
        }

        /// <summary>
        /// Explicit interface member. It is true exactly when GetSymbolByName finds something.
        /// </summary>
        bool IVPSymbolLookup.Exists(string symbolName, Guid? scope)
        {
            return ((IVPSymbolLookup) this).GetSymbolByName(symbolName, scope) != null;
        }

        IVPSymbolInfo IVPSymbolLookup.GetSymbolByName(string symbolName, Guid? scope)
        {
            Guid symbolVariableId = this.SymbolicCache.FetchIdByAlias(symbolName, scope);
            // Guid.Empty from FetchIdByAlias means the alias is unknown, and the lookup yields
            // null.
            if (symbolVariableId == Guid.Empty)
                return null;

            // The cached entry's Source must be a VPS7SymbolVariable; the cast throws otherwise.
            VPS7SymbolVariable symbolVariable = (VPS7SymbolVariable)this.SymbolicCache.Fetch(symbolVariableId).Source;
            return new VPSymbolInfo()
            {
                SymbolName = symbolVariable.Name,
                OperandAddress = symbolVariable.AddressInfo.RawAddress,
                OperandDataType = symbolVariable.DataType.DataTypeSpecification.Type
            };
        }
    }
}
