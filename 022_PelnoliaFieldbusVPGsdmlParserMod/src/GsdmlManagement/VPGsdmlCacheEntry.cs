/*
 * Holds the cached description of one GSDML file and builds it from cache XML. Parse reads the
 * file node's attributes and child elements, then creates one VPGsdmlCacheItem per device. Each
 * device item parses its own modules and submodules and keeps a back reference to this entry.
 * Parse also collects the module categories. ParseTextEntries is shared with VPGsdmlCacheItem to
 * fill per-language text lists, and InfoText picks an entry from such a list by the active
 * language. The device image is kept as a Base64 string and decoded on demand: cached through
 * Image, or freshly through CreateNewImage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    public class VPGsdmlCacheEntry : IVPGsdmlCacheEntry
    {
        /// <summary>
        /// Decoded bitmap from ImageString, filled on the first read of Image and reused after
        /// that, so later changes to ImageString are not reflected by Image.
        /// </summary>
        private BitmapImage _image;

        public VPGsdmlCacheEntry()
        {
            // Starts empty so Parse can append device items and HasSubEntries reports false before
            // parsing.
            this.SubCacheItems = new List<IVPGsdmlCacheItem>();
        }

        public EVPGsdmlCacheItemTypes ItemType { get; set; }

        public List<IVPGsdmlCacheItem> SubCacheItems { get; set; }

        public bool HasSubEntries
        {
            get
            {
                if (this.SubCacheItems == null || this.SubCacheItems.Count == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public string CacheEntryIdString { get; set; }

        /// <summary>
        /// Guid.Parse throws FormatException when CacheEntryIdString holds text that is not a GUID;
        /// only null or empty yields Guid.Empty.
        /// </summary>
        public Guid CacheEntryId
        {
            get
            {
                if(!string.IsNullOrEmpty(this.CacheEntryIdString))
                {
                    return Guid.Parse(this.CacheEntryIdString);
                }
                else
                {
                    return Guid.Empty;
                }
            }
        }
        
        public string Vendor { get; set; }

        public string OrderNumber { get; set; }

        public string Family { get; set; }

        public string ProductFamily { get; set; }

        public string File { get; set; }

        public string FileVersion { get; set; }

        public string ImageString { get; set; }

        public string DeviceId { get; set; }

        public string VendorId { get; set; }

        public string SchemaVersion { get; set; }

        public BitmapImage Image
        {
            get
            {
                if (this._image != null)
                {
                    return this._image;
                }
                else if (!string.IsNullOrEmpty(this.ImageString))
                {
                    // Convert.FromBase64String throws FormatException on invalid Base64. With
                    // CacheOption OnLoad the whole bitmap is read from the stream during EndInit,
                    // so the image does not depend on reading the stream later.
                    var stream = new MemoryStream(Convert.FromBase64String(this.ImageString));
                    var imageSource = new BitmapImage();

                    imageSource.BeginInit();
                    imageSource.StreamSource = stream;
                    imageSource.CacheOption = BitmapCacheOption.OnLoad;
                    imageSource.EndInit();

                    this._image = imageSource;

                    return this._image;
                }

                return null;
            }
        }

        /// <summary>
        /// Name always mirrors ProductFamily; assignments are ignored, so this entry cannot be
        /// renamed through Name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.ProductFamily;
            }

            set
            {
                // do nothing
            }
        }

        public string InfoText
        {
            get
            {
                // Without parsed info texts the product family name stands in, for example when
                // the file node had no deviceIdentity element and the list stayed null.
                if (this.InfoTextList == null || this.InfoTextList.Count == 0)
                {
                    return this.Name;
                }

                if (VPLanguageManager.Instance != null)
                {
                    // Lookup order is the entry for the active language, then the entry marked
                    // primary. When the language manager is absent or neither matches, the first
                    // entry in document order is used.
                    var textEntry = this.InfoTextList.FirstOrDefault(item => item.LanguageIdentity.LanguageKey == VPLanguageManager.Instance.ActiveLanguageKey.Key);

                    if (textEntry == null)
                    {
                        textEntry = this.InfoTextList.FirstOrDefault(item => item.LanguageIdentity.IsPrimaryLanguage);
                    }

                    if (textEntry != null)
                    {
                        return textEntry.Text;
                    }
                }

                return this.InfoTextList[0].Text;
            }
        }

        private List<VPGsdmlCacheTextEntry> InfoTextList { get; set; }

        public List<VPGsdmlCacheModuleCategory> Categories { get; set; }

        /// <summary>
        /// Relative XPath names select only direct children of the file node, and "devices/device"
        /// and "categories/category" select grandchildren through the named child.
        /// </summary>
        internal void Parse(XElement xGsdmlFile)
        {
            this.ItemType = EVPGsdmlCacheItemTypes.GsdmlFile;

            this.File = VPXmlFunctions.GetAttribute(xGsdmlFile, "file");

            this.FileVersion = VPXmlFunctions.GetAttribute(xGsdmlFile, "fileVersion");

            this.CacheEntryIdString = VPXmlFunctions.GetAttribute(xGsdmlFile, "entryId");

            this.SchemaVersion = VPXmlFunctions.GetAttribute(xGsdmlFile, "schemaVersion");

            var xDeviceIdentity = xGsdmlFile.XPathSelectElement("deviceIdentity");

            if (xDeviceIdentity != null)
            {
                this.VendorId = VPXmlFunctions.GetAttribute(xDeviceIdentity, "VendorId");
                this.DeviceId = VPXmlFunctions.GetAttribute(xDeviceIdentity, "DeviceId");
                this.Vendor = VPXmlFunctions.GetAttribute(xDeviceIdentity.XPathSelectElement("VendorName"), "Value");
                this.ImageString = VPXmlFunctions.GetAttribute(xDeviceIdentity.XPathSelectElement("Image"), "Value");
                // InfoTextList is created only here, so it stays null when deviceIdentity is
                // missing.
                this.InfoTextList = new List<VPGsdmlCacheTextEntry>();
                ParseTextEntries(xDeviceIdentity.XPathSelectElements("InfoText"), this.InfoTextList);
            }

            var deviceFunction = xGsdmlFile.XPathSelectElement("deviceFunction");

            if (deviceFunction != null)
            {
                this.Family = VPXmlFunctions.GetAttribute(deviceFunction, "MainFamily");
                this.ProductFamily = VPXmlFunctions.GetAttribute(deviceFunction, "ProductFamily"); 
            }

            // SubCacheItems is not cleared first, so each call appends its devices to what earlier
            // calls added.
            foreach (var xDevice in xGsdmlFile.XPathSelectElements("devices/device"))
            {
                var gsdmlFileItem = new VPGsdmlCacheItem();
                gsdmlFileItem.Parse(this, xDevice, EVPGsdmlCacheItemTypes.GsdmlDevice);

                this.SubCacheItems.Add(gsdmlFileItem);
            }

            // Categories, unlike SubCacheItems, is replaced with a new list on every call.
            this.Categories = new List<VPGsdmlCacheModuleCategory>();

            foreach(var xCategory in xGsdmlFile.XPathSelectElements("categories/category"))
            {
                var category = new VPGsdmlCacheModuleCategory();
                category.Parse(xCategory);
                
                this.Categories.Add(category);
            }
        }

        /// <summary>
        /// Turns each text element into a cache text entry holding its Value attribute and appends
        /// it to targetList in document order.
        /// </summary>
        internal static void ParseTextEntries(IEnumerable<XElement> xTextEntries, List<VPGsdmlCacheTextEntry> targetList)
        {
            foreach (var xTextListLanguageEntry in xTextEntries)
            {
                var textEntry = new VPGsdmlCacheTextEntry()
                {
                    LanguageIdentity = new GsdmlFile.GsdmlObjects.VPTextListLanguageIdentity()
                    {
                        IsPrimaryLanguage = false
                    },
                    Text = VPXmlFunctions.GetAttribute(xTextListLanguageEntry, "Value"),
                };

                // The language comes from the first attribute unless that attribute is Value
                // itself. An element whose first attribute is a language attribute, followed by
                // Value, gets that tag and is not primary. An element whose first attribute is
                // Value, or which has no attributes, is marked primary. Attribute order therefore
                // matters.
                if (xTextListLanguageEntry.HasAttributes && xTextListLanguageEntry.FirstAttribute.Name != "Value")
                {
                    var attribute = xTextListLanguageEntry.FirstAttribute;
                    textEntry.LanguageIdentity.LanguageTag = attribute.Value;
                }
                else
		        {
                    textEntry.LanguageIdentity.IsPrimaryLanguage = true;
                }

                targetList.Add(textEntry);
            }
        }

        /// <summary>
        /// Decodes ImageString into a new BitmapImage on every call and leaves the cached Image
        /// untouched; returns null when no image string is present.
        /// </summary>
        public BitmapImage CreateNewImage()
        {
            if (!string.IsNullOrEmpty(this.ImageString))
            {
                var stream = new MemoryStream(Convert.FromBase64String(this.ImageString));
                var imageSource = new BitmapImage();

                imageSource.BeginInit();
                imageSource.StreamSource = stream;
                imageSource.CacheOption = BitmapCacheOption.OnLoad;
                imageSource.EndInit();
                
                return imageSource;
            }

            return null;
        }
    }
}
