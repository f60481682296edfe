/*
 * Defines catalog filter options, each holding an ordered collection of item filter options whose
 * FilterId arrays decide equality in CompareTo. The base comparison treats two options as equal
 * only when both collections are empty. The component option instead matches counts and then every
 * Guid pair by position, while the device and graphic options keep the base rule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters
{
    public interface IVPCatalogFilterOption
    {
        ICollection<VPCatalogItemFilterOptionBase> CatalogItemFilterOptions { get; } 
        bool CompareTo(IVPCatalogFilterOption filterOption);
    }

    public abstract class VPCatalogFilterOptionBase : IVPCatalogFilterOption
    {
        private ICollection<VPCatalogItemFilterOptionBase> _catalogItemFilterOptions;

        public ICollection<VPCatalogItemFilterOptionBase> CatalogItemFilterOptions
        {
            // Created lazily, so the getter never returns null; assigning null is undone on the
            // next read, which creates a new empty collection.
            get { return _catalogItemFilterOptions ?? (_catalogItemFilterOptions = new Collection<VPCatalogItemFilterOptionBase>()); }
            set { _catalogItemFilterOptions = value; }
        }

        protected VPCatalogFilterOptionBase()
        {

        }

        public virtual bool CompareTo(IVPCatalogFilterOption filterOption)
        {
            if(CatalogItemFilterOptions.Count == 0 && filterOption.CatalogItemFilterOptions.Count == 0)
            {
                return true;
            }
            return false;
        }
    }

    public class VPCatalogFilterOptionComponent : VPCatalogFilterOptionBase
    {
        public override bool CompareTo(IVPCatalogFilterOption filterOption)
        {
            // Order matters: the same filters in a different order make the options unequal, and
            // the runtime type of filterOption is not checked.
            if (CatalogItemFilterOptions.Count != filterOption.CatalogItemFilterOptions.Count)
            {
                return false;
            }

            for (var i = 0; i < CatalogItemFilterOptions.Count; i++)
            {
                var item1 = CatalogItemFilterOptions.ElementAt(i);
                var item2 = filterOption.CatalogItemFilterOptions.ElementAt(i);

                if (item1.FilterId.Length != item2.FilterId.Length)
                {
                    return false;
                }

                // Guids are compared by value; two empty FilterId arrays count as a match.
                for (var j = 0; j < item1.FilterId.Length; j++)
                {
                    var id1 = item1.FilterId[j];
                    var id2 = item2.FilterId[j];
                    if (id1 != id2)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    public class VPCatalogFilterOptionDevice : VPCatalogFilterOptionBase
    {
    }

    public class VPCatalogFilterOptionGraphicAWL : VPCatalogFilterOptionBase
    {
    }

    public class VPCatalogFilterOptionGraphicFUP : VPCatalogFilterOptionBase
    {
    }

    public class VPCatalogFilterOptionGraphicKOP : VPCatalogFilterOptionBase
    {
    }

    public abstract class VPCatalogItemFilterOptionBase : IVPCatalogItemFilterOption
    {
        public abstract Guid[] FilterId { get; set; }
    }
}
