using System;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface for a SymbolicCacheEntry, stores a cache entry with guid, Symbol and absolute Address.
    /// </summary>
    public interface IVPSymbolicCacheEntry
    {
        /// <summary>
        /// Entry key used by the cache; separate from SymbolId, which links to symbol usages.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The symbol ID of the entry, needed for <see cref="IVPS7SymbolUsageCollector"/>. Is 
        /// associated with <see cref="IVPS7Symbol.Id"/>.
        /// </summary>
        Guid SymbolId { get; }
        /// <summary>
        /// Variable the entry was built from.
        /// </summary>
        IVPS7Variable Source { get; }
        /// <summary>
        /// Absolute address as text; Alias is the symbolic name.
        /// </summary>
        string Absolute { get; }
        string Alias { get; }
        string SymbolName { get; }

        #region Functions

        /// <summary>
        /// True when the entry belongs to the given scope.
        /// </summary>
        bool EqualScope(Guid scopeId);

        /// <summary>
        /// False for entries without a scope, which the cache lookups treat as global.
        /// </summary>
        bool HasScope();

        void ClearCache();

        #endregion
    }
}
