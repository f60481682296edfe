using System;
using System.Collections.Generic;
using System.Linq;

using SysDiag = System.Diagnostics;

using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement.Caching
{
    /// <summary>
    ///  Interface for cache STEP7 online files.
    /// </summary>
    /// <remarks>
    ///   Should be possible in cache for all IVPObjects.
    /// </remarks>
    public interface IVPS7OnlineFileCache : IDisposable
    {
        /// <summary>
        /// Guarded Add method with File-Number from 1 to 65545.
        /// </summary>
        /// <param name="blockType">Supported S7 Block types: DB SDB OB FB FC re. VPTypes.Enumeration.EVPSymbolProtocolTable</param>
        /// <param name="fileNumber">File Number</param>
        void Add(IVPBlockType blockType, UInt16 fileNumber);

        /// <summary>
        /// Guarded Add method with File-Number from 1 to 65545.
        /// </summary>
        /// <param name="blockType">Supported S7 Block types: DB SDB OB FB FC re. VPTypes.Enumeration.EVPSymbolProtocolTable</param>
        /// <param name="fileNumber">File Number</param>
        /// <param name="binary">File binary</param>
        void Add(IVPBlockType blockType, UInt16 fileNumber, byte[] binary);

        /// <summary>
        /// Gets all available types and numbers
        /// </summary>
        /// <param name="blockType">Type of files e.g S7 Block types: DB SDB OB FB FC re. VPTypes.Enumeration.EVPSymbolProtocolTable</param>
        /// <returns>All cached contents of the type</returns>
        IEnumerable<IVPS7OnlineFileCacheEntryContent> Fetch(IVPBlockType blockType);

        /// <summary>
        /// Get content of file from cache or null
        /// </summary>
        /// <param name="blockType">File type to get</param>
        /// <param name="fileNumber">File number</param>
        /// <returns>File Content or null</returns>
        IVPS7OnlineFileCacheEntryContent Fetch(IVPBlockType blockType, UInt16 fileNumber);
    }

    /// <summary>
    /// Cache-Entry level 1 for types "DB, FC, FB, UDT, etc.
    /// </summary>
    public interface IVPS7OnlineFileCacheEntry : IDisposable
    {
        /// <summary>
        /// Supported S7 Block types: DB SDB OB FB FC re. VPTypes.Enumeration.EVPSymbolProtocolTable
        /// </summary>
        IVPBlockType BlockType { get; }

        /// <summary>
        /// File number
        /// </summary>
        /// <param name="fileNumber">File number</param>
        void Add(UInt16 fileNumber);

        /// <summary>
        /// File number and binary
        /// </summary>
        /// <param name="fileNumber">File number</param>
        /// <param name="binary">File binary</param>
        void Add(UInt16 fileNumber, byte[] binary);

        /// <summary>
        /// Gets the content of a file number.
        /// </summary>
        /// <param name="fileNumber">File number</param>
        /// <returns>File content</returns>
        IVPS7OnlineFileCacheEntryContent Fetch(int fileNumber);

        /// <summary>
        /// Gets all contents.
        /// </summary>
        /// <returns>All file contents</returns>
        IEnumerable<IVPS7OnlineFileCacheEntryContent> FetchAll();
    }
}
