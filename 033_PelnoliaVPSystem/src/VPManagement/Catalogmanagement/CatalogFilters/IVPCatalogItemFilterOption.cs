/*
 * Describes an item-level filter option identified by a settable array of filter Guids.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters
{
    using System;

    public interface IVPCatalogItemFilterOption
    {
        Guid[] FilterId { get; set; }
    }
}
