/*
 * Describes one node of a catalog tree. It holds its identity, its children in an observable
 * SubItems collection, and its links to data through a data element, tree child selection, data
 * object and accessor. It also carries display values such as caption, picture, font size and
 * translation id, and UI state such as selection, favorite and edit mode.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using System;
    using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Windows;
    using static VPAccessorDataContext;
    using Pelnolia.VPSystem.VPObjects.VPActionObjects;
    using Pelnolia.VPSystem.VPObjects.VPData;

    public interface IVPCatalogItem
    {
        string AutomationId { get; }
        Guid Id { get; set; }

        ObservableCollection<IVPCatalogItem> SubItems { get; }

        /// <summary>
        /// Returns a bool telling whether this item passes the given item-level filter option.
        /// </summary>
        bool AcceptCatalogItemFilterOption(CatalogFilters.IVPCatalogItemFilterOption catalogItemFilterOption);

        IVPDataElement DataElement { get; set; }

        EVPDataSourceBaseContext SubDataContext { get; set; }

        IVPResultTreeChildSelection TreeChildDataElement { get; set; }

        IVPItemDataObject DataObject { get; }

        IVPDataAccessor DataAccessor { get; set; }

        string TreeCaption { get; }

        IVPItemUI ItemUI { get; set; }

        string ComponentKey { get; set; }

        string Templatename { get; set; }

        string OrderNumber { get; set; }

        string PictureSource { get; set; }

        int FontSize { get; set; }

        /// <summary>
        /// TranslationId is unsigned, and the read-only HasTranslationId beside it reports whether
        /// the item has one.
        /// </summary>
        uint TranslationId { get; set; }

        bool HasTranslationId { get; }

        bool IsSelected { get; set; }

        /// <summary>
        /// Settable flag recording whether the item's data has been fully loaded.
        /// </summary>
        bool IsCompleteLoaded { get; set; }

        Guid LibraryId { get; set; }

        /// <summary>
        /// Returns a new catalog item properties object for this item.
        /// </summary>
        IVPBaseCatalogItemProperties CreateCatalogItemProperties();

        bool IsFavorite { get; set; }

        string VersionInformation { get; }

        bool HasContextMenuEntries { get; }
        ObservableCollection<FrameworkElement> ContextMenuCollection { get;  }

        bool IsInEditMode { get; set; }
    }
}
