/*
 * Describes a catalog shown as a tree. It has an id and a caption, several views of its items, the
 * selected item, and its data manager and accessor. It also carries template item sets grouped by
 * device kind, view and filter state, help mapping and context menu entries. Initialize takes an
 * optional connector id, which is null when omitted, and reports success as a bool.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using Pelnolia.VPSystem.VPManagement.CommandManagement;
    using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
    using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;

    public interface IVPCatalog
    {
        Guid Id { get; }
        string Caption { get; }

        bool IsFilterActive { get; set; }

        IVPCatalogItem SelectedCatalogItem { get; set; }

        /// <summary>
        /// Observable collections raise change notifications, so WPF bindings to the filtered and
        /// regular item lists update when items are added or removed.
        /// </summary>
        ObservableCollection<IVPCatalogItem> FilteredCatalogItems { get; }

        ObservableCollection<IVPCatalogItem> CatalogItems { get; }

        IEnumerable<IVPCatalogItem> AllCatalogItems { get; }

        /// <summary>
        /// A plain Collection rather than an ObservableCollection, so changes to the background
        /// items raise no collection change notifications.
        /// </summary>
        Collection<IVPCatalogItem> BackgroundCatalogItems { get; }

        IVPDataManagement DataManager { get; }

        IVPDataAccessor DataAccessor { get; set; }

        bool Initialize(Guid? connectorId = null);

        IEnumerable<IVPCatalogItem> TemplateItemsSingle { get; }

        IEnumerable<IVPCatalogItem> TemplateItemsSinglePLC { get; }
        IEnumerable<IVPCatalogItem> TemplateItemsSingleHMI { get; }
        IEnumerable<IVPCatalogItem> TemplateItemsSinglePeriphery { get; }
        IEnumerable<IVPCatalogItem> TemplateItemsSingleGSD { get; }
        IEnumerable<IVPCatalogItem> TemplateItemsSingleESI { get; }
        IEnumerable<IVPCatalogItem> TemplateItemsSingleGSDML { get; }

        IEnumerable<IVPCatalogItem> TemplateItemsSingleDrive { get; }

        bool IsVisible { get; set; }
        EVPCatalogView CatalogViewType { get; }

        bool IsWrappable { get; }
        /// <summary>
        /// Settable as a whole, so a caller can replace the complete set of filter options at once.
        /// </summary>
        VPCatalogFilterOptionContainer FilterOptions { get; set; }
        string SearchValue { get; set; }

        void SetTreeIsExpanded(bool isExpanded);

        bool IsActive { get; set; }

        /// <summary>
        /// Returns a bool for the given catalog-level filter option, telling whether this catalog
        /// accepts it.
        /// </summary>
        bool AcceptCatalogFilterOption(IVPCatalogFilterOption catalogFilterOption);

        IVPCatalogHelpTopicMapping HelpTopicMapping { get; }

        /// <summary>
        /// HasContextMenuEntries is paired with ContextMenuCollection, which holds the WPF elements
        /// shown in the catalog context menu.
        /// </summary>
        bool HasContextMenuEntries { get;  }
        ObservableCollection<FrameworkElement> ContextMenuCollection { get;  }

    }
}
