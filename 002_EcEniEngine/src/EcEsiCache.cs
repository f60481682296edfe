/*
 * Keeps a process-wide table of the devices found in all ESI files and loads the XML of single
 * devices on demand. LoadCache reads a stored table through the IO manager and falls back to
 * BuildCache when the table is missing, unreadable or carries another version. BuildCache parses
 * every ESI file into vendor, group, device, sub-device and hide-type rows and writes the table
 * back. HitDevice later reopens one ESI file, takes one device element and follows its module,
 * object dictionary, EDS and diagnostic file references, caching each loaded node by name in
 * _nodeCache until the next rebuild. XML is validated against the schema sets that Init compiles,
 * tried in list order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    /// The constructor is private, so the Instance property is the only way to get an object of
    /// this class, and every Instance.Devices access inside it reads this same object's table.
    /// </summary>
    public class EcEsiCache
    {
        public const uint AllVendorsId = 0xffffffff;
        /// <summary>
        /// Group id given to devices whose group is not declared in their ESI file; AddUnknownGroup
        /// creates the matching group row once per vendor when it is first needed.
        /// </summary>
        public const string UnknownGroupId = "[Unknown Group]";

        /// <summary>
        /// Stored as the "Version" general row by BuildCache; LoadCache rebuilds any stored table
        /// whose value differs, so changing this string forces every existing cache to be rebuilt
        /// on next load.
        /// </summary>
        public const string CacheVersion = "9";

        /// <summary>
        /// File names handed to LoadSchema. The schema sets have no resolver, so each set that
        /// depends on the base schema lists this file explicitly next to the dependent one.
        /// </summary>
        private const string EtherCatBaseSchema = "EtherCATBase.xsd";
        private const string EtherCatInfoSchema = "EtherCATInfo.xsd";
        private const string EtherCatModuleSchema = "EtherCATModule.xsd";
        private const string EtherCatDictSchema = "EtherCATDict.xsd";
        private const string EtherCatConfigSchema = "EtherCATConfig.xsd";
        private const string EtherCatInputSchema = "EtherCATInput.xsd";
        private const string EtherCatDiagSchema = "EtherCATDiag.xsd";

        /// <summary>
        /// Key of DeviceNodes made of an ESI file name and the zero-based position of a device
        /// inside that file; equality and hashing come only from the nested comparer, not from
        /// overrides on the key itself.
        /// </summary>
        private class EcDeviceKey
        {
            private readonly string _fileName;
            private readonly uint _deviceIdx;

            public EcDeviceKey(string fileName, uint deviceIdx)
            {
                _fileName = fileName;
                _deviceIdx = deviceIdx;
            }

            public class EqualityComparer : IEqualityComparer<EcDeviceKey>
            {
                /// <summary>
                /// File names compare with string.Equals, which is ordinal and case-sensitive; if
                /// either name is null the keys match only when both are null, and then the indices
                /// must also match. Example: ("a.xml", 2) equals ("a.xml", 2) but not ("A.xml", 2)
                /// or ("a.xml", 3).
                /// </summary>
                public bool Equals(EcDeviceKey x, EcDeviceKey y)
                {
                    if (x._fileName != null && y._fileName != null)
                    {
                        if (!x._fileName.Equals(y._fileName))
                            return false;
                    }
                    else if (x._fileName != y._fileName)
                        return false;
                    return x._deviceIdx == y._deviceIdx;
                }

                /// <summary>
                /// A null file name contributes 0, in line with the null handling in Equals, so two
                /// keys that Equals accepts always produce the same hash.
                /// </summary>
                public int GetHashCode(EcDeviceKey x)
                {
                    unchecked
                    {
                        const int prime1 = 1374496523;
                        const int prime2 = -1521134295;
                        var hash = prime1;
                        hash = hash*prime2 + (x._fileName != null ? x._fileName.GetHashCode() : 0);
                        hash = hash*prime2 + x._deviceIdx.GetHashCode();
                        return hash;
                    }
                }
            }
        }

        /// <summary>
        /// Vendor id, product code and revision number of a device that another device hides;
        /// instances live in HiddenDevMap, so the value equality and hashing below are what make
        /// set lookups by triple work.
        /// </summary>
        public class HiddenDevMapElem
        {
            private readonly uint _vendorId;
            private readonly uint _productCode;
            private readonly uint _revisionNo;

            public HiddenDevMapElem(uint vendorId, uint productCode, uint revisionNo)
            {
                _vendorId = vendorId;
                _productCode = productCode;
                _revisionNo = revisionNo;
            }

            public override bool Equals(object obj)
            {
                var devMapElem = (HiddenDevMapElem) obj;
                return devMapElem._vendorId == _vendorId &&
                       devMapElem._productCode == _productCode &&
                       devMapElem._revisionNo == _revisionNo;
            }

            /// <summary>
            /// Folds the three fields into one hash in a fixed order, using the same fields that
            /// Equals compares.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    const int prime1 = 1374496523;
                    const int prime2 = -1521134295;
                    var hash = prime1;
                    hash = hash*prime2 + _vendorId.GetHashCode();
                    hash = hash*prime2 + _productCode.GetHashCode();
                    hash = hash*prime2 + _revisionNo.GetHashCode();
                    return hash;
                }
            }
        }

        /// <summary>
        /// Cached object dictionary: each constructor sets only one of OdNode (an XML dictionary
        /// file) or Od (a parsed EDS file), and callers read the property that fits the kind of
        /// reference they recorded.
        /// </summary>
        private class OdCacheEntry
        {
            public OdCacheEntry(XPathNavigator node)
            {
                OdNode = node;
            }

            public OdCacheEntry(EcInfoOd od)
            {
                Od = od;
            }

            public XPathNavigator OdNode { get; private set; }
            public EcInfoOd Od { get; private set; }
        }

        /// <summary>
        /// Caches loaded XML by name so a file shared by many devices is read once; entries persist
        /// across HitDevice calls and are cleared only by Reset at the end of a completed
        /// BuildCache.
        /// </summary>
        private class NodeCache
        {
            /// <summary>
            /// Keyed by file name plus device index through the custom comparer, since the key
            /// class has no equality of its own.
            /// </summary>
            public readonly Dictionary<EcDeviceKey, EcDeviceData> DeviceNodes;
            /// <summary>
            /// Keyed by module reference name or, for a Modules element inside an ESI file, by that
            /// ESI file's full name.
            /// </summary>
            public readonly Dictionary<string, XPathNavigator> ModuleNodes;
            public readonly Dictionary<string, OdCacheEntry> OdNodes;
            public readonly Dictionary<string, XPathNavigator> DiagFileNodes;

            public NodeCache()
            {
                DeviceNodes = new Dictionary<EcDeviceKey, EcDeviceData>(new EcDeviceKey.EqualityComparer());
                ModuleNodes = new Dictionary<string, XPathNavigator>();
                OdNodes = new Dictionary<string, OdCacheEntry>();
                DiagFileNodes = new Dictionary<string, XPathNavigator>();
            }

            public void Reset()
            {
                DeviceNodes.Clear();
                ModuleNodes.Clear();
                OdNodes.Clear();
                DiagFileNodes.Clear();
            }
        }

        /// <summary>
        /// Chooses which XmlSchemaSet property GetSchema collects from each schema source.
        /// </summary>
        internal enum ESchemaType
        {
            EDefault,
            EConfig,
            EObjectDictionary,
            EInput,
            EDiag
        }

        /// <summary>
        /// One schema source, either the external schema path or one embedded resource directory,
        /// holding a compiled set per document kind; a property stays null when Init did not load
        /// it or LoadSchema failed.
        /// </summary>
        private class EtherCatSchema
        {
            public XmlSchemaSet Schemas { get; set; }
            public XmlSchemaSet ConfigSchema { get; set; }
            public XmlSchemaSet ObjectDictionarySchema { get; set; }
            public XmlSchemaSet InputSchema { get; set; }
            public XmlSchemaSet DiagSchema { get; set; }
        }

        /// <summary>
        /// Embedded resource directory names; Init loads them in this order after any external
        /// schemas, and that order is the order in which reads retry schema sets.
        /// </summary>
        private readonly string[] _etherCatSchemas = {"02", "01"};
        /// <summary>
        /// Filled by Init; while it is empty ReadDevice returns null and LoadCache returns true
        /// without loading anything.
        /// </summary>
        private readonly List<EtherCatSchema> _schemas;
        private readonly NodeCache _nodeCache = new NodeCache();

        /// <summary>
        /// Gathers the errors of the attempts of one read; each read clears it first and asks it
        /// for the error to report once no further schema set will be tried.
        /// </summary>
        private readonly EcSchemaErrorHandler _schemaErrorHandler = new EcSchemaErrorHandler();

        private static EcEsiCache _instance;

        public static EcEsiCache Instance
        {
            get
            {
                // Creates the object and compiles all schemas on first access, so Init has run
                // before any caller sees the instance.
                if (_instance == null)
                {
                    _instance = new EcEsiCache();
                    _instance.Init();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Reads EcEniFile's shared IO manager on every access rather than keeping its own copy.
        /// </summary>
        public IEcDataIo IoManager { get { return EcEniFile.GlobalIoManager; } }

        /// <summary>
        /// Null until LoadCache reads a stored table or BuildCache builds a new one; both replace
        /// the whole object.
        /// </summary>
        public EcEsiCacheDb Devices { get; private set; }
        /// <summary>
        /// Rebuilt by BuildHiddenDevMap after LoadCache has loaded or rebuilt Devices.
        /// </summary>
        public HashSet<HiddenDevMapElem> HiddenDevMap { get; private set; }

        private EcEsiCache()
        {
            _schemas = new List<EtherCatSchema>();
        }

        private Stream OpenCacheStream()
        {
            return IoManager.GetReadEsiCacheStream();
        }

        /// <summary>
        /// Walks the sources in _schemas order and keeps the requested set of each source that has
        /// one, so the result may be empty. Example: EConfig and EInput only ever come from
        /// embedded directories, because Init loads neither from the external path.
        /// </summary>
        internal XmlSchemaSet[] GetSchema(ESchemaType type)
        {
            var schemaList = new List<XmlSchemaSet>();
            foreach (var schema in _schemas)
            {
                if (type == ESchemaType.EConfig && schema.ConfigSchema != null)
                    schemaList.Add(schema.ConfigSchema);
                else if (type == ESchemaType.EObjectDictionary && schema.ObjectDictionarySchema != null)
                    schemaList.Add(schema.ObjectDictionarySchema);
                else if (type == ESchemaType.EInput && schema.InputSchema != null)
                    schemaList.Add(schema.InputSchema);
                else if (type == ESchemaType.EDiag && schema.DiagSchema != null)
                    schemaList.Add(schema.DiagSchema);
                else if (type == ESchemaType.EDefault && schema.Schemas != null)
                    schemaList.Add(schema.Schemas);
            }

            return schemaList.ToArray();
        }

        /// <summary>
        /// Builds one compiled set from several XSD files, taken from the IO manager's schema
        /// location when resourceDir is null and from embedded resources otherwise. A missing or
        /// unreadable file logs the exception and makes the whole set null, as does a failed
        /// Compile, so callers treat null as not available.
        /// </summary>
        private XmlSchemaSet LoadSchema(string[] files, string resourceDir = null)
        {
            // A null resolver keeps includes and imports from loading further files, which is why
            // dependent schemas are always passed together in files.
            var schemas = new XmlSchemaSet { XmlResolver = null };

            foreach (var file in files)
            {
                Stream stream = null;
                var schema = "";
                try
                {
                    if (resourceDir == null)
                    {
                        stream = IoManager.GetReadSchemaStream(file);
                        if (stream == null)
                            throw new FileNotFoundException("External schema '" + file + "' not found");
                        schemas.Add(null, XmlReader.Create(new StreamReader(stream)));
                    }
                    else
                    {
                        // Embedded resource names join namespace, directory and file with dots;
                        // the second attempt puts an underscore before the directory. Example:
                        // directory "02" with "EtherCATConfig.xsd" tries
                        // "EcEniEngine.Schemas.02.EtherCATConfig.xsd", then
                        // "EcEniEngine.Schemas._02.EtherCATConfig.xsd".
                        schema = "EcEniEngine.Schemas." + resourceDir + "." + file;
                        stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(schema);
                        if (stream == null)
                        {
                            schema = "EcEniEngine.Schemas._" + resourceDir + "." + file;
                            stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(schema);
                        }

                        if (stream == null)
                            throw new FileNotFoundException("Schema '" + resourceDir + "." + file + "' not found");
                        schemas.Add(null, XmlReader.Create(new StreamReader(stream)));
                    }
                }
                catch (Exception e)
                {
                    EcResources.Logger.LogManager.GlobalLogger.LogException("EcEsiManager.LoadSchema('" + schema + "')", e);
                    return null;
                }
                finally
                {
                    // Runs on success and on failure, so the stream of each file is handed back
                    // before the next file or the early null return.
                    if (stream != null)
                        IoManager.ReleaseStream(stream);
                }
            }

            try
            {
                // Compile links the added files to each other; a failure here is not logged and
                // shows only as a null set.
                schemas.Compile();
            }
            catch (Exception)
            {
                return null;
            }

            return schemas;
        }

        /// <summary>
        /// Appends sources to _schemas without clearing it; Instance calls it once, directly after
        /// construction.
        /// </summary>
        public void Init()
        {
            EtherCatSchema schema;

            // The external source gets only info/module, dictionary and diagnostic sets, and it is
            // placed first, so it is tried before the embedded directories for those kinds.
            if (IoManager.GetSchemaPath() != null)
            {
                schema = new EtherCatSchema();
                schema.Schemas = LoadSchema(new[] { EtherCatBaseSchema, EtherCatInfoSchema, EtherCatModuleSchema });
                schema.ObjectDictionarySchema = LoadSchema(new[] { EtherCatBaseSchema, EtherCatDictSchema });
                schema.DiagSchema = LoadSchema(new[] { EtherCatBaseSchema, EtherCatDiagSchema });
                _schemas.Add(schema);
            }

            // Each embedded directory provides all five kinds of schema set.
            foreach (var etherCatSchema in _etherCatSchemas)
            {
                schema = new EtherCatSchema();
                schema.Schemas = LoadSchema(new[] { EtherCatBaseSchema, EtherCatInfoSchema, EtherCatModuleSchema }, etherCatSchema);
                schema.ConfigSchema = LoadSchema(new[] { EtherCatConfigSchema }, etherCatSchema);
                schema.InputSchema = LoadSchema(new[] { EtherCatInputSchema }, etherCatSchema);
                schema.ObjectDictionarySchema = LoadSchema(new[] { EtherCatBaseSchema, EtherCatDictSchema }, etherCatSchema);
                schema.DiagSchema = LoadSchema(new[] { EtherCatBaseSchema, EtherCatDiagSchema }, etherCatSchema);
                _schemas.Add(schema);
            }
        }

        /// <summary>
        /// Returns the first reference row whose name matches case-insensitively, limited to one
        /// file unless fileId is -1; null when nothing matches.
        /// </summary>
        private EcEsiCacheDb.ReferenceRow CacheLookupFileReference(string reference, int fileId = -1)
        {
            // get ESI file with matching reference
            return Instance.Devices.Reference.Cast<EcEsiCacheDb.ReferenceRow>()
                .Where(refe => (fileId == -1 || refe.FileId == fileId) && refe.ReferenceName.Equals(reference, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
        }

        /// <summary>
        /// Adds one ESI file to Devices. One file row is shared by all of the file's references and
        /// devices; vendor and group rows are created once and get an image later if they still
        /// have none. Processing of the file ends at its first device whose triple another file
        /// already owns.
        /// </summary>
        private void CacheProcessEsi(EcEniEngineApp eniEngine, string esiName, string esiLanguageTag, EcEsiManagerEsiReferenceHandler esiReferenceHandler)
        {
            // Exceptions raised from here on reach the per-file handler in BuildCache, which logs
            // them and moves to the next file.
            var esiFile = ParseEsiFile(eniEngine, esiName, esiLanguageTag, esiReferenceHandler);
            // A file without devices adds no rows at all, not even a file row.
            if (esiFile.Devices.Count == 0)
                return;

            // File names compare case-insensitively, so the same path in other casing reuses the
            // existing row instead of adding a second one.
            var esiCacheFile = Instance.Devices.File.Cast<EcEsiCacheDb.FileRow>()
                                   .Where(file => file.FileName.Equals(esiName, StringComparison.OrdinalIgnoreCase))
                                   .FirstOrDefault();
            if (esiCacheFile == null)
            {
                esiCacheFile = Devices.NewFileRow();
                esiCacheFile.FileName = esiName;

                // add file version if present, ETG.1000.6 R1.0.0 5.3.2
                if (esiFile.Vendor.FileVersion > 0)
                    esiCacheFile.FileVersion = esiFile.Vendor.FileVersion;
                
                Devices.AddFileRow(esiCacheFile);
            }

            // Each reference name is stored once per file; CacheLookupFileReference restricts the
            // check to rows of this file.
            foreach (var reference in esiFile.References)
            {
                if (CacheLookupFileReference(reference, esiCacheFile.FileId) == null)
                    Devices.AddReferenceRow(esiCacheFile.FileId, reference);
            }

            if (!Devices.ContainsVendor(esiFile.Vendor.Id))
            {
                var vendorRow = Devices.NewVendorRow();
                vendorRow.VendorId = esiFile.Vendor.Id;
                vendorRow.VendorName = esiFile.Vendor.Name;
                vendorRow.ImageId = Devices.AddImageRow(esiFile.Vendor.ImageData);
                Devices.AddVendorRow(vendorRow);
            }
            else
            {
                var vendorRow = Devices.FindByVendorId(esiFile.Vendor.Id);
                // An ImageId of zero or less counts as no image yet, so a later file of the same
                // vendor can supply one.
                if (vendorRow.ImageId <= 0)
                    vendorRow.ImageId = Devices.AddImageRow(esiFile.Vendor.ImageData);
            }

            foreach (var group in esiFile.Groups)
            {
                // Groups are unique per group id and vendor, so two vendors may use the same group
                // id without sharing a row.
                if (!Devices.ContainsGroup(group.Id, esiFile.Vendor.Id))
                {
                    var groupRow = Devices.NewGroupRow();
                    groupRow.GroupId = group.Id;
                    groupRow.VendorId = esiFile.Vendor.Id;
                    groupRow.Description = group.Description;
                    groupRow.ImageId = Devices.AddImageRow(group.ImageData);
                    Devices.AddGroupRow(groupRow);
                }
                else
                {
                    var groupRow = Devices.FindByGroupIdVendorId(group.Id, esiFile.Vendor.Id);
                    if (groupRow.ImageId <= 0)
                        groupRow.ImageId = Devices.AddImageRow(group.ImageData);
                }
            }

            // Keys of triples already reported as repeated within this file, so the warning
            // appears once per triple even if it occurs several more times.
            var processedDevices = new List<string>();

            foreach (var device in esiFile.Devices)
            {
                // Searches all devices cached so far, including those added earlier from this same
                // file.
                var d = FindFirstDevice(esiFile.Vendor.Id, device.ProductCode, device.RevisionNo);
                if (d != null)
                {
                    var esiFileArg = Path.GetFileName(esiName);
                    var devFileArg = Path.GetFileName(d.FileRow.FileName);
                    // Matching file names, compared ordinally on the name part only, mean the
                    // triple occurs twice in this file; different names mean another file already
                    // owns it.
                    if (esiFileArg != null && devFileArg != null && esiFileArg.Equals(devFileArg))
                    {
                        // Example: vendor 0x2, product code 0x10 and revision 0x1 give
                        // "0x2-0x10-0x1".
                        var deviceKey = string.Format("0x{0:x}-0x{1:x}-0x{2:x}", esiFile.Vendor.Id, device.ProductCode, device.RevisionNo);

                        // Repeats are skipped, so the first device of the file with that triple
                        // keeps its row.
                        if (processedDevices.Any(s => s.Equals(deviceKey)))
                            continue;

                        // A reference handler, when supplied, takes over the reporting that
                        // otherwise goes to the engine as a notification.
                        if (esiReferenceHandler != null)
                            esiReferenceHandler.OnInvalidDeviceFound(esiName, esiFile.Vendor.Id, device.ProductCode, device.RevisionNo, device.Name, d.Name);
                        else
                            eniEngine.Notify(EcEniEngineCode.EWrnDuplicateEsiDeviceInEsiFound, Path.GetFileName(esiName), esiFile.Vendor.Id, device.ProductCode, device.RevisionNo, device.Name, d.Name);

                        // remember already processed vendor ID and product code and revision no
                        processedDevices.Add(deviceKey);
                    }
                    else
                    {
                        if (esiReferenceHandler != null)
                            esiReferenceHandler.OnDuplicateDeviceFound(esiName, d.FileRow.FileName, esiFile.Vendor.Id, device.ProductCode, device.RevisionNo, device.Name, d.Name);
                        else
                            eniEngine.Notify(EcEniEngineCode.EInfDuplicateEsiDeviceFound, Path.GetFileName(esiName), Path.GetFileName(d.FileRow.FileName), esiFile.Vendor.Id, device.ProductCode, device.RevisionNo, device.Name, d.Name);

                        // Ends processing of the whole file at the first device that collides with
                        // another file; devices already added from this file stay in the table.
                        return;
                    }
                }
                else
                {
                    var deviceRow = Devices.NewDeviceRow();
                    deviceRow.ProductCode = device.ProductCode;
                    deviceRow.RevisionNo = device.RevisionNo;
                    deviceRow.Name = device.Name;
                    // ReadDevice treats a device index as the zero-based count of Device elements
                    // at depth 3 of the file.
                    deviceRow.DeviceIdx = device.IdxCnt;
                    deviceRow.VendorId = esiFile.Vendor.Id;
                    deviceRow.FileId = esiCacheFile.FileId;
                    deviceRow.Physics = device.Physics;

                    // The group id from the ESI file is checked against the group rows below
                    // before it is stored.
                    var groupId = device.GroupId;

                    // Child rows are collected here and added only after AddDeviceRow, so the
                    // device row they point to through DeviceId is already in the table.
                    var subDeviceRows = new List<EcEsiCacheDb.SubDeviceRow>();
                    var hideDevRow = new List<EcEsiCacheDb.HideTypeRow>();

                    foreach (var ht in device.HideTypes)
                    {
                        var prodCode = ht.ProductCode;
                        var revNo = ht.RevisionNo;
                        // A hide entry with neither value is dropped; a missing value defaults to
                        // this device's own one. Example: an entry giving only a revision hides
                        // the same product code with that other revision.
                        if (!string.IsNullOrEmpty(prodCode) || !string.IsNullOrEmpty(revNo))
                        {
                            var hdRow = Devices.NewHideTypeRow();
                            hdRow.DeviceId = deviceRow.DeviceId;
                            hdRow.ProductCode = string.IsNullOrEmpty(prodCode) ? deviceRow.ProductCode : EcXmlUtility.ParseHexInt(prodCode);
                            hdRow.RevisionNo = string.IsNullOrEmpty(revNo) ? deviceRow.RevisionNo : EcXmlUtility.ParseHexInt(revNo);
                            hideDevRow.Add(hdRow);
                        }
                    }

                    foreach (var sd in device.SubDevices)
                    {
                        var prodCode = sd.ProductCode;
                        var revNo = sd.RevisionNo;
                        var prevDev = sd.PreviousDevice;
                        var prevPort = sd.PreviousPortNo;

                        // One row per sub-device; each field is parsed only when present and
                        // otherwise keeps the row's default.
                        var sdRow = Devices.NewSubDeviceRow();
                        sdRow.DeviceId = deviceRow.DeviceId;
                        if (prodCode != null)
                            sdRow.ProductCode = EcXmlUtility.ParseHexInt(prodCode);
                        if (revNo != null)
                            sdRow.RevisionNo = EcXmlUtility.ParseHexInt(revNo);
                        if (prevDev != null)
                            sdRow.PreviousDevice = EcXmlUtility.ParseHexInt(prevDev);
                        if (prevPort != null)
                            sdRow.PreviousPortNo = EcXmlUtility.ParseHexInt(prevPort);
                        subDeviceRows.Add(sdRow);
                    }

                    deviceRow.Description = device.Description;
                    // Every device gets an image row through AddImageRow, filled with whatever
                    // image data the parser returned.
                    deviceRow.ImageId = Devices.AddImageRow(device.ImageData);
                    deviceRow.Url = device.Url;
                    // Groups of the file were added before this loop, so only a group id that the
                    // file never declares for this vendor takes the other branch.
                    if (Devices.ContainsGroup(groupId, esiFile.Vendor.Id))
                    {
                        deviceRow.GroupId = groupId;
                        deviceRow.VendorId = esiFile.Vendor.Id;
                    }
                    else
                    {
                        // The device is still cached, filed under the shared placeholder group,
                        // which is created for this vendor on first use.
                        eniEngine.Notify(EcEniEngineCode.EWrnEsiDeviceGroupNotFound, esiName, deviceRow.Name, groupId);
                        AddUnknownGroup(esiFile.Vendor.Id);
                        deviceRow.GroupId = UnknownGroupId;
                        deviceRow.VendorId = esiFile.Vendor.Id;
                    }

                    Devices.AddDeviceRow(deviceRow);

                    foreach (var deviceMatch in subDeviceRows)
                        Devices.AddSubDeviceRow(deviceMatch);

                    foreach (var deviceMatch in hideDevRow)
                        Devices.AddHideTypeRow(deviceMatch);
                }
            }
        }

        /// <summary>
        /// Opens a file named relative to the referring file and parses it with the stream
        /// overload; a missing file or any failure becomes a warning when an engine is given, and
        /// the result is null.
        /// </summary>
        private XPathNavigator ReadInfoReferenceFile(EcEniEngineApp eniEngine, string reference, string referer, ESchemaType schemaType, string xmlTag)
        {
            Stream stream = null;
            try
            {
                stream = IoManager.GetReadRelativeFileStream(reference, referer);
                if (stream == null)
                    throw new FileNotFoundException();

                return ReadInfoReferenceFile(eniEngine, stream, reference, schemaType, xmlTag);
            }
            catch (Exception e)
            {
                if (eniEngine != null)
                    eniEngine.Notify(EcEniEngineCode.EWrnProcessingExtModuleFailed, reference, e.Message);
            }
            finally
            {
                // Runs even when opening failed and stream is still null.
                IoManager.ReleaseStream(stream);
            }
            return null;
        }

        /// <summary>
        /// Tries the schema sets of the given kind in order. A schema validation error on any set
        /// but the last rewinds the stream and tries the next set; any other error, or an error on
        /// the last set, is reported and gives null. Without an engine the first failure returns
        /// null without a retry.
        /// </summary>
        private XPathNavigator ReadInfoReferenceFile(EcEniEngineApp eniEngine, Stream stream, string reference, ESchemaType schemaType, string xmlTag)
        {
            XmlReader xmlReaderInfo = null;

            // The handler holds only the errors of this read.
            _schemaErrorHandler.Clear();

            var schemas = GetSchema(schemaType);
            foreach (var thisSchemaSet in schemas)
            {
                // Fresh settings per attempt, so each attempt validates against exactly one schema
                // set.
                var readerSettings = new XmlReaderSettings
                    {
                        ValidationType = ValidationType.Schema,
                        IgnoreWhitespace = true,
                        IgnoreComments = true,
                        ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings
                    };
                readerSettings.Schemas.Add(thisSchemaSet);

                try
                {
                    xmlReaderInfo = XmlReader.Create(stream, readerSettings);
                    // Only the part that is actually read gets validated: the reader skips ahead
                    // to the first xmlTag element and copies that subtree.
                    xmlReaderInfo.ReadToDescendant(xmlTag);
                    var document = new XPathDocument(xmlReaderInfo.ReadSubtree());
                    var navigator = document.CreateNavigator();
                    // The new document's navigator starts at its root, so the tag is selected from
                    // there to return the element itself.
                    var moduleNode = navigator.SelectSingleNode(xmlTag);
                    return moduleNode;
                }
                catch (Exception e)
                {
                    if (eniEngine != null)
                    {
                        // Line and position come from the reader when it tracks them; otherwise 0
                        // is recorded for both.
                        var lineNumber = 0;
                        var linePosition = 0;
                        var lineInfo = xmlReaderInfo as IXmlLineInfo;
                        if (lineInfo != null && lineInfo.HasLineInfo())
                        {
                            lineNumber = lineInfo.LineNumber;
                            linePosition = lineInfo.LinePosition;
                        }
                        _schemaErrorHandler.Add(lineNumber, linePosition, e);

                        // Reference comparison with the last array entry decides whether another
                        // set is left to try.
                        if (thisSchemaSet != schemas[schemas.Length - 1] && e is XmlSchemaValidationException)
                            continue;

                        // The handler chooses which of the recorded errors is reported, which need
                        // not be the current e.
                        _schemaErrorHandler.Get(out lineNumber, out linePosition, out e);
                        eniEngine.Notify(EcEniEngineCode.EWrnParsingExtModuleFailed, reference, e.Message, lineNumber, linePosition);
                    }
                }
                finally
                {
                    // reset stream position for next try
                    stream.Position = 0;
                }
                // Reached after a reported failure, so no later schema set is tried.
                return null;
            }
            // Reached only when no schema set of this kind exists, since every attempt either
            // returns or continues to the next set.
            return null;
        }

        /// <summary>
        /// Returns the Modules element of a file named by an InfoReference, from ModuleNodes when
        /// already loaded. A stream supplied in infoReferences for that name is read instead of
        /// opening the file. Failed loads are not cached, so the name is retried next time.
        /// </summary>
        private XPathNavigator HitInfoReference(EcEniEngineApp eniEngine, EcDeviceData deviceData, string reference, string referer, EsiReferenceList infoReferences)
        {
            if (reference == null)
                return null;

            XPathNavigator interfaceNode;
            if (_nodeCache.ModuleNodes.ContainsKey(reference))
            {
                interfaceNode = _nodeCache.ModuleNodes[reference];
            }
            else
            {
                // With a supplied stream, the reference name itself is used in any messages.
                if (infoReferences != null && infoReferences.ContainsKey(reference))
                {
                    interfaceNode = ReadInfoReferenceFile(eniEngine, infoReferences[reference], reference, ESchemaType.EDefault, "Modules");
                    if (interfaceNode == null)
                        return null;
                }
                else
                {
                    interfaceNode = ReadInfoReferenceFile(eniEngine, reference, referer, ESchemaType.EDefault, "Modules");
                    if (interfaceNode == null)
                        return null;
                }
                
                // resolve all module references
                ResolveAllModulesFileReferences(eniEngine, deviceData, interfaceNode, referer, infoReferences);
                
                // Caching comes after resolution, so a later cache hit skips
                // ResolveAllModulesFileReferences and adds no module-level references to that
                // caller's deviceData.
                _nodeCache.ModuleNodes.Add(reference, interfaceNode);
            }
            return interfaceNode;
        }
        
        /// <summary>
        /// Records the DictionaryFile of a Profile element; the reference is added even when
        /// loading failed, with a null node, so the file name is kept.
        /// </summary>
        private void ParseDictionaryFileReference(EcEniEngineApp eniEngine, XPathNavigator profileNode, EcDeviceData deviceData, string referer, EsiReferenceList infoReferences)
        {
            var odNode = profileNode.SelectSingleNode("DictionaryFile");
            if (odNode == null)
                return;

            var filename = EcXmlUtility.FixPlatformPath(odNode.Value);

            var od = HitObjectDictionaryFileReference(eniEngine, filename, referer, infoReferences);
            
            deviceData.ObjectDictionaryReferences.Add(new EcEsiReference
                {
                    XmlNode = od == null ? null : od.OdNode,
                    Filename = filename
                });
        }

        /// <summary>
        /// An absent EdsFile attribute yields an empty string, and then nothing is recorded.
        /// </summary>
        private void ParseEdsFileReference(EcEniEngineApp eniEngine, XPathNavigator coeNode, EcDeviceData deviceData, string referer, EsiReferenceList infoReferences)
        {
            var edsFile = EcXmlUtility.FixPlatformPath(coeNode.GetAttribute("EdsFile", ""));
            if (string.IsNullOrEmpty(edsFile))
                return;

            var od = HitObjectDictionaryFileReference(eniEngine, edsFile, referer, infoReferences, isEds: true);

            // As with dictionary files, a failed EDS load still records the file name with a null
            // dictionary.
            deviceData.ObjectDictionaryReferences.Add(new EcEsiReference
                {
                    EdsOd = od == null ? null : od.Od,
                    Filename = edsFile
                });
        }

        /// <summary>
        /// Same pattern as ParseDictionaryFileReference, but for DiagFile and the diagnostic schema
        /// sets.
        /// </summary>
        private void ParseDiagFileReference(EcEniEngineApp eniEngine, XPathNavigator profileNode, EcDeviceData deviceData, string referer, EsiReferenceList infoReferences)
        {
            var diagFileNode = profileNode.SelectSingleNode("DiagFile");
            if (diagFileNode == null)
                return;

            var filename = EcXmlUtility.FixPlatformPath(diagFileNode.Value);

            deviceData.DiagFileReferences.Add(new EcEsiReference
                {
                    XmlNode = HitDiagFileReference(eniEngine, filename, referer, infoReferences),
                    Filename = filename
                });
        }

        /// <summary>
        /// For each Module child, adds the dictionary and diagnostic files of its Profile and the
        /// EDS file of its Mailbox/CoE element to deviceData, resolving names relative to referer.
        /// </summary>
        private void ResolveAllModulesFileReferences(EcEniEngineApp eniEngine, EcDeviceData deviceData, XPathNavigator modulesNode, string referer, EsiReferenceList infoReferences)
        {
            var moduleNodesIt = modulesNode.Select("Module");
            while (moduleNodesIt.MoveNext())
            {
                if (moduleNodesIt.Current == null) continue;

                // file reference inside profile
                var profileNode = moduleNodesIt.Current.SelectSingleNode("Profile");
                if (profileNode != null)
                {
                    ParseDictionaryFileReference(eniEngine, profileNode, deviceData, referer, infoReferences);
                    ParseDiagFileReference(eniEngine, profileNode, deviceData, referer, infoReferences);
                }

                // file reference inside mailbox
                if (moduleNodesIt.Current.SelectSingleNode("Mailbox/CoE") != null)
                    ParseEdsFileReference(eniEngine, moduleNodesIt.Current.SelectSingleNode("Mailbox/CoE"), deviceData, referer, infoReferences);
            }
        }

        /// <summary>
        /// Loads an object dictionary by name, from OdNodes when present. EDS names go through
        /// EcInfoEdsParser; other names are read as XML Dictionary documents against the dictionary
        /// schema sets. A stream in infoReferences replaces opening the file. Only successful loads
        /// are cached, so a failed name is tried again on the next call.
        /// </summary>
        private OdCacheEntry HitObjectDictionaryFileReference(EcEniEngineApp eniEngine, string reference, string referer, EsiReferenceList infoReferences, bool isEds = false)
        {
            if (reference == null)
                return null;

            OdCacheEntry od;
            // The key is only the name, so an EDS file and an XML dictionary with the same name
            // would share one entry.
            if (_nodeCache.OdNodes.ContainsKey(reference))
            {
                od = _nodeCache.OdNodes[reference];
            }
            else
            {
                if (infoReferences != null && infoReferences.ContainsKey(reference))
                {
                    if (isEds)
                    {
                        var infoOd = EcInfoEdsParser.ReadEdsFile(eniEngine, infoReferences[reference], referer);
                        if (infoOd == null)
                            return null;
                        od = new OdCacheEntry(infoOd);
                    }
                    else
                    {
                        var dictNode = ReadInfoReferenceFile(eniEngine, infoReferences[reference], referer, ESchemaType.EObjectDictionary, "Dictionary");
                        if (dictNode == null)
                            return null;
                        od = new OdCacheEntry(dictNode);
                    }
                }
                else if (isEds)
                {
                    var infoOd = EcInfoEdsParser.ReadEdsFile(eniEngine, reference, referer);
                    if (infoOd == null)
                        return null;
                    od = new OdCacheEntry(infoOd);
                }
                else
                {
                    var dictNode = ReadInfoReferenceFile(eniEngine, reference, referer, ESchemaType.EObjectDictionary, "Dictionary");
                    if (dictNode == null)
                        return null;
                    od = new OdCacheEntry(dictNode);
                }
                _nodeCache.OdNodes.Add(reference, od);
            }
            return od;
        }

        /// <summary>
        /// Reads the Modules element that sits inside the ESI file itself, starting at the reader's
        /// current position, and caches it under the ESI file name; on a cache hit the reader is
        /// left where it is.
        /// </summary>
        private XPathNavigator HitModules(EcEniEngineApp eniEngine, EcDeviceData deviceData, string filename, XmlReader xmlReader, EsiReferenceList infoReferences)
        {
            if (filename == null)
                return null;

            XPathNavigator interfaceNode;
            if (_nodeCache.ModuleNodes.ContainsKey(filename))
            {
                interfaceNode = _nodeCache.ModuleNodes[filename];
            }
            else
            {
                // Copies the Modules subtree out of the outer reader into its own document, which
                // stays usable after the outer reader is closed.
                var doc = new XPathDocument(xmlReader.ReadSubtree());
                interfaceNode = doc.CreateNavigator();
                // References inside these modules are resolved relative to the ESI file.
                interfaceNode = interfaceNode.SelectSingleNode("Modules");

                // resolve all module references
                ResolveAllModulesFileReferences(eniEngine, deviceData, interfaceNode, filename, infoReferences);
                
                _nodeCache.ModuleNodes.Add(filename, interfaceNode);
            }
            return interfaceNode;
        }

        /// <summary>
        /// Same lookup and caching pattern as HitInfoReference, for DiagMessages documents checked
        /// against the diagnostic schema sets.
        /// </summary>
        private XPathNavigator HitDiagFileReference(EcEniEngineApp eniEngine, string reference, string referer, EsiReferenceList infoReferences)
        {
            if (reference == null)
                return null;

            XPathNavigator diagFileNode;
            if (_nodeCache.DiagFileNodes.ContainsKey(reference))
            {
                diagFileNode = _nodeCache.DiagFileNodes[reference];
            }
            else
            {
                if (infoReferences != null && infoReferences.ContainsKey(reference))
                {
                    var d = ReadInfoReferenceFile(eniEngine, infoReferences[reference], referer, ESchemaType.EDiag, "DiagMessages");
                    if (d == null)
                        return null;
                    diagFileNode = d;
                }
                else
                {
                    var d = ReadInfoReferenceFile(eniEngine, reference, referer, ESchemaType.EDiag, "DiagMessages");
                    if (d == null)
                        return null;
                    diagFileNode = d;
                }
                
                _nodeCache.DiagFileNodes.Add(reference, diagFileNode);
            }
            return diagFileNode;
        }
        
        /// <summary>
        /// Opens the ESI file by name and reads one device; any failure, including a missing file,
        /// is reported as an error through eniEngine, so eniEngine must not be null here.
        /// </summary>
        private EcDeviceData ReadDevice(EcEniEngineApp eniEngine, string filename, uint deviceIdx)
        {
            Stream stream = null;
            try
            {
                stream = IoManager.GetReadEsiStream(filename);
                if (stream == null)
                    throw new FileNotFoundException();

                return ReadDevice(eniEngine, stream, filename, deviceIdx);
            }
            catch (Exception e)
            {
                eniEngine.Notify(EcEniEngineCode.EErrReadingEsiFileFailed, e.Message);
            }
            finally
            {
                IoManager.ReleaseStream(stream);
            }
            return null;
        }

        /// <summary>
        /// Scans the whole file once. Every InfoReference and every Modules element at depth 2 adds
        /// a module reference; of the Device elements at depth 3, only the one whose zero-based
        /// position equals deviceIdx is copied and resolved. Example: deviceIdx 2 takes the third
        /// such Device and only counts the first two.
        /// </summary>
        internal EcDeviceData ReadDevice(EcEniEngineApp eniEngine, Stream stream, string filename, uint deviceIdx,
                                         EsiReferenceList infoReferences = null)
        {
            if (_schemas.Count == 0)
                return null;

            XmlReader xmlReader = null;
            uint currentDeviceIdx = 0;

            var deviceData = new EcDeviceData();

            var readerSettings = new XmlReaderSettings
                {
                    ValidationType = ValidationType.None,
                    IgnoreWhitespace = true,
                    IgnoreComments = true
                };

            _schemaErrorHandler.Clear();

            // Only config sets count here; when none was loaded the loop never runs and the method
            // returns null.
            var schemas = Instance.GetSchema(ESchemaType.EConfig);
            foreach (var thisSchemaSet in schemas)
            {
                // Sets accumulate on the shared settings object, so each attempt carries every set
                // tried so far.
                readerSettings.Schemas.Add(thisSchemaSet);

                try
                {
                    xmlReader = XmlReader.Create(stream, readerSettings);
                    // get all device descriptions
                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            // The node after an InfoReference start tag is its text, which holds
                            // the referenced file name.
                            if (xmlReader.Name.Equals("InfoReference"))
                            {
                                // resolve Info file references
                                xmlReader.Read(); // read whole Value element
                                var value = EcXmlUtility.FixPlatformPath(xmlReader.Value);

                                var infoRef = new EcEsiReference
                                    {
                                        XmlNode = HitInfoReference(eniEngine, deviceData, value, filename, infoReferences),
                                        Filename = value
                                    };
                                deviceData.ModulesReferences.Add(infoRef);
                            }
                            else if (xmlReader.Depth == 3 && xmlReader.Name.Equals("Device")) // Device node
                            {
                                if (deviceIdx == currentDeviceIdx)
                                {
                                    // The selected device is copied into its own document so
                                    // deviceData can keep it after the reader is closed.
                                    var deviceDoc = new XPathDocument(xmlReader.ReadSubtree());
                                    deviceData.DeviceNode = deviceDoc.CreateNavigator().SelectSingleNode("Device");

                                    // Device-level references resolve relative to this ESI file,
                                    // like the module references.
                                    var profileNode = deviceData.DeviceNode.SelectSingleNode("Profile");
                                    if (profileNode != null)
                                    {
                                        ParseDictionaryFileReference(eniEngine, profileNode, deviceData, filename, infoReferences);
                                        ParseDiagFileReference(eniEngine, profileNode, deviceData, filename, infoReferences);
                                    }

                                    var eds = deviceData.DeviceNode.SelectSingleNode("Mailbox/CoE");
                                    if (eds != null)
                                        ParseEdsFileReference(eniEngine, eds, deviceData, filename, infoReferences);
                                }
                                // Counted whether or not this device was selected, so the index
                                // matches the element order in the file.
                                currentDeviceIdx++;
                            } // Modules tag is inside this file
                            else if (xmlReader.Depth == 2 && xmlReader.Name.Equals("Modules"))
                            {
                                // Only the name part is recorded, while the full path serves as
                                // the ModuleNodes key.
                                var filenameOnly = Path.GetFileName(filename);
                                var modRef = new EcEsiReference
                                    {
                                        XmlNode = HitModules(eniEngine, deviceData, filename, xmlReader, infoReferences),
                                        Filename = filenameOnly
                                    };
                                deviceData.ModulesReferences.Add(modRef);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // No line information is taken from the reader here, so zeros are recorded.
                    int lineNumber = 0, linePosition = 0;
                    _schemaErrorHandler.Add(lineNumber, linePosition, e);

                    // Same retry rule as in ReadInfoReferenceFile: only validation errors before
                    // the last set lead to another attempt.
                    if (thisSchemaSet != schemas[schemas.Length - 1] && e is XmlSchemaValidationException)
                        continue;

                    _schemaErrorHandler.Get(out lineNumber, out linePosition, out e);
                    eniEngine.Notify(EcEniEngineCode.EErrReadingEsiFileFailed, e.Message);
                }
                finally
                {
                    // The reader is closed and the stream rewound after every attempt, so a retry
                    // starts reading from the beginning.
                    if (xmlReader != null)
                        xmlReader.Close();
                    // reset stream position for next try
                    stream.Position = 0;
                }
                // Returned after the first attempt that is not retried, even one that reported an
                // error, so callers may get partly filled data.
                return deviceData;
            }
            return null;
        }

        /// <summary>
        /// Joins each device row with its hide-type rows: the vendor comes from the hiding device,
        /// product code and revision from the hide entry; repeated triples collapse in the set.
        /// </summary>
        private void BuildHiddenDevMap()
        {
            HiddenDevMap = new HashSet<HiddenDevMapElem>(Instance.Devices.Device.Cast<EcEsiCacheDb.DeviceRow>().Join(
                Instance.Devices.HideType.Cast<EcEsiCacheDb.HideTypeRow>(),
                dev => dev.DeviceId,
                hideDevJoin => hideDevJoin.DeviceId,
                (dev, hideDevJoin) => new HiddenDevMapElem(dev.VendorId, hideDevJoin.ProductCode, hideDevJoin.RevisionNo)));
        }

        /// <summary>
        /// Cache handling used internally by the EC ENI Engine
        /// </summary>
        public bool LoadCache(EcEniEngineApp eniEngine, string esiLanguageTag = "1033", bool tryOnly = false)
        {
            // Returns false only when tryOnly is set and the stored table is missing or stale;
            // every other path returns true, including after a reported error. Without schemas
            // nothing is loaded.
            if (_schemas.Count == 0)
                return true;

            Stream s = null;
            try
            {
                s = OpenCacheStream();
                if (s == null)
                {
                    // tryOnly lets a caller check for a usable stored table without triggering a
                    // rebuild.
                    if (tryOnly)
                        return false;
                    BuildCache(eniEngine, esiLanguageTag);
                }
                else
                {
                    Devices = new EcEsiCacheDb();
                    bool needsRebuild = false;
                    try
                    {
                        // A failed read, a missing Version row or a different version all mark the
                        // table for rebuild.
                        Devices.ReadXml(s);
                        var version = Instance.Devices.General.Cast<EcEsiCacheDb.GeneralRow>().Where(
                            general => general.Key.Equals("Version")).Select(general => general.Value).FirstOrDefault();
                        if (version == null || !version.Equals(CacheVersion))
                            needsRebuild = true;
                    }
                    catch (Exception)
                    {
                        needsRebuild = true;
                    }

                    if (needsRebuild)
                    {
                        if (tryOnly)
                            return false;
                        // The read stream is closed before BuildCache opens its write stream.
                        s.Close();
                        BuildCache(eniEngine, esiLanguageTag);
                    }
                }
                // Runs after a load or a rebuild that did not throw, so the hidden map reflects
                // the current Devices.
                BuildHiddenDevMap();
            }
            catch (Exception e)
            {
                // Any exception, including one from BuildCache, is reported, and the method still
                // returns true.
                eniEngine.Notify(EcEniEngineCode.EErrLoadingEsiFileCacheFailed, e.Message);
            }
            finally
            {
                IoManager.ReleaseStream(s);
            }
            return true;
        }

        /// <summary>
        /// Creates the placeholder group row for a vendor once; unlike real groups, it gets no
        /// image row.
        /// </summary>
        private void AddUnknownGroup(uint vendorId)
        {
            if (Devices.ContainsGroup(UnknownGroupId, vendorId))
                return;

            var groupRow = Devices.NewGroupRow();
            groupRow.GroupId = UnknownGroupId;
            groupRow.VendorId = vendorId;
            groupRow.Description = "Unknown Group";
            Devices.AddGroupRow(groupRow);
        }

        /// <summary>
        /// Parse ESI files
        /// </summary>
        public EcEsiFile ParseEsiFile(EcEniEngineApp eniEngine, string esiName, string esiLanguageTag = "1033", EcEsiManagerEsiReferenceHandler esiReferenceHandler = null, bool ignoreEsiSchema = false)
        {
            // A null language tag stops the call before any stream is opened.
            if (EcResources.Logger.InternalError.Assert(esiLanguageTag != null, "ParseEsiFile: esiLanguageTag is null!"))
                return null;

            // get ESI file with matching reference
            var stream = IoManager.GetReadEsiStream(esiName);
            if (stream == null)
                return null;
            var res = ParseEsiFile(eniEngine, stream, esiName, esiLanguageTag, esiReferenceHandler, ignoreEsiSchema);
            // The stream overload catches its own exceptions, so the release here is reached after
            // a failed parse too.
            IoManager.ReleaseStream(stream);
            return res;
        }

        /// <summary>
        /// Parse ESI files, no cache, always reloaded
        /// </summary>
        public EcEsiFile ParseEsiFile(EcEniEngineApp eniEngine, Stream stream, string esiName, string esiLanguageTag = "1033", EcEsiManagerEsiReferenceHandler esiReferenceHandler = null, bool ignoreEsiSchema = false)
        {
            if (EcResources.Logger.InternalError.Assert(esiLanguageTag != null, "ParseEsiFile: esiLanguageTag is null!"))
                return null;

            try
            {
                // The EcEsiFile object is built once and handed to every attempt, so all parses
                // fill the same result.
                var s = new EcEsiFile(eniEngine, esiName, esiLanguageTag, esiReferenceHandler);
                if (ignoreEsiSchema)
                {
                    bool ok;
                    // Schema checks off: one parse without a schema set, flagged as the last
                    // attempt.
                    s.Parse(null, stream, true, out ok);
                    return s;
                }

                var schemas = GetSchema(ESchemaType.EDefault);
                foreach (var thisSchemaSet in schemas)
                {
                    bool ok;
                    // The third argument tells Parse whether this set is the last one. The loop
                    // goes on to the next set while ok is true and stops at the first false; with
                    // no sets the object is returned without any parse.
                    s.Parse(thisSchemaSet, stream, thisSchemaSet == schemas[schemas.Length - 1], out ok);
                    if (!ok)
                        break;
                }
                return s;
            }
            catch (Exception e)
            {
                // Any exception is logged and reported as a warning, and the caller gets null.
                EcResources.Logger.LogManager.GlobalLogger.LogException("EcEsiManager.ParseEsiFile('" + esiName + "')", e);
                eniEngine.Notify(EcEniEngineCode.EWrnParsingEsiFileFailed, esiName, "");
            }
            return null;
        }

        /// <summary>
        /// Builds a fingerprint of the ESI set: assembly version, language tag and the MD5 of each
        /// file's content in set order, joined by semicolons and hashed once more. Example with two
        /// files: "V;1033;H1;H2;" is hashed. Returns an empty string when the set or any file
        /// cannot be opened.
        /// </summary>
        private string BuildDirectoryHash(string esiLanguageTag = "1033")
        {
            var esiSet = IoManager.GetEsiSet();
            if (esiSet == null)
                return "";

            using (var md5 = MD5.Create())
            {
                var hashString = EcEniEngineDefaults.AssemblyVersionString + ";" + esiLanguageTag + ";";
                foreach (var esi in esiSet)
                {
                    var stream = IoManager.GetReadEsiStream(esi);
                    if (stream == null)
                        return "";
                    // ComputeHash starts over on each call, so one MD5 object serves every file
                    // and the final string.
                    var hash = md5.ComputeHash(stream);
                    hashString += EcTypeConverter.ConvertByteArrayToString(hash);
                    hashString += ";";
                    IoManager.ReleaseStream(stream);
                }
                return EcTypeConverter.ConvertByteArrayToString(md5.ComputeHash(Encoding.UTF8.GetBytes(hashString)));
            }
        }

        /// <summary>
        /// Return null if Hash was not evaluated
        /// </summary>
        public bool? WasCacheChanged(string esiLanguageTag = "1033")
        {
            // Compared with the Hash row written by BuildCache, which uses this same function.
            var hash = BuildDirectoryHash(esiLanguageTag);
            if (hash.Length == 0)
                return null;
            var s = Instance.Devices.General.Cast<EcEsiCacheDb.GeneralRow>().Where(
                general => general.Key.Equals("Hash")).Select(general => general.Value).FirstOrDefault();
            // Null when no Hash row exists; otherwise true exactly when the stored and current
            // fingerprints differ.
            return s == null ? (bool?) null : !s.Equals(hash);
        }

        /// <summary>
        /// Discards the current table, refills it from every accepted ESI file, processes
        /// sub-devices, clears the node caches and writes the result.
        /// </summary>
        public void BuildCache(EcEniEngineApp eniEngine, string esiLanguageTag, EcEsiManagerEsiReferenceHandler esiReferenceHandler = null)
        {
            if (EcResources.Logger.InternalError.Assert(esiLanguageTag != null, "BuildCache: esiLanguageTag is null!"))
                return;

            Devices = new EcEsiCacheDb();
            Devices.AddGeneralRow("Version", CacheVersion);
            // Stored before the files are read; an unavailable set stores an empty hash, which
            // WasCacheChanged later compares against.
            Devices.AddGeneralRow("Hash", BuildDirectoryHash(esiLanguageTag));

            var esiSet = IoManager.GetEsiSet();
            // Without a file set, the table holding only Version and Hash stays in Devices and is
            // not written.
            if (esiSet == null)
            {
                eniEngine.Notify(EcEniEngineCode.EErrReadingEsiDirectoryFailed);
                return;
            }

            // The bar is sized by every file in the set, though only files accepted by the filter
            // update it.
            using (var progressBar = EcProgressBar.Create(esiSet.Count))
            {
                foreach (var esi in esiSet)
                {
                    if (EcEsiManager.IsEsiFileFromEsiSet(esi, true))
                    {
                        // A failing file is logged and reported, and the loop goes on with the
                        // next file.
                        try
                        {
                            CacheProcessEsi(eniEngine, esi, esiLanguageTag, esiReferenceHandler);
                        }
                        catch (Exception e)
                        {
                            EcResources.Logger.LogManager.GlobalLogger.LogException("EcEsiManager.BuildCache('" + esi + "')", e);
                            eniEngine.Notify(EcEniEngineCode.EWrnParsingEsiFileFailed, esi, "");
                        }

                        // A false Update ends the build at once: sub-devices are not processed,
                        // node caches are kept, nothing is written, and Devices stays partly
                        // filled.
                        if (!progressBar.Update())
                            return;
                    }
                }
            }

            // update sub device references
            EcEsiSubDeviceManager subDevManager = new EcEsiSubDeviceManager();
            // Runs once every file's devices are in the table.
            subDevManager.ProcessSubDevices();

            // Nodes loaded before the rebuild are dropped, so later HitDevice calls read the files
            // again.
            _nodeCache.Reset();

            // Without a write stream the new table lives only in memory.
            var stream = IoManager.GetWriteEsiCacheStream();
            if (stream == null)
                return;
            Devices.WriteXml(stream);
            IoManager.ReleaseStream(stream);
        }

        /// <summary>
        /// Returns cached data for a file and device index or reads it; a null result is not
        /// cached, so a failed read is tried again on the next call.
        /// </summary>
        public EcDeviceData HitDevice(EcEniEngineApp eniEngine, string fileName, uint deviceIdx)
        {
            var key = new EcDeviceKey(fileName, deviceIdx);
            EcDeviceData deviceData;
            if (_nodeCache.DeviceNodes.ContainsKey(key))
            {
                deviceData = _nodeCache.DeviceNodes[key];
            }
            else
            {
                deviceData = ReadDevice(eniEngine, fileName, deviceIdx);
                if (deviceData != null)
                    _nodeCache.DeviceNodes.Add(key, deviceData);
            }
            return deviceData;
        }

        public EcEsiCacheDb.DeviceRow FindFirstDevice(uint vendorId, uint productCode, uint revisionNo)
        {
            // Without a table the call reports the problem and returns null.
            if (EcResources.Logger.InternalError.Assert(Devices != null, "FindFirstDevice: Devices is null!"))
                return null;

            // CacheProcessEsi relies on this lookup to spot a triple that is already cached,
            // whether from another file or earlier in the same file.
            return Devices.FindByVendorIdProductCodeRevisionNo(vendorId, productCode, revisionNo);
        }
    }
}
