/*
 * Builds a VPCatalogFilterOptionContainer from either a single filter option or a sequence of
 * them. Both overloads return null for null input rather than an empty container.
 */
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters
{
    /// <summary>
    /// Class for creation of <see cref="VPCatalogFilterOptionContainer"/> objects
    /// .
    /// </summary>
    public static class VPCatalogItemFilterCreator
    {

        public static VPCatalogFilterOptionContainer CreateFilter(VPCatalogFilterOptionBase filterOption)
        {
            if (filterOption == null)
                return null;

            // The collection initializer adds to the list that the CatalogFilterOptions getter
            // creates on first access, so the result holds exactly one option.
            return new VPCatalogFilterOptionContainer
            {
                CatalogFilterOptions = {filterOption}
            };
        }

        public static VPCatalogFilterOptionContainer CreateFilter(IEnumerable<VPCatalogFilterOptionBase> filterOptions)
        {
            if (filterOptions == null)
                return null;

            var container = new VPCatalogFilterOptionContainer();

            // Elements are added in enumeration order with no filtering. An empty sequence gives
            // an empty container, unlike a null sequence.
            foreach (var filterOption in filterOptions)
            {
                container.CatalogFilterOptions.Add(filterOption);
            }

            return container;
        }
    }
}
