using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    internal class VPGsdmlCacheTextEntry
    {
        internal string Text { get; set; }

        internal VPTextListLanguageIdentity LanguageIdentity { get; set; }
    }

    /// <summary>
    /// One device, module or submodule read from the GSDML cache, with names in several languages
    /// and nested child items.
    /// </summary>
    public class VPGsdmlCacheItem : IVPGsdmlCacheItem, IVPGsdmlCacheEntry
    {
        #region private variables

        /// <summary>
        /// Overwritable name
        /// </summary>
        private string _name;

        #endregion

        #region public properties

        /// <summary>
        /// Gets and sets the item type (gsdml device or module)
        /// </summary>
        public EVPGsdmlCacheItemTypes ItemType { get; set; }

        /// <summary>
        /// Gets the vendor name for this gsdml item
        /// </summary>
        public string Vendor
        {
            // Vendor, File, FileVersion and SchemaVersion need GsdmlCacheEntry to be set, which
            // Parse does.
            get { return GsdmlCacheEntry.Vendor; }
        }

        /// <summary>
        /// Gets the product family name for this gsdml item
        /// </summary>
        public string ProductFamily { get; }

        /// <summary>
        /// Gets the order number for this gsdml item
        /// </summary>
        public string OrderNumber { get; set; }

        /// <summary>
        /// Gets the filename for this gsdml item
        /// </summary>
        public string File
        {
            get { return GsdmlCacheEntry.File; }
        }

        /// <summary>
        /// Gets the file version of the gsdml file
        /// </summary>
        public string FileVersion
        {
            get { return GsdmlCacheEntry.FileVersion; }
        }

        /// <summary>
        /// A string representation of the gsdml cache entry identifier
        /// </summary>
        public string CacheEntryIdString { get; set; }

        /// <summary>
        /// Returns the cache entry guid, if the idString could not be converted or is empty an empty guid
        /// will be returned
        /// </summary>
        public System.Guid CacheEntryId
        {
            get
            {
                // A non-empty string that is not a valid GUID makes Guid.Parse throw.
                if (!string.IsNullOrEmpty(CacheEntryIdString))
                {
                    return System.Guid.Parse(CacheEntryIdString);
                }

                return System.Guid.Empty;
            }
        }

        public string CategoryId { get; set; }

        public string ModuleId { get; set; }

        public string ModuleIdentNumber { get; set; }

        public VPGsdmlCacheEntry GsdmlCacheEntry { get; set; }

        public List<IVPGsdmlCacheItem> SubCacheItems { get; set; }

        public bool HasSubEntries
        {
            get
            {
                return SubCacheItems != null && SubCacheItems.Count != 0;
            }
        }

        /// <summary>
        /// Gets the product/cache entry name, overwrites it with
        /// user selected name
        /// </summary>
        public string Name
        {
            get
            {
                // A name set by the user takes priority over the parsed names.
                if (!string.IsNullOrEmpty(_name))
                {
                    return _name;
                }

                // Without parsed names the order number serves as the name.
                if (NameList == null || NameList.Count == 0)
                {
                    return OrderNumber;
                }

                // Lookup order: active language, then primary language, then the first entry.
                if (VPLanguageManager.Instance != null)
                {
                    var textEntry =
                        NameList.FirstOrDefault(
                            item => item.LanguageIdentity.LanguageKey == VPLanguageManager.Instance.ActiveLanguageKey.Key);
                    if (textEntry == null)
                    {
                        textEntry = NameList.FirstOrDefault(item => item.LanguageIdentity.IsPrimaryLanguage);
                    }

                    if (textEntry != null)
                    {
                        return textEntry.Text;
                    }
                }

                return NameList[0].Text;
            }
            set { _name = value; }
        }

        public string SchemaVersion
        {
            get { return GsdmlCacheEntry.SchemaVersion; }
        }

        public string InfoText
        {
            get
            {
                // Without parsed texts the order number serves as the info text.
                if (InfoTextList == null || InfoTextList.Count == 0)
                {
                    return OrderNumber;
                }

                // Same fallback order as Name: active language, primary language, first entry.
                if (VPLanguageManager.Instance != null)
                {
                    var textEntry = InfoTextList.FirstOrDefault(
                        item => item.LanguageIdentity.LanguageKey == VPLanguageManager.Instance.ActiveLanguageKey.Key);
                    if (textEntry == null)
                    {
                        textEntry = InfoTextList.FirstOrDefault(item => item.LanguageIdentity.IsPrimaryLanguage);
                    }

                    if (textEntry != null)
                    {
                        return textEntry.Text;
                    }
                }

                return InfoTextList[0].Text;
            }
        }

        public string DeviceId { get; }

        #endregion

        #region private variables

        /// <summary>
        /// The name of the module
        /// </summary>
        private List<VPGsdmlCacheTextEntry> NameList { get; set; }

        /// <summary>
        /// The info text of the module
        /// </summary>
        private List<VPGsdmlCacheTextEntry> InfoTextList { get; set; }

        #endregion

        #region public Methods

        /// <summary>
        /// Parse an xml fragment containing a gsdml cache entry information
        /// </summary>
        /// <param name="ownerGsdmlCacheEntry"></param>
        /// <param name="xEntry"></param>
        /// <param name="itemType"></param>
        public void Parse(VPGsdmlCacheEntry ownerGsdmlCacheEntry, XElement xEntry, EVPGsdmlCacheItemTypes itemType)
        {
            // Sub items share the owner entry, so file data comes from the same cache file.
            GsdmlCacheEntry = ownerGsdmlCacheEntry;
            ItemType = itemType;
            CacheEntryIdString = VPXmlFunctions.GetAttribute(xEntry, VPGsdmlFileManager.CacheEntryIdAttribute);
            OrderNumber = VPXmlFunctions.GetAttribute(xEntry, VPGsdmlFileManager.CacheEntryOrderAttribute);
            CategoryId = VPXmlFunctions.GetAttribute(xEntry, VPGsdmlFileManager.CacheEntryCategoryAttribute);
            ModuleId = VPXmlFunctions.GetAttribute(xEntry, VPGsdmlFileManager.CacheEntryModuleIdAttribute);
            ModuleIdentNumber = VPXmlFunctions.GetAttribute(xEntry, VPGsdmlFileManager.CacheEntryModuleIdentNumberAttribute);
            // Lists are recreated on each call, so parsing again replaces earlier texts.
            NameList = new List<VPGsdmlCacheTextEntry>();
            VPGsdmlCacheEntry.ParseTextEntries(xEntry.XPathSelectElements(VPGsdmlFileManager.CacheEntryNameAttribute), NameList);
            InfoTextList = new List<VPGsdmlCacheTextEntry>();
            VPGsdmlCacheEntry.ParseTextEntries(xEntry.XPathSelectElements(VPGsdmlFileManager.CacheEntryInfoTextAttribute), InfoTextList);

            #region Check for sublists

            // for devices the child nodes are defined in the path modules/module
            if (itemType == EVPGsdmlCacheItemTypes.GsdmlDevice)
            {
                SubCacheItems = new List<IVPGsdmlCacheItem>();
                foreach (var item in xEntry.XPathSelectElements("modules/module"))
                {
                    var deviceModuleEntry = new VPGsdmlCacheItem();
                    deviceModuleEntry.Parse(GsdmlCacheEntry, item, EVPGsdmlCacheItemTypes.GsdmlModule);
                    SubCacheItems.Add(deviceModuleEntry);
                }
            }

            // for modules the child nodes are defined in the path submodules/submodule
            if (itemType == EVPGsdmlCacheItemTypes.GsdmlModule)
            {
                SubCacheItems = new List<IVPGsdmlCacheItem>();
                foreach (var item in xEntry.XPathSelectElements("submodules/submodule"))
                {
                    var deviceModuleSubModuleEntry = new VPGsdmlCacheItem();
                    deviceModuleSubModuleEntry.Parse(GsdmlCacheEntry, item, EVPGsdmlCacheItemTypes.GsdmlSubModule);
                    SubCacheItems.Add(deviceModuleSubModuleEntry);
                }
            }

            #endregion
        }

        #endregion
    }
}
