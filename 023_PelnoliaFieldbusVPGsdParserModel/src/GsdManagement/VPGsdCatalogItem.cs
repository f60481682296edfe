/*
 * Represents one GSD entry in the hardware catalog. Its tree caption is the template name, and its
 * data object falls back to a shared device or module template from VPGsdFileManager on first
 * read. When a cache entry is set, CreateCatalogItemProperties reads the linked GSD file and fills
 * the property panel. Values come from the module definition whose name matches the caption, or
 * from the cache entry when there is none. AppendProperty keeps every row filled by substituting
 * placeholder text for missing values.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.Fieldbus.VPGsdParser.Language;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdManagement
{
    /// <summary>
    /// Implements an GSD Item.
    /// </summary>
    public class VPGsdCatalogItem : VPBaseCatalogItem
    {
        /// <summary>
        /// Backing field for DataObject; it stays null until it is set or is filled from a template
        /// on the first get.
        /// </summary>
        private IVPItemDataObject _dataObject;

        #region Properties

        /// <summary>
        /// Returns or sets the Item-Type (Headerline, ...)
        /// </summary>
        public EVPCatalogItemType ItemType { get; set; }

        /// <summary>
        /// Returns or sets the Type-Source.
        /// </summary>
        public IEnumerable<VPGsdCacheEntry> ItemSource { get; set; }

        /// <summary>
        /// Returns or sets the CacheEntry to the Item.
        /// </summary>
        public VPGsdCacheEntry CacheEntry { get; set; }

        /// <summary>
        /// Returns or sets all Items of this list.
        /// </summary>
        public ObservableCollection<IVPCatalogItem> Items { get; set; }

        #endregion

        #region Overrides IVPBaseCatalogItem

        /// <summary>
        /// CreateCatalogItemProperties also uses this caption as the module name it looks up in the
        /// GSD file.
        /// </summary>
        public override string TreeCaption
        {
            get { return Templatename; }
        }

        public EVPExternalCatalogType CatalogType { get; set; } = EVPExternalCatalogType.GSD;

        /// <summary>
        /// The getter caches the template it picks, so later reads return that same object even if
        /// ItemType changes afterwards. Item types other than Device and Module return null unless
        /// a value was set.
        /// </summary>
        public override IVPItemDataObject DataObject
        {
            get
            {
                if (_dataObject == null && ItemType == EVPCatalogItemType.Device)
                {
                    _dataObject = VPGsdFileManager.GsdDeviceTemplate;
                }

                if (_dataObject == null && ItemType == EVPCatalogItemType.Module)
                {
                    _dataObject = VPGsdFileManager.GsdModuleTemplate;
                }

                return _dataObject;
            }
            set { _dataObject = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of <see cref="VPGsdCatalogItem"/>
        /// </summary>
        public VPGsdCatalogItem()
        {
        }

        #endregion

        #region Overrides IVPBaseCatalogItem

        /// <summary>
        /// Creates the item properties of this item (Right window of the Hardware catalog)
        /// </summary>
        /// <returns>Returns a Item-Property-Container</returns>
        public override IVPBaseCatalogItemProperties CreateCatalogItemProperties()
        {
            // Rows are only added when CacheEntry is set; without one, the base container is
            // returned unchanged.
            IVPBaseCatalogItemProperties properties = base.CreateCatalogItemProperties();

            if (CacheEntry != null)
            {
                properties.Name = TreeCaption;

                // Text ids resolved through the language manager to get the label of each general
                // property row.
                const int nameTag = 60500015;
                const int vendorTag = 60500018;
                const int fileVersionTag = 60500017;
                const int fileNameTag = 60500020;
                const int orderInfoTag = 60500019;

                properties.GeneralProperties.Add(
                    VPFieldbusGsdParserLanguageManager.Instance.GetText(nameTag), TreeCaption);

                // Placeholder text that AppendProperty shows in place of null or empty values.
                var noValueString = VPFieldbusGsdParserLanguageManager.Instance.GetText(60500014);

                // The read can return null; in that case only the name row is added.
                var gsdFile = VPGsdFileManager.Instance.ReadGsdFile(CacheEntry);

                if (gsdFile != null)
                {
                    // When a module with the caption's name exists, its name and description take
                    // precedence over the cache entry's order and description.
                    var module = gsdFile.GsdFile.GetInternalModuleDefinition(TreeCaption);

                    AppendProperty(properties, vendorTag, gsdFile.VendorName, noValueString);
                    AppendProperty(properties, fileVersionTag, gsdFile.GetGsdVersionFromDescription(), noValueString);

                    if (module != null)
                    {
                        AppendProperty(properties, orderInfoTag, module.Name, noValueString);
                        AppendProperty(properties, fileNameTag, gsdFile.GsdFile.FileName, noValueString);

                        if (!string.IsNullOrEmpty(module.Description))
                            properties.InfoText = module.Description;
                    }
                    else
                    {
                        // Fallback when no module matches the caption: order, description and, for
                        // Device items only, the image come from the cache entry.
                        AppendProperty(properties, orderInfoTag, CacheEntry.Order, noValueString);
                        AppendProperty(properties, fileNameTag, gsdFile.GsdFile.FileName, noValueString);

                        if (!string.IsNullOrEmpty(CacheEntry.Description))
                            properties.InfoText = CacheEntry.Description;

                        if (ItemType == EVPCatalogItemType.Device)
                        {
                            properties.ImageSource = CacheEntry.Image;
                        }
                    }
                }
            }

            return properties;
        }

        /// <summary>
        /// Adds a label/value row to the general properties, putting notSetString in place of a
        /// null or empty value so no row is left blank.
        /// </summary>
        private void AppendProperty(IVPBaseCatalogItemProperties properties, int langTag, string propValue,
                                    string notSetString)
        {
            if (string.IsNullOrEmpty(propValue))
                propValue = notSetString;
            properties.GeneralProperties.Add(VPFieldbusGsdParserLanguageManager.Instance.GetText(langTag), propValue);
        }

        #endregion
    }
}
