/*
 * Contract for a cached GSDML entry: its kind, a GUID identity, child items forming a tree, and
 * read-only descriptive fields such as vendor, order number and file.
 */
using System;
using System.Collections.Generic;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    public interface IVPGsdmlCacheEntry
    {
        #region Properties

        EVPGsdmlCacheItemTypes ItemType { get; set; }

        Guid CacheEntryId { get; }

        List<IVPGsdmlCacheItem> SubCacheItems { get; set; }
        bool HasSubEntries { get; }

        string Name { get; set; }

        string SchemaVersion { get; }
        string Vendor { get; }
        string ProductFamily { get; }
        string OrderNumber { get; }
        string File { get; }
        string FileVersion { get; }
        string InfoText { get; }
        string DeviceId { get; }

        #endregion
    }
}
