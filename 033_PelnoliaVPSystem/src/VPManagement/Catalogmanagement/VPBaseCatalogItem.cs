using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    /// <summary>
    /// Base tree node of the hardware catalog. It loads its item data object lazily from
    /// TreeChildDataElement when DataObject is first read.
    /// </summary>
    public class VPBaseCatalogItem : VPObject, IVPCatalogItemPrimitive
    {
        #region enums

        public enum EVPCatalogItemType
        {
            /// <summary>
            /// Item is unknown.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Item is an type item "Language text x".
            /// </summary>
            TypeFolder,

            /// <summary>
            /// Item is an vendor item.
            /// </summary>
            VendorFolder,

            /// <summary>
            /// Item is an family item.
            /// </summary>
            FamilyFolder,

            /// <summary>
            /// Item is an station folder.
            /// </summary>
            StationFolder,

            /// <summary>
            /// Item is a station "Station 5".
            /// </summary>
            Stations,

            /// <summary>
            /// Item is a device item.
            /// </summary>
            Device,

            DeviceFolder,

            ModuleFolder,

            Module,

            FileFolder,

            Submodule,

            // Levels of the GSD catalog tree: Root groups by vendor, Vendor by family, Family
            // lists devices (or CustomTemplate entries), Folder holds the entries of one device.
            Root,

            Vendor,

            Family,

            Folder,

            CustomTemplate,

            // Levels of the GSDML catalog tree (ROOT: vendors, FB: families, ADDRESSMAP: order
            // numbers, HWDIR: devices of one order number, SLAVE/COMMUNICATIONMODULE: device,
            // SLOT/MOD_DIR: modules) and its item kinds.
            ROOT,

            FB,

            ADDRESSMAP,

            HWDIR,

            SLAVE,

            COMMUNICATIONMODULE,

            SLOT,

            MOD_DIR,

            CatalogItemGsdmlDevice,

            CatalogItemGsdmlModule,

            CatalogItemGsdmlSubModule,

            GsdmlDevice,

            GsdmlItem,

            // Levels of the ESI catalog tree: View lists vendors, a Group folder the slaves of one
            // device group, a Slave folder its modules, an Allocation folder the modules of one
            // slot; ObjectItem is an entry that carries a device or module.
            View,
            Group,
            Slave,
            Allocation,
            ObjectItem
        }

        #endregion

        #region members

        private volatile VPItemDataObject _dataObject;
        private uint _translationId;
        private bool _isInEditMode;

        #endregion

        #region ctr

        /// <summary>
        /// Initializes a new instance of VPCatalogItem.
        /// </summary>
        public VPBaseCatalogItem()
        {
            ComponentKey = string.Empty;
            PictureSource = string.Empty;
            // Default tree font size for catalog entries. The copy constructor takes the owner's
            // value instead.
            FontSize = 3;
            LibraryId = Guid.Empty;
            IsCompleteLoaded = false;
            // Each new item gets its own UI node, marked as a tree item.
            ItemUI = new VPItemUI(this) {IsItemTree = true};
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPBaseCatalogItem"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="ownerItem">The owner item.</param>
        public VPBaseCatalogItem(VPBaseCatalogItem ownerItem)
        {
            IsCompleteLoaded = ownerItem.IsCompleteLoaded;
            // The copy shares the owner's data object, data links and UI node by reference rather
            // than duplicating them. Disposing either one also disposes the shared ItemUI.
            _dataObject = (VPItemDataObject)ownerItem.DataObject;
            _translationId = ownerItem.TranslationId;
            LibraryId = ownerItem.LibraryId;
            SubDataContext = ownerItem.SubDataContext;
            DataElement = ownerItem.DataElement;
            TreeChildDataElement = ownerItem.TreeChildDataElement;
            DataAccessor = ownerItem.DataAccessor;

            FontSize = ownerItem.FontSize;
            ItemUI = ownerItem.ItemUI;
            ComponentKey = ownerItem.ComponentKey;
            Templatename = ownerItem.Templatename;
            Id = ownerItem.Id;
            OrderNumber = ownerItem.OrderNumber;
            PictureSource = ownerItem.PictureSource;
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns the automation identifier for UIAutomation. For a catalog item, this id uses the tree caption as
        /// the unique identifier.
        /// </summary>
        public string AutomationId => TreeCaption;

        /// <summary>
        /// Flag if this catalog item should be displayed favorites filter option.
        /// </summary>
        public bool IsFavorite { get; set; }

        /// <summary>
        /// Gets the version information.
        /// </summary>
        /// <value>
        /// The version information.
        /// </value>
        public virtual string VersionInformation => string.Empty;

        /// <summary>
        /// Optional increased data context.
        /// </summary>
        public VPAccessorDataContext.EVPDataSourceBaseContext SubDataContext { get; set; }

        /// <summary>
        /// Returns the item data object.
        /// </summary>
        public virtual IVPItemDataObject DataObject
        {
            get
            {
                // Lazy load. The result stays null when TreeChildDataElement is absent or creation
                // failed, so later reads try again.
                if (_dataObject == null)
                    InitializeDataObject();

                return _dataObject;
            }

            // Values that are not VPItemDataObject are stored as null, which triggers lazy
            // initialization on the next read.
            set { _dataObject = value as VPItemDataObject; }
        }

        /// <summary>
        /// Item which represents the data node.
        /// This item will be used to create a new data object.
        /// </summary>
        public IVPDataElement DataElement { get; set; }

        /// <summary>
        /// Child data element (Treeview container).
        /// </summary>
        public IVPResultTreeChildSelection TreeChildDataElement { get; set; }

        /// <summary>
        /// Source data accessor.
        /// </summary>
        public IVPDataAccessor DataAccessor { get; set; }

        /// <summary>
        /// Font size of tree item entry.
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// Returns the item UI node.
        /// </summary>
        public IVPItemUI ItemUI { get; set; }

        /// <summary>
        /// The "Component Key" for the drag and drop function to a scene.
        /// </summary>
        public string ComponentKey { get; set; }

        /// <summary>
        /// Gets or sets the template name.
        /// </summary>
        public string Templatename { get; set; }

        /// <summary>
        /// Gets or sets the library identifier.
        /// </summary>
        public Guid LibraryId { get; set; }

        /// <summary>
        /// Technical Id in the data base.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the type of the template.
        /// </summary>
        public string TemplateType { get; set; }

        /// <summary>
        /// Gets or sets the type of the template base.
        /// </summary>
        public string TemplateBaseType { get; set; }

        /// <summary>
        /// Gets or sets the category of the template.
        /// </summary>
        public string TemplateCategory { get; set; }

        /// <summary>
        /// Get or sets the order number.
        /// </summary>
        public string OrderNumber { get; set; }

        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        public string PictureSource { get; set; }

        /// <summary>
        /// If true, the current item has any changes.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                if (DataObject == null)
                {
                    return false;
                }

                // New, Changed and ModifiedNotCompiled count as unsaved changes. Every other
                // status, including the OLD status given on lazy load, does not.
                return DataObject.Status == EVPItemStatus.New ||
                       DataObject.Status == EVPItemStatus.Changed ||
                       DataObject.Status == EVPItemStatus.ModifiedNotCompiled;
            }
        }

        /// <summary>
        /// Returns a list of sub items. By default this returns null
        /// </summary>
        public virtual ObservableCollection<IVPCatalogItem> SubItems => null;

        /// <summary>
        /// Gets or sets the text which should be displayed in the tree view
        /// excepted TranslationId is set.
        /// </summary>
        public virtual string TreeCaption { get; set; }

        /// <summary>
        /// Items for the tree representation.
        /// </summary>
        public System.Collections.Generic.IEnumerable<object> TreeItems => null;

        /// <summary>
        /// Items for the tree representation. The elements have to implements
        /// IVPBusiness and models.
        /// </summary>
        public System.Collections.Generic.IEnumerable<VPObject> TreeBusinessItems => null;

        /// <summary>
        /// Tree item selection flag.
        /// </summary>
        public bool IsSelected
        {
            // Selection state lives in the UI node, so ItemUI must be non-null here.
            get { return ItemUI.ItemTree.IsSelected; }
            set
            {
                if (ItemUI.ItemTree.IsSelected == value)
                    return;

                ItemUI.ItemTree.IsSelected = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                this.RaisePropertyChanged(p => p.IsSelected, false);
            }
        }

        public virtual bool IsExpanded { get; set; }

        /// <summary>
        /// Gets or sets the translation identifier.
        /// </summary>
        public uint TranslationId
        {
            get { return _translationId; }
            set
            {
                if (_translationId == value)
                    return;

                _translationId = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                this.RaisePropertyChanged(p => p.TranslationId, false);
            }
        }

        /// <summary>
        /// Returns true, if the translation has an id.
        /// </summary>
        public bool HasTranslationId
        {
            get
            {
                // Zero means that no translation is assigned, and TreeCaption is used as the
                // display text.
                return TranslationId != 0;
            }
        }

        public bool IsCompleteLoaded { get; set; }

        #endregion

        #region Context menü

        public ObservableCollection<FrameworkElement> ContextMenuCollection { get; } =
                        new ObservableCollection<FrameworkElement>();

        public bool HasContextMenuEntries => ContextMenuCollection.Count > 0;

        #endregion

        /// <summary>
        /// Returns true, if the current item Is under edit mode.
        /// </summary>
        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            set
            {
                if (_isInEditMode == value) return;

                _isInEditMode = value;
                OnPropertyChanged(nameof(IsInEditMode));
            }
        }

        #region methods

        /// <summary>
        /// Disposes the current node
        /// </summary>
        protected override void OnDispose()
        {
            // ItemUI may be shared with copies made through the copy constructor.
            if (ItemUI != null)
                ItemUI.OnDispose();

            base.OnDispose();
        }

        /// <summary>
        /// Accepts the catalog item filter options and 
        /// return true if options are match.
        /// </summary>
        /// <param name="catalogItemFilterOption"></param>
        /// <returns></returns>
        public virtual bool AcceptCatalogItemFilterOption(Catalogmanagement.CatalogFilters.IVPCatalogItemFilterOption catalogItemFilterOption)
        {
            // An item matches only when the option carries an id list that contains this item's
            // Id. A null list matches nothing.
            return catalogItemFilterOption.FilterId != null && catalogItemFilterOption.FilterId.Contains(Id);
        }

        /// <summary>
        /// Initialize the current item data object.
        /// </summary>
        private void InitializeDataObject()
        {
            if (TreeChildDataElement == null)
                return;

            // Double-checked creation. The lock is on the shared tree element so that copies
            // sharing it create the data object only once, and the check inside the lock skips
            // work another thread already did.
            lock (TreeChildDataElement)
            {
                if (_dataObject != null)
                    return;

                try
                {
                    var dataObject = VPItemDataObjectFactory.Instance.CreateDataObject(DataAccessor, TreeChildDataElement.Id);
                    dataObject.DataLink = TreeChildDataElement.Link;
                    dataObject.DataTemplateGuid = TreeChildDataElement.DataTemplateGuid;
                    dataObject.DataTemplateLink = TreeChildDataElement.DataTemplateLink;
                    dataObject.Name = TreeChildDataElement.Name;
                    // Icon must be non-null; otherwise the exception is caught below and the data
                    // object stays unset.
                    dataObject.Image = VPDataConvertFunction.ConvertToString(TreeChildDataElement.Icon.ToArray());
                    dataObject.ItemBaseType.Value = TreeChildDataElement.BaseType;
                    dataObject.ItemType.Value = TreeChildDataElement.Type;
                    dataObject.ItemCategory.Value = TreeChildDataElement.Category;
                    dataObject.ItemGroup.Value = TreeChildDataElement.Group;
                    // A freshly loaded object is marked OLD, so IsChanged reports false until it
                    // is edited.
                    dataObject.Status = EVPItemStatus.OLD;

                    dataObject.Init(1);
                    _dataObject = dataObject;
                }
                catch (Exception ex)
                {
                    // A failure is only reported. _dataObject stays unset, so a later read tries
                    // again.
                    VPDebugProvider.Fail(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns a clone of the fetched data object, rebound to the default connector's
        /// project-management accessor. The source object is not modified.
        /// </summary>
        protected IVPItemDataObject GetItemDataObjectWithDefaultAccessor(
            Func<IVPItemDataObject> getItemData)
        {
            var dataobject = getItemData();

            if (dataobject == null)
                return null;

            IVPItemDataObject clone =
                dataobject.Clone();

            clone.SetAccessorRecursive(VPBindingManager.Instance.DataManagement
                .GetAccessor(VPBindingManager.Instance.DataManagement.DefaultConnector,
                    VPAccessorDataContext.EVPBindingType.Projectmanagement));

            // Set only when a clone is produced. A null result leaves the loaded flag as it was.
            IsCompleteLoaded = true;

            return clone;
        }

        /// <summary>
        /// Creates new catalog item properties.
        /// </summary>
        /// <returns></returns>
        public virtual IVPBaseCatalogItemProperties CreateCatalogItemProperties()
        {
            return new VPBaseCatalogItemProperties();
        }
        #endregion
    }
}
