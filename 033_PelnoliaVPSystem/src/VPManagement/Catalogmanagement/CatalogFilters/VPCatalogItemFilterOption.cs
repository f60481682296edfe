using System;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters
{
    /// <summary>
    /// Dedicated filter option which can be used to filter catalog items based on their Ids
    /// </summary>
    public class VPCatalogItemFilterOption : VPCatalogItemFilterOptionBase
    {
        #region #Properties
        /// <summary>
        /// The list of item Ids that this option accepts.
        /// </summary>
        public override Guid[] FilterId { get; set; }
        #endregion
    }

    public class VPCatalogFilterOptionHMI : VPCatalogFilterOptionBase
    {
    }

    public class VPCatalogFilterOptionCodeLibrary : VPCatalogFilterOptionBase
    {
    }
}
