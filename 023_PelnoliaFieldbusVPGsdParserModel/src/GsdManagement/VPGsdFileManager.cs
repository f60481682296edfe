using Pelnolia.Fieldbus.VPGsdParser.Language;
using Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Drawing;
using System.IO;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdManagement
{
    /// <summary>
    /// Cache des in AUTOMATION.cfg eingetragene GSDFiles
    /// </summary>
    public class VPGsdFileManager : IVPExternalCatalogItemManager
    {
        #region Private Member

        private static IVPItemDataObject _gsdModuleTemplate;
        private static IVPItemDataObject _gsdDeviceTemplate;

        private static readonly Guid GsdDeviceGuid = new Guid("BFA0A247-17C9-4AD6-A8AA-DBB59FD25F5F");
        private static readonly Guid GsdModuleGuid = new Guid("DE042A1C-8952-4B26-AC6A-36E2E915C4B5");

        #endregion

        #region Constants

        private const string GsdRelativePath = "GsdFiles";
        private const string GsdCacheRelativeFilename = "GsdCache.xml";
        private const string GsdCacheVersionAttributeName = "Version";

        /// <summary>
        /// Diese Version gilt für Inverter-Vollstufen P3. Bei einer Änderung dieser Version muss die zugehörige GSD-Datei invalidiert werden!
        /// </summary>
        public const string InverterP3VersionNumber = "1.0";

        /// <summary>
        /// Diese Dateinamen (interne Datenstrukturdefinitionen) sollen im KatalogManager speziell behandelt werden.
        /// Falls diese Liste erweitert wird muss darauf geachtet werden, dass bei einem DoubleClick die Fehlermeldung
        /// "GSD-File is not available (XD101)" nicht angezeigt wird!
        /// </summary>
        public const string ProfibusInverterFileNameWithoutExtension = "YASK0ACF";
        /// <summary>
        /// Names without extension, matched against file names in the catalog manager.
        /// </summary>
        public const string Plc200GsdFileNameWithoutExtension = "PELNOLIA_21x";
        public const string SlioCouplerGsdFileNameWithoutExtension = "VI210C19";
        public const string System200CouplerDp01GsdFileNameWithoutExtension = "VI0108D1";
        public const string System200CouplerD11GsdFileNameWithoutExtension = "VI1108D1";
        public const string System200CouplerDp31GsdFileNameWithoutExtension = "VI010A26";

        #endregion

        #region Properties

        public static IVPItemDataObject GsdModuleTemplate
        {
            get
            {
                // Returns null as long as the binding manager or catalog is not yet available, and
                // does not cache that null. A later call retries the lookup.
                if (VPBindingManager.Instance == null || VPBindingManager.Instance.CatalogManager == null) return null;
                // Template im ersten Schritt auf Vorhandensein prüfen..
                if (_gsdModuleTemplate == null)
                {
                    // ...im zweiten Schritt im ActualCatalogFolderItems suchen.
                    _gsdModuleTemplate = VPBindingManager.Instance.CatalogManager.GetComponentByGuid(GsdModuleGuid);
                }
                return _gsdModuleTemplate;
            }
        }

        public static IVPItemDataObject GsdDeviceTemplate
        {
            get
            {
                if (VPBindingManager.Instance == null || VPBindingManager.Instance.CatalogManager == null)
                    return null;
                // Template im ersten Schritt auf Vorhandensein prüfen..
                if (_gsdDeviceTemplate == null)
                {
                    // ...im zweiten Schritt im ActualCatalogFolderItems suchen.
                    _gsdDeviceTemplate = VPBindingManager.Instance.CatalogManager.CreateDeviceTemplate(GsdDeviceGuid);
                }
                return _gsdDeviceTemplate;
            }
        }

        public IVPLanguageManager LanguageManager
        {
            get
            {
                return VPFieldbusGsdParserLanguageManager.Instance;
            }
        }

        public EVPExternalCatalogItemManagerType CatalogItemManagerType
        {
            get
            {
                return EVPExternalCatalogItemManagerType.DataTemplate;
            }
        }

        /// <summary>
        /// Pfad für GsdCache.xml
        /// </summary>
        public string GsdCacheFilename
        {
            get; private set;
        }

        /// <summary>
        /// Pfad für GsdFiles.
        /// </summary>
        public string GsdPath
        {
            get; private set;
        }

        /// <summary>
        /// Filterkopien des GsdCache.xml dienen zur Anzeige im Catalog.
        /// </summary>
        public Collection<VPGsdCacheEntry> CacheEntries { get; private set; }

        /// <summary>
        /// Referenzen auf die Filterkopie im Catalog.
        /// </summary>
        public ObservableCollection<IVPCatalogItem> DeviceItems { get; set; }

        /// <summary>
        /// Referenzen auf die Filterkopie im Catalog.
        /// </summary>
        public ObservableCollection<IVPCatalogItem> ComponentItems { get; set; }

        public bool HasGeneralStations
        {
            get
            {
                return CacheEntries.Any(e => e.Type == "GENERAL");
            }
        }

        public bool HasIoStations
        {
            get
            {
                return CacheEntries.Any(e => e.Type == "IO");
            }
        }

        public bool HasDriveStations
        {
            get
            {
                return CacheEntries.Any(e => e.Type == "DRIVES");
            }
        }

        public bool HasSpsStations
        {
            get
            {
                return CacheEntries.Any(e => e.Type == "SPS");
            }
        }

        /// <summary>
        /// Wiederaufbereiten des GsdCache.xml im Fall der Änderung der Datenstruktur
        /// </summary>
        public XDocument GsdCache
        {
            get
            {
                try
                {
                    // Any load failure, including a missing or corrupt file, yields null, and
                    // ReadGsdCache then regenerates the cache instead of failing.
                    return VPFileManager.Instance.LoadXDocument(GsdCacheFilename);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Diese Verion gibt die die Version des GsdCache.xml an. Bei der Änderung der Datenstruktur ist hier die Version nach oben zu setzen!
        /// </summary>
        public static string GsdCacheVersion
        {
            get { return "1.1.2.2"; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Private, so the only instances come from the static Instance field and from the
        /// language-change handler.
        /// </summary>
        private VPGsdFileManager()
        {
            // Dateipfade aufbauen
            string path = VPFileManager.Instance.BasePathToProfibusFiles;
            GsdPath = System.IO.Path.Combine(path, GsdRelativePath);
            GsdCacheFilename = System.IO.Path.Combine(GsdPath, GsdCacheRelativeFilename);

            CacheEntries = new Collection<VPGsdCacheEntry>();

            LanguageManager.PropertyChanged += OnLanguageChanged;

            // den GsdCache.xml lesen
            ReadGsdCache();
        }

        /// <summary>
        /// Created on first use of the type. The constructor reads or builds the cache at that
        /// moment, which needs VPFileManager and the language manager to be ready.
        /// </summary>
        public static VPGsdFileManager Instance = new VPGsdFileManager();

        #endregion

        #region Event Handler

        /// <summary>
        /// Every language property change deletes the cache file, because the cached names and
        /// descriptions are stored in the language that was active when they were parsed.
        /// </summary>
        private void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sprache hat sich geändert, GsdCache.xml löschen und neu erstellen
            System.IO.File.Delete(GsdCacheFilename);
            // The old instance unsubscribes first, so only the new instance reacts to the next
            // language change and the cache is not rebuilt twice.
            LanguageManager.PropertyChanged -= OnLanguageChanged;

            // Replacing the singleton builds a new manager whose constructor re-subscribes to the
            // language event and rebuilds the cache file in the new language. References to the
            // previous instance held elsewhere keep the old entries and catalog items.
            Instance = new VPGsdFileManager();
        }
        #endregion

        #region Methoden

        /// <summary>
        /// GsdCache.xml lesen und alle im GsdFile-Verzeichnis vorhandenen GSD-Dateien sowie Catalog-Items erzeugen.
        /// </summary>
        public void ReadGsdCache()
        {
            // Without the description-file directory nothing is read, so CacheEntries keeps
            // whatever it held before and DeviceItems and ComponentItems are not rebuilt.
            if (!System.IO.Directory.Exists(GsdPath)) return;
            // GsdCache.xml laden oder erzeugen
            var gsdCacheDocument = GsdCache ?? GenerateGsdCache();

            // Alle vorhandenen Einträge löschen
            CacheEntries = new Collection<VPGsdCacheEntry>();

            // Versionsknoten des gelesen XDocument-Knoten auf den letzten Update-Stand bringen.
            // Falls ein Konvertierung nötig ist können diese Änderungen auch hier implementiert werden.
            if (gsdCacheDocument.Root != null)
            {
                // Version des gelesen XDocumentes
                var versionAtt = gsdCacheDocument.Root.Attributes().FirstOrDefault(p => p.Name == GsdCacheVersionAttributeName);
                // vorhandene Definition entspricht nicht der aktuellen Version
                if ((string.IsNullOrEmpty(versionAtt?.Value)) || (versionAtt.Value != GsdCacheVersion))
                {
                    // GsdCache.xml neu erzeugen
                    gsdCacheDocument = GenerateGsdCache();
                }
            }

            // Ergebnis lesen..
            if (gsdCacheDocument.Root != null)
            {
                foreach (XElement e in gsdCacheDocument.Root.Elements())
                {
                    VPGsdCacheEntry entry = new VPGsdCacheEntry
                    {
                        Entry = e,
                        SubEntries = new Collection<VPGsdCacheEntry>()
                    };
                    // GSD-Datei nur laden wenn sie auch real im Verzeichnis vorhanden ist
                    if (System.IO.File.Exists(System.IO.Path.Combine(GsdPath, entry.File)))
                    {
                        // Only top-level gsdFile elements become CacheEntries. Their gsdModule
                        // children become SubEntries that point back to their owner through
                        // OwnerEntry.
                        CacheEntries.Add(entry);
                        foreach (XElement m in e.Elements())
                        {
                            entry.SubEntries.Add(new VPGsdCacheEntry { Entry = m, OwnerEntry = entry });
                        }
                    }
                }
            }

            // vorhandenen CatalogItems aus der AUTOMATION.cfg löschen
            DeviceItems = new ObservableCollection<IVPCatalogItem>();
            ComponentItems = new ObservableCollection<IVPCatalogItem>();

            // Folders are added in the order general, SPS, drives, IO. Device and component lists
            // always get the same folders, and a category with no entries gets no folder.
            if (HasGeneralStations)
            {
                DeviceItems.Add(GenerateCatalogFolder(EVPExternalCatalogType.Device, VPFieldbusGsdParserLanguageManager.Instance.GetText(60500001), "GENERAL"));
                ComponentItems.Add(GenerateCatalogFolder(EVPExternalCatalogType.Component, VPFieldbusGsdParserLanguageManager.Instance.GetText(60500001), "GENERAL"));
            }
            if (HasSpsStations)
            {
                DeviceItems.Add(GenerateCatalogFolder(EVPExternalCatalogType.Device, VPFieldbusGsdParserLanguageManager.Instance.GetText(60500003), "SPS"));
                ComponentItems.Add(GenerateCatalogFolder(EVPExternalCatalogType.Component, VPFieldbusGsdParserLanguageManager.Instance.GetText(60500003), "SPS"));
            }
            if (HasDriveStations)
            {
                DeviceItems.Add(GenerateCatalogFolder(EVPExternalCatalogType.Device, VPFieldbusGsdParserLanguageManager.Instance.GetText(60500002), "DRIVES"));
                ComponentItems.Add(GenerateCatalogFolder(EVPExternalCatalogType.Component, VPFieldbusGsdParserLanguageManager.Instance.GetText(60500002), "DRIVES"));
            }
            if (HasIoStations)
            {
                DeviceItems.Add(GenerateCatalogFolder(EVPExternalCatalogType.Device, VPFieldbusGsdParserLanguageManager.Instance.GetText(60500004), "IO"));
                ComponentItems.Add(GenerateCatalogFolder(EVPExternalCatalogType.Component, VPFieldbusGsdParserLanguageManager.Instance.GetText(60500004), "IO"));
            }
        }

        /// <summary>
        /// Erstellen einer GsdCache.xml-Datei anhand aller im Verzeichnis befindlichen GSD-Dateien.
        /// </summary>
        /// <returns>Return der erzeugten XDocument.</returns>
        public XDocument GenerateGsdCache()
        {
            // The root element is named after the directory constant, so renaming GsdRelativePath
            // also changes the element name expected in existing cache files.
            XDocument gsdCache = new XDocument(new XElement(GsdRelativePath, new XAttribute(GsdCacheVersionAttributeName, GsdCacheVersion)));

            // Parsen aller vorhandenen GSD-Dateien
            VPGsdImportManager importManager = new VPGsdImportManager();
            // Parsing every file in the directory can be slow. It runs on first start, on version
            // mismatch and on language change.
            importManager.ParseDirectory(GsdPath, false, false);

            foreach (VPGsdImportItem item in importManager.ImportItems)
            {
                if (gsdCache.Root != null)
                {
                    // Lese das ...
                    gsdCache.Root.Add(GenerateCacheEntry(item));
                }
            }

            // ...und speichere es auf die Festplatte
            SaveGsdCacheFile(gsdCache);
            return gsdCache;
        }

        /// <summary>
        /// Ermitteln der notwendigen Informationen aus der GSD-Datei für einen GsdCacheEintrag.
        /// </summary>
        /// <param name="item">Importeintrag der GSD-Datei.</param>
        /// <returns>Return der erzeugten XElement.</returns>
        public XElement GenerateCacheEntry(VPGsdImportItem item)
        {
            // Erstellen des XML Cache Eintrages
            XElement xElement = new XElement("gsdFile",
                new XAttribute("id", item.Id.ToString()),
                new XAttribute("name", item.Name),
                new XAttribute("order", item.Order),
                new XAttribute("vendor", item.Vendor),
                new XAttribute("type", item.Type),
                new XAttribute("family", item.Family),
                new XAttribute("gsdVersion", item.GsdVersion),
                new XAttribute("file", item.File),
                new XAttribute("language", item.Language),
                new XAttribute("languageId", item.LanguageId),
                new XAttribute("description", item.GsdStation.Description));

            // Convert and Save Image to XML File
            if (item.Image != null)
            {
                // Convert Image to Base64 and save
                MemoryStream imageStream = new MemoryStream();
                Bitmap bitmapImage = item.Image as Bitmap;

                if (bitmapImage != null)
                {
                    bitmapImage.Save(imageStream, ImageFormat.Bmp);
                    // GetBuffer returns the whole internal buffer, which can be longer than the
                    // bytes written. Only bitmaps are stored, so other image types leave the entry
                    // without an image attribute.
                    xElement.Add(new XAttribute("image", Convert.ToBase64String(imageStream.GetBuffer())));
                }
            }

            // Gsd Module müssen noch extra geparsed werden und werden dem xElement noch hinzugefügt
            if (item.GsdStation != null && item.GsdStation.Modules != null)
            {
                foreach (var modItem in item.GsdStation.Modules)
                {
                    // Module entries repeat the parent's id, file and metadata. Only the name
                    // comes from the module, so a module can be traced back to its file by id.
                    xElement.Add(new XElement("gsdModule",
                        new XAttribute("id", item.Id.ToString()),
                        new XAttribute("name", modItem.Name),
                        new XAttribute("order", item.Order),
                        new XAttribute("vendor", item.Vendor),
                        new XAttribute("type", item.Type),
                        new XAttribute("family", item.Family),
                        new XAttribute("gsdVersion", item.GsdVersion),
                        new XAttribute("file", item.File),
                        new XAttribute("language", item.Language),
                        new XAttribute("languageId", item.LanguageId),
                        new XAttribute("description", item.GsdStation.Description)));
                }
            }

            return xElement;
        }

        /// <summary>
        /// Speichert den Inhalt des übergebenen GsdCache.xml-XDocumentes auf die Festplatte.
        /// </summary>
        /// <param name="gsdCache">XDocument des GsdCache.xml</param>
        public void SaveGsdCacheFile(XDocument gsdCache)
        {
            gsdCache.Save(GsdCacheFilename);
        }

        /// <summary>
        /// Ermitteln der Automation.cfg über eine vorhandene GsdStation.
        /// </summary>
        /// <param name="gsdStation">Referenz auf eine GsdStation aus der eine Id in der Automation.cfg gesucht werden soll.</param>
        /// <returns>Return der gefundenen Id oder Guid.Empty wenn nicht gefunden.</returns>
        public Guid GetGsdStationId(VPGsdStation gsdStation)
        {
            // erstmal prüfen ob Dateiname für einen Treffer spricht
            foreach (VPGsdCacheEntry gsdCacheEntry in CacheEntries.Where(gsdCacheEntry => gsdCacheEntry.File == gsdStation.GsdFile.FileName))
            {
                // Returns on the first match, so the loop body runs at most once.
                return gsdCacheEntry.Id;
            }

            // ansonsten die Eigenschaften in der Gsd-Datei lesen und rückwärts searchen
            foreach (VPGsdCacheEntry gsdCacheEntry in CacheEntries.Where(gsdCacheEntry => gsdCacheEntry.Name == gsdStation.GsdType && gsdCacheEntry.GsdVersion == gsdStation.Description && gsdCacheEntry.Family == gsdStation.Slave_Family_Name))
            {
                return gsdCacheEntry.Id;
            }

            // kein Eintrag gefunden
            return Guid.Empty;
        }

        /// <summary>
        /// Ermitteln der Image-Daten in der Be GsdCache.xml.
        /// </summary>
        /// <param name="gsdStation">Referenz auf eine GsdStation zu der die Image-Daten gesucht werden sollen.</param>
        /// <returns>Return der gefundenen Image-Daten oder null wenn nicht gefunden.</returns>
        public BitmapImage GetGsdStationImage(VPGsdStation gsdStation)
        {
            // erstmal prüfen ob Dateiname für einen Treffer spricht
            foreach (VPGsdCacheEntry gsdCacheEntry in CacheEntries.Where(gsdCacheEntry => gsdCacheEntry.File == gsdStation.GsdFile.FileName))
            {
                return gsdCacheEntry.Image;
            }

            // ansonsten die Eigenschaften in der Gsd-Datei lesen und rückwärts searchen
            return CacheEntries.Where(gsdCacheEntry => gsdCacheEntry.Name == gsdStation.GsdType && gsdCacheEntry.GsdVersion == gsdStation.Description && gsdCacheEntry.Family == gsdStation.Slave_Family_Name).Select(gsdCacheEntry => gsdCacheEntry.Image).FirstOrDefault();
        }

        /// <summary>
        /// Aktualisieren der Anzeige der GsdDevices im Catalog.
        /// </summary>
        internal void ActualCatalogItems()
        {
            // GsdCache.xml im im "Automation" Verzeichnis auf Existenz prüfen, falls nicht vorhanden neu erstellen.
            ReadGsdCache();
        }

        /// <summary>
        /// Erzeugen eines Ordners im Catalog.
        /// </summary>
        private VPGsdCatalogItemFolder GenerateCatalogFolder(EVPExternalCatalogType catalogType, string templateName, string sourceType)
        {
            return new VPGsdCatalogItemFolder
            {
                ItemType = VPBaseCatalogItem.EVPCatalogItemType.Folder,
                CatalogType = catalogType,
                Templatename = templateName,
                ItemSource = CacheEntries.Where(e => e.Type == sourceType),
                ItemUI =
                {
                    ImageSource = "/Pelnolia.Icons;component/Basic/GsdFolder_16.png",
                    ExpandedImageSource = "/Pelnolia.Icons;component/Basic/GsdFolder_16.png",
                    DragImageSource = "/Pelnolia.Icons;component/Basic/GsdFolder_16.png"
                }
            };
        }

        /// <summary>
        /// Returns the station the parser has already cached for this file name. The file is parsed
        /// only if no station is found, and the station is then fetched by file object.
        /// </summary>
        public VPGsdStation ReadGsdFile(VPGsdCacheEntry cacheEntry)
        {
            VPGsdStation station = Model.GsdFile.VPGsdParser.Instance.GetStation(cacheEntry.File);
            if (station != null)
                return station;
            VPGsdFile gsdFile = new VPGsdFile(Path.Combine(GsdPath, cacheEntry.File));
            Model.GsdFile.VPGsdParser.Instance.Parse(gsdFile);
            return Model.GsdFile.VPGsdParser.Instance.GetStation(gsdFile);
        }

        #endregion

    }
}
