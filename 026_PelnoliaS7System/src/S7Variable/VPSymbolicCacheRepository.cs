/*
 * Holds a single process-wide registry of symbolic caches keyed by their Id, reached through
 * Instance because the constructor is private. The interface methods are implemented explicitly,
 * so callers must go through IVPSymbolicCacheRepository. A ConcurrentDictionary stores the
 * entries, so adds, removes and lookups from several threads need no extra locking.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.S7System.S7Variable
{
    public class VPSymbolicCacheRepository : IVPSymbolicCacheRepository
    {
        private readonly ConcurrentDictionary<Guid, IVPSymbolicCache> _symbolicCaches = new ConcurrentDictionary<Guid, IVPSymbolicCache>();

        private VPSymbolicCacheRepository() { }

        #region Implementation IVPSymbolicCacheRepository

        void IVPSymbolicCacheRepository.Add(IVPSymbolicCache cache)
        {
            if (cache == null) return;
            // TryAdd keeps an existing entry, so adding a second cache with an Id already present
            // is silently ignored.
            _symbolicCaches.TryAdd(cache.Id, cache);
        }

        void IVPSymbolicCacheRepository.Remove(IVPSymbolicCache cache)
        {
            if (cache == null) return;
            IVPSymbolicCache _;
            _symbolicCaches.TryRemove(cache.Id, out _);
        }

        IVPSymbolicCache IVPSymbolicCacheRepository.Get(Guid cacheId)
        {
            IVPSymbolicCache symbolicVariableCache;
            // An unknown Id leaves the out variable null, and that null is returned.
            _symbolicCaches.TryGetValue(cacheId, out symbolicVariableCache);

            return symbolicVariableCache;
        }

        IVPSymbolicCache IVPSymbolicCacheRepository.Get(IVPItem ownerItem)
        {
            // Linear scan over a snapshot of the values, returning the first cache whose Source
            // equals ownerItem or null. If several match, which one is returned is not defined.
            return _symbolicCaches.Values.FirstOrDefault(value => Equals(value.Source, ownerItem));
        }

        List<IVPSymbolicCache> IVPSymbolicCacheRepository.GetAll()
        {
            return _symbolicCaches.Values.ToList();
        }

        #endregion Implementation IVPSymbolicCacheRepository

        public static IVPSymbolicCacheRepository Instance { get; } = new VPSymbolicCacheRepository();
    }
}
