using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface for symbol cache. Maybe useful to wrap two helper function into the cache, e.g. IsChanged() and Merge();
    /// </summary>
    public interface IVPSymbolicCache
    {
        /// <summary>
        /// Event called if the cache is initialized.
        /// </summary>
        event EventHandler CacheInitializeDone;

        /// <summary>
        /// Cache identity; the repository also finds caches by this id.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Object the cache was built for.
        /// </summary>
        object Source { get; }

        /// <summary>
        /// Set together with raising CacheInitializeDone; callers should not fetch before it is
        /// true.
        /// </summary>
        bool IsCacheInitialized { get; set; }

        /// <summary>
        /// Timestamp of the last full cache update process.
        /// </summary>
        long LastUpdateCache { get; set; }

        #region Functions

        /// <summary>
        /// Add and Remove overloads keep the cache in step with single variables and whole tables.
        /// </summary>
        void Add(IVPS7Variable variable);
        void Add(IVPS7VariableOwner table);
        void Remove(IVPS7Variable variable);
        void Remove(IVPS7VariableOwner table);
        void Remove(Guid key);
        /// <summary>
        /// Lookups return a Guid rather than an entry; a null scopeId leaves the scope open.
        /// </summary>
        Guid FetchIdByAddress(string address, Guid? scopeId = null);
        Guid FetchIdByAlias(string alias, Guid? scopeId = null);
        Guid FetchIdByOriginalAlias(string alias, Guid? scopeId = null);
        /// <summary>
        /// Without a scope the address check is not limited to one scope.
        /// </summary>
        bool ExistsAddress(string address);
        bool ExistsAddress(string address, Guid? scopeId);
        bool ExistsSymbolInGlobalScope(string symbol);
        bool ExistsSymbolInGivenScope(string symbol, Guid? scopeId);
        bool ExistsSymbolInAnyScope(string symbol);
        /// <summary>
        /// True when one symbol name occurs more than once, e.g. in different scopes.
        /// </summary>
        bool ExistsMultipleSymbolsByName(string symbolName);
        /// <summary>
        /// Fetch by the entry Id; FetchByScope also requires the entry's scope to match.
        /// </summary>
        IVPSymbolicCacheEntry Fetch(Guid key);
        IVPSymbolicCacheEntry FetchByScope(Guid key, Guid? scopeId);
        bool Contains(Guid key);
        List<IVPSymbolicCacheEntry> GetEntries();
        /// <summary>
        /// Removes all entries; the cache then needs a new full update.
        /// </summary>
        void ClearCache();

        #endregion
    }
}
