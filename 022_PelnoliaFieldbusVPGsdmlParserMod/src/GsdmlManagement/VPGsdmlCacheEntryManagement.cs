/*
 * Groups GSDML cache entries by their Family value into a dictionary whose keys are the distinct
 * families in sorted order, reached through a shared static instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    /// <summary>
    /// Summary description for VPGsdmlCacheEntryManagement
    /// </summary>
    internal class VPGsdmlCacheEntryManagement
    {
        #region Basic property methods

        public static VPGsdmlCacheEntryManagement Instance = new VPGsdmlCacheEntryManagement();

        #endregion

        public Dictionary<string, IEnumerable<IVPGsdmlCacheEntry>> SortByFamily(IEnumerable<VPGsdmlCacheEntry> cacheEntries)
        {
            var sortedCacheEntries = new Dictionary<string, IEnumerable<IVPGsdmlCacheEntry>>();
            var keys = new List<string>();
            // The filter runs lazily while keys grows, so each family is added once. Every Family
            // must be non-null, because Dictionary.Add throws on a null key.
            foreach (var entry in cacheEntries.Where(e => !keys.Contains(e.Family)))
            {
                keys.Add(entry.Family);
            }

            keys.Sort();
            foreach (var key in keys)
            {
                var keySearch = key;
                sortedCacheEntries.Add(key, cacheEntries.ToList().Where(e => e.Family == keySearch));
            }

            return sortedCacheEntries;
        }
    }
}
