namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
    using Pelnolia.VPSystem.VPObjects.VPData;

    /// <summary>
    /// Owns all catalogs, tracks the active one and builds device templates from catalog items.
    /// </summary>
    public interface IVPCatalogManager
    {
        Guid Slio053_1Dp00Guid { get;  }
        VPCatalogFilterOptionContainer ActiveFilterOptions { get; }
        bool HasVisibleCatalogItems { get; }

        void InitializeCatalogs();

        IVPCatalog ActiveCatalog { get; set; }

        /// <summary>
        /// Gets the system blocks S7-300 &amp; 400
        /// </summary>
        /// <value>The template items single.</value>
        IEnumerable<IVPCatalogItem> TemplateItemsSingle { get; }

        /// <summary>
        /// Gets the PLC items.
        /// </summary>
        /// <value>The template items single PLC.</value>
        IEnumerable<IVPCatalogItem> TemplateItemsSinglePLC { get; }

        /// <summary>
        /// Gets the HMI items.
        /// </summary>
        /// <value>The template items single HMI.</value>
        IEnumerable<IVPCatalogItem> TemplateItemsSingleHMI { get; }

        /// <summary>
        /// Gets the HMI items without movicon systems.
        /// </summary>
        /// <value>The template items single HMI.</value>
        IEnumerable<IVPCatalogItem> TemplateItemsSingleWithoutMoviconHMI { get; }

        /// <summary>
        /// Gets the periphery items.
        /// </summary>
        /// <value>The template items single periphery.</value>
        IEnumerable<IVPCatalogItem> TemplateItemsSinglePeriphery { get; }

        /// <summary>
        /// Gets the GSD items.
        /// </summary>
        /// <value>The template items single GSD.</value>
        IEnumerable<IVPCatalogItem> TemplateItemsSingleGSD { get; }

        /// <summary>
        /// Gets the ESI items.
        /// </summary>
        IEnumerable<IVPCatalogItem> TemplateItemsSingleESI { get; }

        IEnumerable<IVPCatalogItem> TemplateItemsSingleGSDML { get; }

        /// <summary>
        /// Gets the Drive items.
        /// </summary>
        IEnumerable<IVPCatalogItem> TemplateItemsSingleDrive { get; }

        /// <summary>
        /// Looks up by order number, limited to the given system family.
        /// </summary>
        IVPItemDataObject GetComponentTemplateByOrder(string order, Guid systemFamilyFilterId);
        IVPCatalogItem GetCatalogItemByOrder(string order, Guid systemFamilyFilterId);


        /// <summary>
        /// Builds a template from the first catalog item matching the predicate across the given
        /// catalogs.
        /// </summary>
        IVPItemDataObject CreateDeviceTemplate(IEnumerable<IVPCatalogItem> catalogs, Func<IVPCatalogItem, bool> wherePredicate);
        IVPItemDataObject CreateDeviceTemplate(string name);
        IVPItemDataObject CreateDeviceTemplate(Guid deviceTemplateId);
        IVPItemDataObject GetComponentByGuid(Guid gsdModuleGuid);


        /// <summary>
        /// Write-only: sets the expanded state of the catalog trees.
        /// </summary>
        bool IsExpandedCatalogTree { set; }

        ObservableCollection<IVPCatalog> Catalogs { get; }
        IVPCatalogItem SelectedCatalogItem { get; set; }
    }

}
