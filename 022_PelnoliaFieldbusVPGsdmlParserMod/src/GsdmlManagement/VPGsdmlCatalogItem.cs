/*
 * Wraps a GSDML cache entry as a catalog tree item. The second constructor copies id, name and
 * order number from the cache entry and chooses icons by item type. DataObject later resolves
 * lazily to the object that VPGsdmlFileManager exposes for that type. TreeCaption,
 * CreateCatalogItemProperties and VersionInformation read through to the cache entry, so they
 * reflect its current values rather than the copies taken at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelnolia.Fieldbus.VPGsdmlParser.Languages;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    /// <summary>
    /// Summary description for VPGsdmlCatalogItem
    /// </summary>
    public class VPGsdmlCatalogItem : VPBaseCatalogItem
    {
        #region private Variables

        /// <summary>
        /// Backing value for DataObject; once set, either by the setter or by the lazy lookup, the
        /// getter returns it unchanged.
        /// </summary>
        private IVPItemDataObject _dataObject;

        #endregion

        #region Internal properties

        internal EVPCatalogItemType ItemType { get; set; }

        #endregion

        #region public properties

        /// <summary>
        /// The list of gsdml items
        /// </summary>
        public IEnumerable<VPGsdmlCacheEntry> ItemSource { get; set; }

        public IVPGsdmlCacheEntry CacheEntry { get; set; }

        public ObservableCollection<IVPCatalogItem> Items { get; set; }

        public override IVPItemDataObject DataObject
        {
            get
            {
                // Only the first matching type check assigns a value. For any other item type the
                // getter returns null until the setter is used.
                if (_dataObject == null && ItemType == EVPCatalogItemType.CatalogItemGsdmlModule)
                {
                    _dataObject = VPGsdmlFileManager.GsdModuleTemplate;
                }

                if (_dataObject == null && ItemType == EVPCatalogItemType.CatalogItemGsdmlDevice)
                {
                    _dataObject = VPGsdmlFileManager.GsdmlDeviceTemplate;
                }

                if (_dataObject == null && ItemType == EVPCatalogItemType.CatalogItemGsdmlSubModule)
                {
                    _dataObject = VPGsdmlFileManager.GsdmlSubModuleDataObject;
                }

                return _dataObject;
            }

            set { _dataObject = value; }
        }

        public override string TreeCaption
        {
            get
            {
                // Device and module captions follow CacheEntry.Name, which for a VPGsdmlCacheItem
                // includes a user-set name. Submodules and items without a cache entry show
                // Templatename, the name captured in the constructor.
                if (CacheEntry != null)
                {
                    switch (ItemType)
                    {
                        case EVPCatalogItemType.CatalogItemGsdmlDevice:
                        case EVPCatalogItemType.CatalogItemGsdmlModule:
                            return CacheEntry.Name;
                    }
                }

                return base.Templatename;
            }
        }

        /// <summary>
        /// Property to store which catalog item type this item has (Hwhelper, Hw-Config or GSD Folder)
        /// </summary>
        internal EVPExternalCatalogType CatalogType { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Create a hwHelper device/module item entry
        /// </summary>
        public VPGsdmlCatalogItem()
        {
            // Items built this way have no cache entry, so TreeCaption and
            // CreateCatalogItemProperties fall back to base values, while VersionInformation needs
            // CacheEntry to be set.
            CatalogType = EVPExternalCatalogType.Undefined;
        }

        /// <summary>
        /// cacheEntry must be non-null, and its CacheEntryIdString must be empty or a valid GUID,
        /// because CacheEntryId parses it.
        /// </summary>
        public VPGsdmlCatalogItem(IVPGsdmlCacheEntry cacheEntry, EVPCatalogItemType itemType, EVPExternalCatalogType catalogType)
        {
            ItemType = itemType;
            CatalogType = catalogType;
            Id = cacheEntry.CacheEntryId;
            CacheEntry = cacheEntry;
            Templatename = cacheEntry.Name;
            OrderNumber = cacheEntry.OrderNumber;

            SetImage();
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Picks icon resource paths by item type; other item types leave ItemUI untouched.
        /// </summary>
        private void SetImage()
        {
            switch (ItemType)
            {
                case EVPCatalogItemType.CatalogItemGsdmlDevice:
                    ItemUI.ImageSource =
                        "/Pelnolia.Icons;component/Basic/PnConfiguration_16.png";
                    ItemUI.ExpandedImageSource =
                        "/Pelnolia.Icons;component/Basic/PnConfiguration_16.png";
                    ItemUI.DragImageSource =
                        "/Pelnolia.Icons;component/Basic/PnConfiguration_16.png";
                    break;

                case EVPCatalogItemType.CatalogItemGsdmlModule:
                case EVPCatalogItemType.CatalogItemGsdmlSubModule:
                    ItemUI.ImageSource =
                        "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
                    ItemUI.ExpandedImageSource =
                        "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
                    ItemUI.DragImageSource =
                        "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
                    break;
            }
        }

        #endregion

        public override bool AcceptCatalogItemFilterOption(Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters.IVPCatalogItemFilterOption catalogItemFilterOption)
        {
            // Always throws; per the message, filtering is possible only at folder level, not on
            // single items.
            throw new NotSupportedException("Filterung nur auf Folder Ebene, nicht auf Item Ebene möglich!");
        }

        /// <summary>
        /// Overload the item properties creation
        /// </summary>
        /// <returns></returns>
        public override IVPBaseCatalogItemProperties CreateCatalogItemProperties()
        {
            var properties = base.CreateCatalogItemProperties();

            // Labels come from the parser's language manager by text id; values are read from the
            // cache entry at call time.
            if (CacheEntry != null)
            {
                properties.Name = TreeCaption;
                properties.GeneralProperties.Add(
                    VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500011), CacheEntry.Name);
                properties.GeneralProperties.Add(
                    VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500014), CacheEntry.Vendor);
                properties.GeneralProperties.Add(
                    VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500013), CacheEntry.FileVersion);
                properties.GeneralProperties.Add(
                    VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500015), CacheEntry.OrderNumber);
                properties.GeneralProperties.Add(
                    VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500017), CacheEntry.File);

                properties.InfoText = CacheEntry.InfoText;

                // Only device items backed by a VPGsdmlCacheItem show an image, taken from the
                // owning file entry, which decodes it once and caches it.
                if (ItemType == EVPCatalogItemType.CatalogItemGsdmlDevice && CacheEntry is VPGsdmlCacheItem)
                {
                    var vpGsdmlCacheItemEntry = (VPGsdmlCacheItem)CacheEntry;
                    var vpGsdmlCacheEntry = vpGsdmlCacheItemEntry.GsdmlCacheEntry;
                    properties.ImageSource = vpGsdmlCacheEntry.Image;
                    int mnId;
                    // ModuleIdentNumber is parsed as a decimal integer and shown as eight hex
                    // digits, so "4096" becomes "0x00001000". Values that do not parse, such as
                    // text already in 0x form, are left out.
                    if (int.TryParse(vpGsdmlCacheItemEntry.ModuleIdentNumber, out mnId))
                    {
                        properties.GeneralProperties.Add(VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500037), $"0x{mnId:X8}");
                    }
                }
            }

            return properties;
        }

        /// <summary>
        /// Reads SchemaVersion from the cache entry, which for a VPGsdmlCacheItem is the owning
        /// file's value; CacheEntry must be set.
        /// </summary>
        public override string VersionInformation { get { return CacheEntry.SchemaVersion; } }
    }
}
