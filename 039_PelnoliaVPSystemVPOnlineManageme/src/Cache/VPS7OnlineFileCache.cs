/*
 * Keeps controller blocks or files in memory in two levels, keyed first by block type plus V-block
 * flag, then by file number, with each file's bytes held in a MemoryStream. The add methods create
 * the block-type group and the file entry when they are missing, while the fetch methods only read
 * and return null or nothing for unknown keys. Disposing the outer cache disposes every group,
 * each group disposes its file contents, and both dictionaries are then cleared.
 */
using Pelnolia.VPSystem.VPManagement.Caching;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Pelnolia.VPSystem.VPOnlineManagement.Cache
{
    /// <summary>
    /// Klasse zum Cachen der Bloecke bzw. Dateien vom verbundenen Controller
    /// </summary>
    public class VPS7OnlineFileCacheEntry : IVPS7OnlineFileCacheEntry, IDisposable
    {
        #region Fields

        /// <summary>
        /// File contents of this block type keyed by file number; a ushort file number widens to
        /// the int key, so Fetch(int) finds entries added under it.
        /// </summary>
        private readonly ConcurrentDictionary<int, IVPS7OnlineFileCacheEntryContent> _underlyingCache;
        private bool _disposedValue;

        #endregion Fields

        #region Properties

        public IVPBlockType BlockType { get; }

        #endregion Properties

        #region Constructors

        public VPS7OnlineFileCacheEntry(IVPBlockType key)
        {
            // BlockType is derived from the key's Type and IsVBlock rather than keeping the key
            // object itself.
            BlockType = key.Type.ToIVPBlockType(key.IsVBlock);

            _underlyingCache = new ConcurrentDictionary<int, IVPS7OnlineFileCacheEntryContent>();
        }

        #endregion Constructors

        #region Methods

        IVPS7OnlineFileCacheEntryContent IVPS7OnlineFileCacheEntry.Fetch(int fileNumber)
        {
            return _underlyingCache.TryGetValue(fileNumber, out var entry) ? entry : null;
        }

        /// <summary>
        /// ConcurrentDictionary.Values returns a snapshot, so later adds do not show up in a
        /// sequence that was already fetched.
        /// </summary>
        IEnumerable<IVPS7OnlineFileCacheEntryContent> IVPS7OnlineFileCacheEntry.FetchAll()
        {
            return _underlyingCache.Values;
        }

        /// <summary>
        /// Adding without data gives a new entry an empty buffer, or resets an existing entry's
        /// data to empty and marks it updated.
        /// </summary>
        void IVPS7OnlineFileCacheEntry.Add(ushort fileNumber)
        {
            ((IVPS7OnlineFileCacheEntry)this).Add(fileNumber, null);
        }

        void IVPS7OnlineFileCacheEntry.Add(ushort fileNumber, byte[] binary)
        {
            try
            {
                if (_underlyingCache.TryGetValue(fileNumber, out var entry))
                {
                    // Going through the Data setter disposes the old stream and sets IsUpdated, so
                    // an update is told apart from a first insert.
                    entry.Data = binary;
                }
                else
                {
                    // A new entry is built through the constructor, which does not set IsUpdated,
                    // so a first insert stays unmarked.
                    _underlyingCache.TryAdd(fileNumber, new VPS7OnlineFileCacheEntryContent(this.BlockType, fileNumber, binary));
                }
            }
            catch (System.Exception)
            {
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // Contents are disposed before Clear drops the references; the _disposedValue flag
                // turns any later Dispose call into a no-op.
                if (disposing && _underlyingCache != null)
                {
                    foreach (var entry in _underlyingCache)
                    {
                        ((IDisposable)entry.Value)?.Dispose();
                    }

                    _underlyingCache.Clear();
                }

                _disposedValue = true;
            }
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        #endregion Methods
    }

    public class VPS7OnlineFileCache : IVPS7OnlineFileCache, IDisposable
    {
        #region Fields
        /// <summary>
        /// Groups are keyed by text built in GetCacheEntry, so two IVPBlockType instances with
        /// equal Type and IsVBlock share one group.
        /// </summary>
        private readonly ConcurrentDictionary<string, IVPS7OnlineFileCacheEntry> _underlyingCache = new ConcurrentDictionary<string, IVPS7OnlineFileCacheEntry>();
        private bool _disposedValue;

        #endregion Fields

        #region Constructors

        public VPS7OnlineFileCache()
        {
        }

        #endregion Constructors

        #region Methods

        void IVPS7OnlineFileCache.Add(IVPBlockType blockType, ushort fileNumber)
        {
            ((IVPS7OnlineFileCache)this).Add(blockType, fileNumber, null);
        }

        void IVPS7OnlineFileCache.Add(IVPBlockType blockType, ushort fileNumber, byte[] binary)
        {
            try
            {
                // Only adding passes true here, so a group comes into existence only when a file
                // is added to it.
                var cacheEntry = GetCacheEntry(blockType, true);
                cacheEntry.Add(fileNumber, binary);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The method is an iterator, so the group lookup runs when the caller enumerates the
        /// result, not when Fetch is called; an unknown type yields an empty sequence.
        /// </summary>
        IEnumerable<IVPS7OnlineFileCacheEntryContent> IVPS7OnlineFileCache.Fetch(IVPBlockType blockType)
        {
            var entry = GetCacheEntry(blockType);
            if (entry == null)
            {
                yield break;
            }

            foreach (var item in entry.FetchAll())
            {
                yield return item;
            }
        }

        IVPS7OnlineFileCacheEntryContent IVPS7OnlineFileCache.Fetch(IVPBlockType blockType, ushort fileNumber)
        {
            // Returns null both for an unknown block type and for an unknown file number within a
            // known one.
            return GetCacheEntry(blockType)?.Fetch(fileNumber);
        }

        private IVPS7OnlineFileCacheEntry GetCacheEntry(IVPBlockType blockType, bool createIfNotExists = false)
        {
            // An enum and a bool format to their names, so for example a DB that is not a V-block
            // gives the key "DB|False".
            var key = $"{blockType.Type}|{blockType.IsVBlock}";

            if (!_underlyingCache.TryGetValue(key, out var cacheEntry) && createIfNotExists)
            {
                cacheEntry = new VPS7OnlineFileCacheEntry(blockType);
                _underlyingCache.TryAdd(key, cacheEntry);
            }

            return cacheEntry;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing && _underlyingCache != null)
                {
                    foreach (var entry in _underlyingCache)
                    {
                        ((IDisposable)entry.Value)?.Dispose();
                    }

                    _underlyingCache.Clear();
                }

                _disposedValue = true;
            }
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        #endregion Methods
    }

    public class VPS7OnlineFileCacheEntryContent : IVPS7OnlineFileCacheEntryContent, IDisposable
    {
        #region Fields

        /// <summary>
        /// Set to null by CleanupData, after which the Data getter falls back to an empty array.
        /// </summary>
        private MemoryStream _data;
        private bool _disposedValue;

        #endregion Fields

        #region Properties

        public ushort FileNumber { get; set; }

        public byte[] Data
        {
            // ToArray returns a new array on every read, so callers cannot change the cached bytes
            // through the result.
            get { return _data?.ToArray() ?? new byte[0]; }
            set
            {
                CleanupData();
                // A null value is stored as an empty stream, so Data never returns null.
                _data = new MemoryStream(value ?? new byte[0]);
                IsUpdated = true;
            }
        }

        public IVPBlockType Type { get; set; }

        /// <summary>
        /// Joins the type prefix and the number, for example DB with FileNumber 5 gives "DB5"; NDB
        /// and DI also give "DB5", and an unmapped type gives just "5".
        /// </summary>
        public string ComFileType => $"{GetFileType()}{FileNumber}";

        /// <summary>
        /// Set by every assignment to Data, including Add calls on an existing entry; the
        /// constructors leave it false.
        /// </summary>
        public bool IsUpdated { get; set; }

        #endregion Properties

        #region Constructors

        public VPS7OnlineFileCacheEntryContent(IVPBlockType type, ushort fileNumber) : this(type, fileNumber, null)
        {
        }

        public VPS7OnlineFileCacheEntryContent(IVPBlockType type, ushort fileNumber, byte[] data)
        {
            // The type is rebuilt from the passed Type and IsVBlock instead of keeping the passed
            // object.
            Type = type.Type.ToIVPBlockType(type.IsVBlock);
            this.FileNumber = fileNumber;
            _data = new MemoryStream(data ?? new byte[0]);
        }

        #endregion Constructors

        #region Methods

        private string GetFileType()
        {
            switch (Type.Type)
            {
                case EVPBlockTypes.OB:
                    return "OB";
                case EVPBlockTypes.FB:
                    return "FB";
                case EVPBlockTypes.FC:
                    return "FC";
                case EVPBlockTypes.DB:
                // NDB and DI share the "DB" prefix, so they produce the same ComFileType as a DB
                // with the same number.
                case EVPBlockTypes.NDB:
                case EVPBlockTypes.DI:
                    return "DB";
                case EVPBlockTypes.SDB:
                    return "SDB";
                case EVPBlockTypes.SFB:
                    return "SFB";
                case EVPBlockTypes.SFC:
                    return "SFC";
                default:
                    return string.Empty;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    CleanupData();
                }

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Used both before a replacement in the Data setter and on dispose; nulling the field
        /// makes a repeated call do nothing.
        /// </summary>
        private void CleanupData()
        {
            _data?.Close();
            _data?.Dispose();
            _data = null;
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        #endregion Methods
    }
}
