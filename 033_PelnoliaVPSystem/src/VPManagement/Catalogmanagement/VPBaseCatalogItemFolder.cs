using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    /// <summary>
    /// Base class for folders in the catalog
    /// </summary>
    /// <see cref="VPBaseCatalogItem"/>
    public class VPBaseCatalogItemFolder : VPBaseCatalogItem, IVPCatalogItemFolder
    {
        #region Properties

        /// <summary>
        /// The catalog item type of this folder.
        /// </summary>
        public EVPCatalogItemType ItemType { get; set; }

        public EVPCatalogItemFolderTypes CatalogItemFolderType { get; set; }

        /// <summary>
        /// Gets the collection of sub items
        /// </summary>
        /// <see cref="IVPCatalogItem"/>
        public override ObservableCollection<IVPCatalogItem> SubItems => _subItems;

        private readonly ObservableCollection<IVPCatalogItem> _subItems = new ObservableCollection<IVPCatalogItem>();

        public override bool IsExpanded
        {
            // Expansion state is stored in the shared UI node rather than in a field.
            get { return ItemUI.ItemTree.IsExpanded; }
            set
            {
                if (ItemUI.ItemTree.IsExpanded == value) return;

                ItemUI.ItemTree.IsExpanded = value;
                this.RaisePropertyChanged(p => p.IsExpanded, false);

                // The first expansion of a folder that is not fully loaded re-raises SubItems so
                // that the view fetches its children.
                if (value && IsCompleteLoaded == false)
                {
                    this.RaisePropertyChanged(p => p.SubItems, false);
                }
            }
        }

        /// <summary>
        /// Returns if folder is from user catalog.
        /// </summary>
        public bool IsFromUserCatalog { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VPBaseCatalogItemFolder"/> class.
        /// </summary>
        public VPBaseCatalogItemFolder()
        {
        }

        /// <summary>
        /// Copy constructor for an sub catalog item folder.
        /// </summary>
        /// <param name="catalogItemFolder"></param>
        public VPBaseCatalogItemFolder(VPBaseCatalogItemFolder catalogItemFolder)
            : base(catalogItemFolder)
        {
            // The new folder holds a new collection containing the same child items. Adding or
            // removing children in one folder does not affect the other.
            _subItems = new ObservableCollection<IVPCatalogItem>(catalogItemFolder.SubItems);
            ItemType = catalogItemFolder.ItemType;
            CatalogItemFolderType = catalogItemFolder.CatalogItemFolderType;
            IsFromUserCatalog = catalogItemFolder.IsFromUserCatalog;
        }
        #endregion
    }
}
