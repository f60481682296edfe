using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters
{
    /// <summary>
    /// Cataloag filter option container which contains any kind of filters
    /// </summary>
    public class VPCatalogFilterOptionContainer : ICloneable
    {
        private ICollection<IVPCatalogFilterOption> _catalogFilterOptions;

        /// <summary>
        /// Gets or sets the catalog filter options.
        /// </summary>
        /// <value>
        /// The catalog filter options.
        /// </value>
        public ICollection<IVPCatalogFilterOption> CatalogFilterOptions
        {
            // Created lazily, so the getter never returns null, even after null has been assigned.
            get { return _catalogFilterOptions ?? (_catalogFilterOptions = new List<IVPCatalogFilterOption>()); }
            set { _catalogFilterOptions = value; }
        }

        public object Clone()
        {
            // Shallow copy: the clone shares the same option collection, so adding to one also
            // changes the other.
            return MemberwiseClone();
        }

        /// <summary>
        /// Compare with another filter options.
        /// </summary>
        /// <param name="filterOptions"></param>
        /// <returns></returns>
        public bool CompareTo(VPCatalogFilterOptionContainer filterOptions)
        {
            // Comparing against null counts as equal.
            if (filterOptions == null) return true;
            if (CatalogFilterOptions.Count != filterOptions.CatalogFilterOptions.Count) return false;
            // Compares the two collections in order. The same options in a different order count
            // as unequal.
            for (var i = 0; i < CatalogFilterOptions.Count; i++)
            {
                var filterOptionItem = CatalogFilterOptions.ElementAt(i);
                var itemToCompareTo = filterOptions.CatalogFilterOptions.ElementAt(i);
                if (filterOptionItem.GetType() != itemToCompareTo.GetType()) return false;
                if (!filterOptionItem.CompareTo(itemToCompareTo)) return false;
            }

            return true;
        }
    }
}
