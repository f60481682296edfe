/*
 * Describes a catalog-level filter option that holds a settable collection of item filter options
 * and can be compared with another option.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters
{
    using System.Collections.Generic;

    public interface IVPCatalogFilterOption
    {
        ICollection<VPCatalogItemFilterOptionBase> CatalogItemFilterOptions { get; set; }
        bool CompareTo(IVPCatalogFilterOption filterOption);
    }
}
