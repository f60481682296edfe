using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    /// <summary>
    /// Cache of the GSDML files in the Profinet folder (GsdmlCache.xml) and entry point to the
    /// parsed files, which the parser keeps by file name.
    /// </summary>
    public class VPGsdmlFileManager
    {
        #region Constants

        private const string GsdmlRelativePath = "GsdmlFiles";
        private const string GsdmlCacheRelativeFilename = "GsdmlCache.xml";
        private const string GsdmlCacheVersionAttributeName = "Version";

        /// <summary>
        /// Raise it when the layout of GsdmlCache.xml changes: an older cache is then rebuilt.
        /// </summary>
        public const string GsdmlCacheVersion = "1.0";

        // Names in the cache XML that VPGsdmlCacheItem.Parse reads; Name and InfoText are child
        // elements (XPath), the others attributes.
        public const string CacheEntryIdAttribute = "entryId";
        public const string CacheEntryOrderAttribute = "orderNumber";
        public const string CacheEntryCategoryAttribute = "categoryId";
        public const string CacheEntryModuleIdAttribute = "moduleId";
        public const string CacheEntryModuleIdentNumberAttribute = "moduleIdentNumber";
        public const string CacheEntryNameAttribute = "Name";
        public const string CacheEntryInfoTextAttribute = "InfoText";

        // Catalog templates that GSDML devices, modules and submodules are created from.
        private static readonly Guid GsdmlDeviceGuid = new Guid("5C0E6B1E-2D55-4C7B-9A0E-3F1D6A8B2E01");
        private static readonly Guid GsdmlModuleGuid = new Guid("5C0E6B1E-2D55-4C7B-9A0E-3F1D6A8B2E02");
        private static readonly Guid GsdmlSubModuleGuid = new Guid("5C0E6B1E-2D55-4C7B-9A0E-3F1D6A8B2E03");

        #endregion

        #region Private Member

        private static IVPItemDataObject _gsdModuleTemplate;
        private static IVPItemDataObject _gsdmlDeviceTemplate;
        private static IVPItemDataObject _gsdmlSubModuleDataObject;

        private readonly VPGsdmlParser _parser;

        /// <summary>
        /// Cache entries of the files built into this assembly, by file name.
        /// </summary>
        private readonly Dictionary<string, VPGsdmlCacheEntry> _internalCacheEntries = new Dictionary<string, VPGsdmlCacheEntry>();

        #endregion

        #region Properties

        /// <summary>
        /// Created on first use of the type; the constructor reads or builds the cache.
        /// </summary>
        public static VPGsdmlFileManager Instance = new VPGsdmlFileManager();

        /// <summary>
        /// Null, and not kept, while the binding manager or catalog is not yet available.
        /// </summary>
        public static IVPItemDataObject GsdModuleTemplate
        {
            get
            {
                if (VPBindingManager.Instance == null || VPBindingManager.Instance.CatalogManager == null) return null;
                return _gsdModuleTemplate ?? (_gsdModuleTemplate = VPBindingManager.Instance.CatalogManager.GetComponentByGuid(GsdmlModuleGuid));
            }
        }

        public static IVPItemDataObject GsdmlDeviceTemplate
        {
            get
            {
                if (VPBindingManager.Instance == null || VPBindingManager.Instance.CatalogManager == null) return null;
                return _gsdmlDeviceTemplate ?? (_gsdmlDeviceTemplate = VPBindingManager.Instance.CatalogManager.CreateDeviceTemplate(GsdmlDeviceGuid));
            }
        }

        public static IVPItemDataObject GsdmlSubModuleDataObject
        {
            get
            {
                if (VPBindingManager.Instance == null || VPBindingManager.Instance.CatalogManager == null) return null;
                return _gsdmlSubModuleDataObject ?? (_gsdmlSubModuleDataObject = VPBindingManager.Instance.CatalogManager.GetComponentByGuid(GsdmlSubModuleGuid));
            }
        }

        /// <summary>
        /// Folder of the installed GSDML files.
        /// </summary>
        public string GsdmlPath { get; private set; }

        public string GsdmlCacheFilename { get; private set; }

        /// <summary>
        /// One entry per installed file that exists in <see cref="GsdmlPath"/>.
        /// </summary>
        public Collection<VPGsdmlCacheEntry> CacheEntries { get; private set; }

        #endregion

        #region Constructor

        private VPGsdmlFileManager()
        {
            GsdmlPath = Path.Combine(VPFileManager.Instance.BasePathToProfinetFiles, GsdmlRelativePath);
            GsdmlCacheFilename = Path.Combine(GsdmlPath, GsdmlCacheRelativeFilename);
            CacheEntries = new Collection<VPGsdmlCacheEntry>();
            _parser = new VPGsdmlParser(this);
            ReadGsdmlCache();
        }

        #endregion

        #region Cache

        /// <summary>
        /// Reads GsdmlCache.xml; it is rebuilt when it is missing, of another version or lacks an
        /// installed file.
        /// </summary>
        public void ReadGsdmlCache()
        {
            CacheEntries = new Collection<VPGsdmlCacheEntry>();
            if (!Directory.Exists(GsdmlPath)) return;

            var files = Directory.GetFiles(GsdmlPath, "*.xml").Select(Path.GetFileName)
                .Where(f => !string.Equals(f, GsdmlCacheRelativeFilename, StringComparison.OrdinalIgnoreCase)).ToList();
            XDocument cache = null;
            try
            {
                cache = VPFileManager.Instance.LoadXDocument(GsdmlCacheFilename);
            }
            catch (Exception)
            {
                // A corrupt cache is rebuilt below.
            }

            if (cache?.Root == null || (string)cache.Root.Attribute(GsdmlCacheVersionAttributeName) != GsdmlCacheVersion
                || files.Any(f => cache.Root.Elements().All(e => (string)e.Attribute("file") != f)))
            {
                cache = GenerateGsdmlCache(files);
            }

            foreach (var xEntry in cache.Root.Elements())
            {
                var entry = new VPGsdmlCacheEntry();
                entry.Parse(xEntry);
                if (File.Exists(Path.Combine(GsdmlPath, entry.File)))
                {
                    CacheEntries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Parses every given file of <see cref="GsdmlPath"/> and saves the cache; files that do not
        /// load are left out.
        /// </summary>
        private XDocument GenerateGsdmlCache(IEnumerable<string> files)
        {
            var cache = new XDocument(new XElement(GsdmlRelativePath, new XAttribute(GsdmlCacheVersionAttributeName, GsdmlCacheVersion)));
            foreach (var file in files)
            {
                var gsdmlFile = new VPGsdmlFile(Path.Combine(GsdmlPath, file));
                if (!gsdmlFile.IsValid) continue;
                try
                {
                    gsdmlFile.Parse();
                    cache.Root.Add(GenerateCacheEntry(gsdmlFile));
                }
                catch (Exception)
                {
                    // Not a readable GSDML file: it stays out of the catalog.
                }
            }

            cache.Save(GsdmlCacheFilename);
            return cache;
        }

        /// <summary>
        /// Builds the cache element of one parsed file in the layout that VPGsdmlCacheEntry.Parse reads.
        /// </summary>
        private XElement GenerateCacheEntry(VPGsdmlFile gsdmlFile)
        {
            var file = gsdmlFile.FileName;
            var xEntry = new XElement("gsdmlFile",
                new XAttribute("file", file),
                new XAttribute("fileVersion", gsdmlFile.FileVersion ?? string.Empty),
                new XAttribute(CacheEntryIdAttribute, CreateEntryId(file)),
                new XAttribute("schemaVersion", gsdmlFile.SchemaVersion ?? string.Empty));

            var identity = gsdmlFile.DeviceIdentity;
            if (identity != null)
            {
                xEntry.Add(new XElement("deviceIdentity",
                    new XAttribute("VendorId", identity.VendorId ?? string.Empty),
                    new XAttribute("DeviceId", identity.DeviceId ?? string.Empty),
                    new XElement("VendorName", new XAttribute("Value", identity.VendorName ?? string.Empty)),
                    new XElement("Image", new XAttribute("Value", ReadGraphic(gsdmlFile))),
                    TextElement(CacheEntryInfoTextAttribute, identity.InfoText)));
            }

            if (gsdmlFile.DeviceFunction != null)
            {
                xEntry.Add(new XElement("deviceFunction",
                    new XAttribute("MainFamily", gsdmlFile.DeviceFunction.MainFamily ?? string.Empty),
                    new XAttribute("ProductFamily", gsdmlFile.DeviceFunction.ProductFamily ?? string.Empty)));
            }

            var xDevices = new XElement("devices");
            foreach (var device in gsdmlFile.Devices ?? new List<VPDeviceAccessPointItem>())
            {
                var xDevice = ItemElement("device", file, device.Id, device.ModulInfo, device.ModuleIdentNumber.ToString());
                var xModules = new XElement("modules");
                foreach (var module in (device.ModuleItemReferences ?? new List<VPModuleItemRef>()).Select(r => r.ModuleReference).Where(m => m != null))
                {
                    var xModule = ItemElement("module", file, device.Id + "/" + module.ModuleId, module.ModulInfo, module.ModuleIdentNumber, module.ModuleId);
                    var xSubModules = new XElement("submodules");
                    foreach (var subModule in (module.SubModuleItems ?? new List<Tuple<int, VPSubModuleItem>>()).Select(s => s.Item2).Where(s => s != null))
                    {
                        xSubModules.Add(ItemElement("submodule", file, device.Id + "/" + module.ModuleId + "/" + subModule.ModuleId,
                            subModule.ModulInfo, subModule.SubmoduleIdentNumber, subModule.ModuleId));
                    }

                    xModule.Add(xSubModules);
                    xModules.Add(xModule);
                }

                xDevice.Add(xModules);
                xDevices.Add(xDevice);
            }

            xEntry.Add(xDevices);

            var xCategories = new XElement("categories");
            foreach (var category in gsdmlFile.CategoryList ?? new List<VPCategoryItem>())
            {
                xCategories.Add(new XElement("category", new XAttribute("id", category.Id ?? string.Empty),
                    TextElement(CacheEntryNameAttribute, category.Text), TextElement(CacheEntryInfoTextAttribute, category.InfoText)));
            }

            xEntry.Add(xCategories);
            return xEntry;
        }

        private static XElement ItemElement(string name, string file, string key, VPModulInfo info, string identNumber, string moduleId = null)
        {
            return new XElement(name,
                new XAttribute(CacheEntryIdAttribute, CreateEntryId(file + "/" + key)),
                new XAttribute(CacheEntryOrderAttribute, info?.OrderNumber ?? string.Empty),
                new XAttribute(CacheEntryCategoryAttribute, info?.CategoryReference ?? string.Empty),
                new XAttribute(CacheEntryModuleIdAttribute, moduleId ?? key ?? string.Empty),
                new XAttribute(CacheEntryModuleIdentNumberAttribute, identNumber ?? string.Empty),
                TextElement(CacheEntryNameAttribute, info?.Name),
                TextElement(CacheEntryInfoTextAttribute, info?.InfoText));
        }

        /// <summary>
        /// A text without language attribute: the cache is read as written in the active language.
        /// </summary>
        private static XElement TextElement(string name, string text)
        {
            return new XElement(name, new XAttribute("Value", text ?? string.Empty));
        }

        /// <summary>
        /// The same key gives the same id, so catalog filters survive a rebuilt cache.
        /// </summary>
        private static Guid CreateEntryId(string key)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(key.ToLowerInvariant())));
            }
        }

        /// <summary>
        /// The first graphic of the file that lies beside it (GraphicFile names it without
        /// extension), as Base64; empty when there is none.
        /// </summary>
        private string ReadGraphic(VPGsdmlFile gsdmlFile)
        {
            foreach (var graphic in gsdmlFile.GraphicsList ?? new List<VPGraphicItem>())
            {
                if (string.IsNullOrEmpty(graphic.GraphicFile)) continue;
                var path = Path.Combine(GsdmlPath, graphic.GraphicFile);
                foreach (var candidate in new[] { path, path + ".bmp" })
                {
                    if (File.Exists(candidate))
                    {
                        return Convert.ToBase64String(File.ReadAllBytes(candidate));
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The device entry of a file built into this assembly that matches the device id and module
        /// ident number (the device's name otherwise); an entry without sub items when the file or
        /// device is unknown.
        /// </summary>
        public IVPGsdmlCacheEntry GetInternalCacheEntry(string fileName, string deviceName, string deviceId, string moduleIdentNumber)
        {
            if (!_internalCacheEntries.TryGetValue(fileName ?? string.Empty, out var entry))
            {
                entry = new VPGsdmlCacheEntry();
                var gsdmlFile = ExistsGsdmlFile(fileName, true);
                if (gsdmlFile != null)
                {
                    entry.Parse(GenerateCacheEntry(gsdmlFile));
                }

                _internalCacheEntries[fileName ?? string.Empty] = entry;
            }

            var devices = entry.SubCacheItems.OfType<VPGsdmlCacheItem>().ToList();
            var device = devices.FirstOrDefault(d => MatchesNumber(entry.DeviceId, deviceId) && MatchesNumber(d.ModuleIdentNumber, moduleIdentNumber))
                         ?? devices.FirstOrDefault(d => !string.IsNullOrEmpty(deviceName) && d.Name == deviceName);
            return (IVPGsdmlCacheEntry)device ?? new VPGsdmlCacheItem { GsdmlCacheEntry = entry, SubCacheItems = new List<IVPGsdmlCacheItem>() };
        }

        /// <summary>
        /// Compares numbers that are written in hex ("0x1A") or decimal.
        /// </summary>
        private static bool MatchesNumber(string left, string right)
        {
            if (string.IsNullOrEmpty(left) || string.IsNullOrEmpty(right)) return false;
            return ToNumber(left) == ToNumber(right) && ToNumber(left) != null;
        }

        private static ulong? ToNumber(string text)
        {
            text = text.Trim();
            var isHex = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase);
            return ulong.TryParse(isHex ? text.Substring(2) : text,
                isHex ? System.Globalization.NumberStyles.HexNumber : System.Globalization.NumberStyles.Integer, null, out var value)
                ? value
                : (ulong?)null;
        }

        #endregion

        #region Files

        /// <summary>
        /// The parsed file of a cache entry or item, loaded on first use; null for no entry.
        /// </summary>
        public VPGsdmlFile ReadGsdmlFile(IVPGsdmlCacheEntry cacheEntry)
        {
            return cacheEntry?.File == null ? null : ExistsGsdmlFile(cacheEntry.File, true);
        }

        /// <inheritdoc cref="VPGsdmlParser.ExistsGsdmlFile"/>
        public VPGsdmlFile ExistsGsdmlFile(string fileName, bool loadImplicity = false, string orderNumberOfDevice = null)
        {
            return _parser.ExistsGsdmlFile(fileName, loadImplicity, orderNumberOfDevice);
        }

        /// <inheritdoc cref="VPGsdmlParser.LoadGsdmlFile(XDocument, string)"/>
        public VPGsdmlFile LoadGsdmlFile(XDocument xdoc, string fileName)
        {
            return _parser.LoadGsdmlFile(xdoc, fileName);
        }

        /// <inheritdoc cref="VPGsdmlParser.GetAccessPointItem"/>
        public VPDeviceAccessPointItem GetAccessPointItem(string fileName, string orderNumberOfDevice = null, bool loadImplicity = false)
        {
            return _parser.GetAccessPointItem(fileName, orderNumberOfDevice, loadImplicity);
        }

        /// <inheritdoc cref="VPGsdmlParser.GetAccessPointItemWithDapId"/>
        public VPDeviceAccessPointItem GetAccessPointItemWithDapId(string fileName, string dapId, string orderNumberOfDevice = null, bool loadImplicity = false)
        {
            return _parser.GetAccessPointItemWithDapId(fileName, dapId, orderNumberOfDevice, loadImplicity);
        }

        /// <summary>
        /// The image of the file's cache entry, decoded anew; null for a file that is not installed.
        /// </summary>
        public BitmapImage GetGsdmlDeviceImage(VPGsdmlFile gsdmlFile)
        {
            return CacheEntries.FirstOrDefault(e => e.File == gsdmlFile?.FileName)?.CreateNewImage();
        }

        /// <summary>
        /// Id of the catalog entry of an access point (the filter of its modules); Guid.Empty when
        /// its file is not installed.
        /// </summary>
        public Guid GetGsdmlStationId(VPDeviceAccessPointItem accessPointItem)
        {
            var entry = CacheEntries.FirstOrDefault(e => e.File == accessPointItem?.OwnerGsdmlFile?.FileName);
            var device = entry?.SubCacheItems.FirstOrDefault(d => d.ModuleIdentNumber == accessPointItem.ModuleIdentNumber.ToString());
            return device?.CacheEntryId ?? Guid.Empty;
        }

        #endregion
    }
}
