/*
 * Wraps the process-wide ESI cache (EcEsiCache.Instance) for one EcEniEngineApp. Loading, building
 * and parsing calls are forwarded to that singleton together with the stored engine. The query
 * methods run LINQ joins over the cached vendor, device, file, group, image and reference tables
 * and turn rows into the nested Vendor, Device, DeviceGroup and EsiFile objects, which keep a back
 * reference to the manager and load their file, vendor, group and image lazily through it. Imports
 * go through AddEsiWithReferences, which copies files via the I/O manager, rebuilds the cache and
 * gathers per-file problems reported to a reference handler into an AddEsiResult. Most queries
 * return null while the cache has no device table, so LoadCache or BuildCache must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlTypes;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    /// Instances come only from Create, since the constructor is private. All instances share one
    /// cache, because every data property and cache call goes to EcEsiCache.Instance.
    /// </summary>
    public class EcEsiManager
    {
        /// <summary>
        /// Read on each access from EcEniFile.GlobalIoManager, so every manager uses the same I/O
        /// backend for adding, deleting, finding and exporting files.
        /// </summary>
        public IEcDataIo IoManager
        {
            get { return EcEniFile.GlobalIoManager; }
        }

        /// <summary>
        /// True as soon as the shared cache holds a device database, even if that database has no
        /// rows.
        /// </summary>
        public bool IsAnyDeviceAvailable
        {
            get { return Devices != null; }
        }

        /// <summary>
        /// Null until a cache has been loaded or built; this is the condition most queries check
        /// before touching any table.
        /// </summary>
        public EcEsiCacheDb Devices
        {
            get { return EcEsiCache.Instance.Devices; }
        }

        /// <summary>
        /// Keys of vendor id, product code and revision that FilterDevices leaves out unless hidden
        /// devices are requested.
        /// </summary>
        internal HashSet<EcEsiCache.HiddenDevMapElem> HiddenDevMap
        {
            get { return EcEsiCache.Instance.HiddenDevMap; }
        }

        /// <summary>
        /// The only per-instance state. It is handed to every cache call and used to post warnings
        /// through Notify.
        /// </summary>
        private readonly EcEniEngineApp _eniEngine;

        /// <summary>
        /// Wildcard vendor id: GetEsiFilesByVendorId and CheckVendor accept every vendor when given
        /// this value.
        /// </summary>
        public const uint AllVendorsId = 0xffffffff;

        private EcEsiManager(EcEniEngineApp eniEngine)
        {
            if (Logger.InternalError.AssertArgument(eniEngine != null, "EcEsiManager: eniEngine is null!"))
            {
                return;
            }

            _eniEngine = eniEngine;
        }

        /// <summary>
        /// Returns null instead of a manager when the argument check on eniEngine reports a
        /// failure.
        /// </summary>
        public static EcEsiManager Create(EcEniEngineApp eniEngine)
        {
            if (Logger.InternalError.AssertArgument(eniEngine != null, "EcEsiManager: eniEngine is null!"))
            {
                return null;
            }

            return new EcEsiManager(eniEngine);
        }

        /// <summary>
        /// Forwards to the shared cache with this manager's engine and returns the cache's result;
        /// the language tag and tryOnly are passed through unchanged.
        /// </summary>
        public bool LoadCache(string esiLanguageTag = "1033", bool tryOnly = false)
        {
            return EcEsiCache.Instance.LoadCache(_eniEngine, esiLanguageTag, tryOnly);
        }

        /// <summary>
        /// Rebuilds the shared cache. The optional handler is handed to the cache for the rebuild;
        /// AddEsiWithReferences passes one to collect reference, invalid-file and duplicate-device
        /// results.
        /// </summary>
        public void BuildCache(string esiLanguageTag = "1033", EcEsiManagerEsiReferenceHandler esiReferenceHandler = null )
        {
            EcEsiCache.Instance.BuildCache(_eniEngine, esiLanguageTag, esiReferenceHandler);
        }

        public bool? WasCacheChanged(string esiLanguageTag = "1033")
        {
            return EcEsiCache.Instance.WasCacheChanged( esiLanguageTag );
        }

        /// <summary>
        /// Parses one ESI by name through the shared cache; ignoreEsiSchema and the handler are
        /// handed on as given.
        /// </summary>
        public EcEsiFile ParseEsiFile(string esiName, string esiLanguageTag = "1033", 
            EcEsiManagerEsiReferenceHandler esiReferenceHandler = null, bool ignoreEsiSchema = false)
        {
            return EcEsiCache.Instance.ParseEsiFile(_eniEngine, esiName, esiLanguageTag, esiReferenceHandler, ignoreEsiSchema);
        }

        /// <summary>
        /// Reads device number deviceIdx of the named ESI from an already open stream via the
        /// shared cache.
        /// </summary>
        internal EcDeviceData ReadEsiDevice(Stream stream, string esiName, uint deviceIdx, 
            EsiReferenceList infoReferences)
        {
            return EcEsiCache.Instance.ReadDevice(_eniEngine, stream, esiName, deviceIdx, infoReferences);
        }

        public EcEsiFile ParseEsiFile(Stream stream, string esiName, string esiLanguageTag = "1033",
            EcEsiManagerEsiReferenceHandler esiReferenceHandler = null, bool ignoreEsiSchema = false)
        {
            return EcEsiCache.Instance.ParseEsiFile(_eniEngine, stream, esiName, esiLanguageTag, esiReferenceHandler, ignoreEsiSchema);
        }

        /// <summary>
        /// Returns the first cached row that matches all three identifiers, or null. GetSlaveType
        /// and GetDevice build on it.
        /// </summary>
        internal EcEsiCacheDb.DeviceRow FindFirstDevice(uint vendorId, uint productCode, uint revisionNo)
        {
            return EcEsiCache.Instance.FindFirstDevice(vendorId, productCode, revisionNo);
        }

        /// <summary>
        /// Loads device number deviceIdx from the named file; the reference getters further down
        /// always use index 0.
        /// </summary>
        public EcDeviceData HitDevice(string fileName, uint deviceIdx)
        {
            return EcEsiCache.Instance.HitDevice(_eniEngine, fileName, deviceIdx);
        }

        //
        // Query interface
        //

        public string FindEsiFileNameByFileId(int fileId)
        {
            // When the assertion call reports a missing device table, the method returns null.
            // Otherwise the file table is scanned and the first name with this id comes back, or
            // null if no row has it.
            if (Logger.InternalError.Assert(Devices != null, "FindEsiFileNameByFileId: Devices is null!"))
            {
                return null;
            }

            return Devices.File.Cast<EcEsiCacheDb.FileRow>()
                .Where(file => file.FileId == fileId)
                .Select(file => file.FileName)
                .FirstOrDefault();
        }

        /// <summary>
        /// Yields the Name of the first cached device with exactly these identifiers, or null if
        /// there is none.
        /// </summary>
        public string GetSlaveType(uint vendorId, uint productCode, uint revisionNo)
        {
            var dev = FindFirstDevice( vendorId, productCode, revisionNo);
            if (dev == null)
            {
                return null;
            }

            return dev.Name;
        }

        /// <summary>
        /// With vendorId null, every vendor row is returned; with a value, only rows carrying that
        /// id. Results are sorted by vendor name.
        /// </summary>
        public Vendor[] GetAllVendors(uint? vendorId = null)
        {
            if (Logger.InternalError.Assert(Devices != null, "GetAllVendors: Devices is null!"
                ))
            {
                return null;
            }

            return
                Devices.Vendor.Cast<EcEsiCacheDb.VendorRow>()
                    .Where(vendorRow => !vendorId.HasValue || vendorRow.VendorId == vendorId)
                    .OrderBy(vendorRow => vendorRow.VendorName)
                    .Select(vendorRow => CreateVendor(vendorRow))
                    .ToArray();
        }

        /// <summary>
        /// Groups are matched on vendor id alone and come back in table order.
        /// </summary>
        public DeviceGroup[] GetDeviceGroupsOfVendor(uint vendorId)
        {
            if (Logger.InternalError.Assert(Devices != null, "GetDeviceGroupsOfVendor: Devices is null!"))
            {
                return null;
            }

            return
                Devices.Group
                    .Cast<EcEsiCacheDb.GroupRow>()
                    .Where(groupRow => groupRow.VendorId == vendorId)
                    .Select(groupRow => CreateDeviceGroup(groupRow))
                    .ToArray();
        }

        /// <summary>
        /// Returns the stored bytes of the image row with this id, or null when no row matches. The
        /// lazy ImageData properties of the helper classes all call this.
        /// </summary>
        public byte[] GetImageData( int imageId )
        {
            if (Logger.InternalError.Assert(Devices != null, "GetImageData: Devices is null!"))
            {
                return null;
            }

            return
                Devices.Image
                    .FirstOrDefault( (r) => r.ImageId == imageId)
                    ?.ImageData;
        }

        /// <summary>
        /// Converts the matching file row through CreateEsiFile, or returns null when no row has
        /// this id. Device.File loads through here.
        /// </summary>
        public EsiFile GetFileById(int fileId)
        {
            if (Logger.InternalError.Assert(Devices != null, "GetVendorById: Devices is null!"))
            {
                return null;
            }

            var fileRow = Devices.File.FirstOrDefault((r) => r.FileId == fileId);
            if (fileRow == null)
            {
                return null;
            }

            return CreateEsiFile(fileRow);
        }

        /// <summary>
        /// Backs Device.Vendor; returns null when the vendor id has no row.
        /// </summary>
        public Vendor GetVendorById(uint vendorId)
        {
            if (Logger.InternalError.Assert(Devices != null, "GetVendorById: Devices is null!"))
            {
                return null;
            }

            var vendor = Devices.Vendor.FirstOrDefault((r) => r.VendorId == vendorId);
            if (vendor == null)
            {
                return null;
            }

            return CreateVendor(vendor);
        }

        /// <summary>
        /// Both the vendor id and the group id must match. Group ids are compared with
        /// string.Equals, so case matters.
        /// </summary>
        public DeviceGroup GetDeviceGroupByVendorIdAndGroupId(uint vendorId, string groupId)
        {
            if (Logger.InternalError.Assert(Devices != null, "GetDeviceGroupByVendorIdAndGroupId: Devices is null!"))
            {
                return null;
            }

            var group = Devices.Group.FirstOrDefault((r) =>(r.VendorId == vendorId) && (r.GroupId.Equals(groupId)));
            if (group == null)
            {
                return null;
            }

            return CreateDeviceGroup(group);
        }

        /// <summary>
        /// The inner join keeps only devices whose vendor id appears in the vendor table, so a
        /// device without a vendor row is left out. Rows are materialized with ToList before Device
        /// objects are built.
        /// </summary>
        public Device[] GetAllDevices()
        {
            if (Logger.InternalError.Assert(Devices != null, "GetAllDevices: Devices is null!"))
            {
                return null;
            }

            return
                Devices.Vendor.Cast<EcEsiCacheDb.VendorRow>().Join(
                    from device in Devices.Device.Cast<EcEsiCacheDb.DeviceRow>()
                    select device,
                    vendorRow => vendorRow.VendorId,
                    deviceRow => deviceRow.VendorId,
                    (vendorRow, deviceRow) => deviceRow)
                    .ToList()
                    .Select(device => CreateDevice(device))
                    .ToArray();
        }

        public Device[] GetDevicesByVendorId(uint vendorId)
        {
            return GetDevices(vendorId, null, null);
        }

        /// <summary>
        /// productCode and revisionNo act as wildcards when null. For example, GetDevices(v, p,
        /// null) returns every revision of product p from vendor v, and GetDevicesByVendorId passes
        /// null for both.
        /// </summary>
        public Device[] GetDevices(uint vendorId, uint? productCode, uint? revisionNo)
        {
            if (Logger.InternalError.Assert(Devices != null, "GetDevices: Devices is null!"))
            {
                return null;
            }

            return
                Devices.Vendor.Cast<EcEsiCacheDb.VendorRow>().Where((vendorRow) => vendorRow.VendorId == vendorId).Join(
                Devices.Device.Cast<EcEsiCacheDb.DeviceRow>(),
                (vendorRow) => vendorRow.VendorId,
                (deviceRow) => deviceRow.VendorId,
                (vendorRow, deviceRow) => deviceRow).Where((d) => (!productCode.HasValue || productCode.Value == d.ProductCode) &&
                        (!revisionNo.HasValue || revisionNo.Value == d.RevisionNo))
                    .ToList()
                    .Select(device => CreateDevice(device))
                    .ToArray();
        }

        /// <summary>
        /// Returns one EsiFile per distinct file name that holds at least one device of the vendor,
        /// or of any vendor when AllVendorsId is given.
        /// </summary>
        public EsiFile[] GetEsiFilesByVendorId(uint vendorId)
        {
            if (Logger.InternalError.Assert(Devices != null, "GetEsiFilesByVendorId: Devices is null!"))
            {
                return null;
            }

            // Joins vendor to device to file, groups the devices by file name and keeps the first
            // device of each group; that device's FileRow is then converted. Example: a vendor
            // with three devices spread over two files yields two groups and two EsiFile entries.
            // A file holding only devices of other vendors is not listed.
            var groupedQuery =
                (from vendor in Devices.Vendor.Cast<EcEsiCacheDb.VendorRow>()
                 join device in Devices.Device.Cast<EcEsiCacheDb.DeviceRow>()
                 on vendor.VendorId equals device.VendorId
                 join file in Devices.File.Cast<EcEsiCacheDb.FileRow>()
                 on device.FileId equals file.FileId
                 where vendorId == EcEsiManager.AllVendorsId || vendor.VendorId == vendorId
                 group device by new { file = file.FileName }
                     into g
                 select g.FirstOrDefault()).AsEnumerable();

            var r = groupedQuery?.ToArray();
            if (r == null)
            {
                return null;
            }

            var list = new List<EsiFile>();

            // Null group entries, and devices without a file row, are skipped rather than
            // producing empty entries.
            foreach (var rv in r)
            {
                if ((rv != null) && (rv.FileRow != null))
                {
                    list.Add(CreateEsiFile(rv.FileRow));
                }
            }

            return list.ToArray();
        }

        //
        // Device Search
        //

        /// <summary>
        /// Delivers the devices of an ESI-file
        /// </summary>
        /// <param name="esiFileId">ESI-file identifier</param>
        /// <returns>Table of connected devices</returns>
        public Device[] GetDevicesByEsiFile(int esiFileId)
        {
            // The file's devices are grouped by vendor id, product code and revision, and only the
            // first of each group is kept. So two entries in the file with the same three
            // identifiers give one Device. Devices whose vendor has no vendor row find no join
            // partner and do not appear.
            if (Logger.InternalError.Assert(Devices != null, "GetDevicesByEsiFile: Devices is null!"))
            {
                return null;
            }

            return
                (from vendor in Devices.Vendor.Cast<EcEsiCacheDb.VendorRow>()
                 join device in Devices.Device.Cast<EcEsiCacheDb.DeviceRow>()
                 on vendor.VendorId equals device.VendorId
                 join file2 in Devices.File.Cast<EcEsiCacheDb.FileRow>()
                 on device.FileId equals file2.FileId
                 where esiFileId == file2.FileId
                 group device by new { vid = device.VendorId, pc = device.ProductCode, rn = device.RevisionNo }
                     into g
                 select g.FirstOrDefault())
                    .ToList()
                    .Select(device => CreateDevice(device))
                    .ToArray();
        }

        /// <summary>
        /// Delivers all references of an ESI-file
        /// </summary>
        /// <param name="file">ESI-file name</param>
        /// <param name="unUsedOnly">True: deliver not connected references only</param>
        /// <returns>Table of references</returns>
        public IEnumerable<string> GetReferencesByFile(string file, bool unUsedOnly = false)
        {
            // Returns null without a device table, and an empty array when no file row has exactly
            // this name.
            if (Logger.InternalError.Assert(Devices != null, "GetReferencesByFile: Devices is null!"))
            {
                return null;
            }

            var fileRow = Devices.File.Cast<EcEsiCacheDb.FileRow>().
                Where((f) => f.FileName.Equals(file)).FirstOrDefault();
            if (fileRow == null)
            {
                return new string[0];
            }

            // Lazy query. Without unUsedOnly the caller enumerates it against the cache as it is
            // at that moment. A null reference name becomes an empty string.
            IEnumerable<string> itereference = Devices.Reference
                .Cast<EcEsiCacheDb.ReferenceRow>()
                .Where(infoReference => fileRow.FileId == infoReference.FileId)
                .Select(infoReference => string.Copy(infoReference.ReferenceName ?? "")); 

            // A reference counts as unused when no other file's reference row carries the same
            // name, compared case-insensitively in the current culture. Example: file A references
            // x.xml and y.xml, and file B references X.XML; for A only y.xml is returned.
            // DeleteEsi uses this so it removes only references no other file lists.
            if (unUsedOnly)
            {
                List<string> unUsedRef = new List<string>();
                foreach (string reference in itereference.ToArray())
                {
                    // Only whether any matching row exists matters; the concatenated strings built
                    // here are never read.
                    if (!Devices.Reference
                        .Cast<EcEsiCacheDb.ReferenceRow>()
                        .Where(infoReference => !(fileRow.FileId == infoReference.FileId))
                        .Where(infoReference => String.Equals(infoReference.ReferenceName, reference, StringComparison.CurrentCultureIgnoreCase))
                        .Select(infoReference => string.Copy(string.Concat(infoReference.FileId, " -> ", infoReference.ReferenceName)))
                        .ToArray().Any())
                    {
                        unUsedRef.Add(reference);
                    }
                }
                return unUsedRef;    
            }
            else
            {
                return itereference;
            }
        }

        /// <summary>
        /// Delivers the Modular Device Profiles of an ESI-file
        /// </summary>
        /// <param name="fileName">ESI-file name</param>
        /// <returns>Table of Modular Device Profiles</returns>
        public string[] GetModuleReferencesOfDevice(string fileName)
        {
            // Loads the first device (index 0) of the file and returns the file names of its
            // module references, or null when that device cannot be loaded.
            var device = HitDevice(fileName, 0);
            if (device == null)
            {
                return null;
            }

            return
                device.ModulesReferences
                    .Select(reference => reference.Filename)
                    .ToArray();
        }

        /// <summary>
        /// Delivers the ObjectDictionary files of an ESI-file
        /// </summary>
        /// <param name="fileName">ESI-file name</param>
        /// <returns>Table of ObjectDictionary files</returns>
        public string[] GetObjectDictionaryReferencesOfDevice(string fileName)
        {
            // Same approach as the module references: first device of the file, with its object
            // dictionary file names.
            var device = HitDevice(fileName, 0);
            if (device == null)
            {
                return null;
            }

            return
                device.ObjectDictionaryReferences
                    .Select(reference => reference.Filename)
                    .ToArray();
        }

        /// <summary>
        /// Delivers the Diagnosis files of an ESI-file
        /// </summary>
        /// <param name="fileName">ESI-file name</param>
        /// <returns>Table of Diagnosis files</returns>
        public string[] GetDiagFileReferencesOfDevice(string fileName)
        {
            // Same approach again: first device of the file, with its diagnosis file names.
            var device = HitDevice(fileName, 0);
            if (device == null)
            {
                return null;
            }

            return
                device.DiagFileReferences
                    .Select(reference => reference.Filename)
                    .ToArray();
        }

        //
        // Private helpers
        //

        public Device GetDevice(uint vendorId, uint productCode, uint revisionNo)
        {
            // Combines FindFirstDevice with CreateDevice and returns null when no cached row
            // matches.
            var dev = FindFirstDevice(vendorId, productCode, revisionNo);
            if (dev == null)
            {
                return null;
            }

            return CreateDevice(dev);
        }

        /// <summary>
        /// Copies the row's columns into a Device that no longer depends on the row.
        /// AggregatePhysics and Url are read through the row's Is...Null checks, because a typed
        /// DataSet row throws when a null column is read directly. FileId is taken from the related
        /// file row.
        /// </summary>
        private Device CreateDevice(EcEsiCacheDb.DeviceRow device)
        {
            return new Device(this) {
                Id = device.DeviceId,
                FileId = device.FileRow.FileId,
                Name = device.Name,
                Description = device.Description,
                VendorId = device.VendorId,
                ProductCode = device.ProductCode,
                RevisionNo = device.RevisionNo,
                ImageId = device.ImageId,
                Physics = device.Physics,
                AggregatePhysics = device.IsAggregatePhysicsNull() ? null : device.AggregatePhysics,
                GroupId = device.GroupId,
                Url = device.IsUrlNull() ? null : device.Url
            };
        }

        /// <summary>
        /// Copies id, name and image id; the image bytes themselves load lazily through the
        /// manager.
        /// </summary>
        private Vendor CreateVendor(EcEsiCacheDb.VendorRow vendor)
        {
            return new Vendor(this)
            {
                Id = vendor.VendorId,
                Name = vendor.VendorName,
                ImageId = vendor.ImageId
            };
        }

        /// <summary>
        /// FileName is the part of Path after the last directory separator. For a Path of "esi" +
        /// separator + "b.xml", FileName becomes "b.xml"; a Path without a separator is used whole.
        /// </summary>
        private static EsiFile CreateEsiFile(EcEsiCacheDb.FileRow fileRow)
        {
            var esiFile = new EsiFile()
            {
                Id = fileRow.FileId,
                Path = fileRow.FileName,
                Version = fileRow.FileVersion
            };

            esiFile.FileName = esiFile.Path;
            if (esiFile.FileName.LastIndexOf(Path.DirectorySeparatorChar) != -1)
            {
                esiFile.FileName = esiFile.FileName.Substring(esiFile.FileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            }
            return esiFile;
        }

        /// <summary>
        /// The group's Description column becomes the helper's Name.
        /// </summary>
        private DeviceGroup CreateDeviceGroup(EcEsiCacheDb.GroupRow group)
        {
            return new DeviceGroup(this)
            {
                Id = group.GroupId,
                Name = group.Description,
                ImageId = group.ImageId
            };
        }

        //
        // ESI file check
        //

        public static bool IsEsiFile(string file)
        {
            // Convenience overload that discards the error text and position.
            string errmsg;
            int line, pos;
            return IsEsiFile(file, out errmsg, out line, out pos);
        }

        /// <summary>
        /// Any exception while opening or reading the file yields false, with errmsg empty and line
        /// and pos zero. Parse errors found by IsEsiStream come back through the out parameters.
        /// </summary>
        public static bool IsEsiFile(string file, out string errmsg, out int line, out int pos)
        {
            errmsg = "";
            line = 0;
            pos = 0;
            try
            {
                using (Stream stream = System.IO.File.OpenRead(file))
                {
                    return IsEsiStream(stream, out errmsg, out line, out pos);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Reads through the global I/O manager instead of the file system, and hands a non-null
        /// stream back via ReleaseStream in the finally block. fastCheck selects the line scan
        /// instead of the full XML parse; any exception gives false.
        /// </summary>
        public static bool IsEsiFileFromEsiSet(string file, bool fastCheck)
        {
            Stream stream = null;
            try
            {
                stream = EcEniFile.GlobalIoManager.GetReadEsiStream(file);
                if (stream == null)
                {
                    return false;
                }
                return fastCheck ? IsEsiStreamFast(stream) : IsEsiStream(stream);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (stream != null)
                {
                    EcEniFile.GlobalIoManager.ReleaseStream(stream);
                }
            }
            return false;
        }

        /// <summary>
        /// Scans text lines and decides on the first marker seen. An EtherCATInfo tag gives true,
        /// and an EtherCATModule or EtherCATDict tag gives false. No marker at all also gives
        /// false. No XML parsing happens, so a marker inside a comment or attribute counts too.
        /// </summary>
        private static bool IsEsiStreamFast(Stream stream)
        {
            // Reset so the scan starts at the first byte, whatever the stream's current position.
            stream.Position = 0;
            using (var reader = new StreamReader(stream, Encoding.Default))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.IndexOf("<EtherCATInfo") != -1)
                    {
                        return true;
                    }
                    if (line.IndexOf("<EtherCATModule") != -1)
                    {
                        return false;
                    }
                    if (line.IndexOf("<EtherCATDict") != -1)
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        private static bool IsEsiStream(Stream stream)
        {
            string errmsg;
            int line, pos;
            return IsEsiStream(stream, out errmsg, out line, out pos);
        }

        /// <summary>
        /// Parses the whole document. The stream is an ESI file only if the root element is named
        /// EtherCATInfo, which is tested with an XPath child step from the document root. On any
        /// exception, the message is returned, together with the line and position of the failure
        /// when the reader can supply them, and the result is false.
        /// </summary>
        private static bool IsEsiStream(Stream stream, out string errmsg, out int line, out int pos)
        {
            XmlReader reader = null;
            errmsg = "";
            line = 0;
            pos = 0;
            try
            {
                reader = XmlReader.Create(new StreamReader(stream));
                // MoveToContent skips the declaration, comments and whitespace before the root
                // element.
                reader.MoveToContent();
                return new XPathDocument(reader).CreateNavigator().SelectSingleNode("EtherCATInfo") != null;
            }
            catch (Exception e)
            {
                errmsg = e.Message;
                // reader is still null if XmlReader.Create itself failed; line and pos then stay
                // zero.
                var lineInfo = reader as IXmlLineInfo;
                if (lineInfo != null && lineInfo.HasLineInfo())
                {
                    line = lineInfo.LineNumber;
                    pos = lineInfo.LinePosition;
                }
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        //
        // Helper classes
        //

        public class Vendor
        {
            /// <summary>
            /// Back reference, used only for lazy image loading.
            /// </summary>
            private readonly EcEsiManager _ecEsiManager;
            private byte[] _imageData;

            public uint Id { get; set; }

            public string Name { get; set; }

            public int ImageId { get; set; }

            public byte[] ImageData
            {
                // The image is fetched on first access and kept. A null result is not kept, so a
                // missing image is queried again on every access.
                get { return _imageData ?? (_imageData = _ecEsiManager.GetImageData(ImageId)); }
            }

            internal Vendor(EcEsiManager ecEsiManager)
            {
                _ecEsiManager = ecEsiManager;
            }
        }

        /// <summary>
        /// Plain data holder with no link back to the manager; CreateEsiFile fills it from a file
        /// row.
        /// </summary>
        public class EsiFile
        {
            public int Id { get; set; }

            public string Path { get; set; }

            public string FileName { get; set; }

            public int? Version { get; set; }
        }

        public class Device
        {
            /// <summary>
            /// Each of the lazily loaded values below is looked up through this manager on first
            /// access and kept in its field once it is non-null.
            /// </summary>
            private readonly EcEsiManager _ecEsiManager;
            private EsiFile _file;
            private Vendor _vendor;
            private byte[] _imageData;
            private DeviceGroup _group;

            public int Id { get; set; }

            public int FileId { get; set; }

            public string Name { get; set; }

            public string Description { get; set; }

            public uint VendorId { get; set; }

            public uint ProductCode { get; set; }

            public uint RevisionNo { get; set; }

            public int ImageId { get; set; }

            public string Physics { get; set; }

            public string AggregatePhysics { get; set; }

            public string GroupId { get; set; }

            public string Url { get; set; }

            public EsiFile File
            {
                // Resolved from FileId on first access, so the cache must still hold that file row
                // at that point.
                get { return _file ?? (_file = _ecEsiManager.GetFileById(FileId)); }
            }

            public Vendor Vendor
            {
                // Resolved from VendorId; returns null if the vendor table has no such row.
                get { return _vendor ?? (_vendor = _ecEsiManager.GetVendorById(VendorId)); }
            }
            
            public byte[] ImageData
            {
                get {return _imageData ?? (_imageData = _ecEsiManager.GetImageData(ImageId)); }
            }

            public DeviceGroup Group
            {
                get
                {
                    // Looks the group up by both vendor id and GroupId, because group ids are
                    // matched only within a vendor.
                    return _group ?? (_group = _ecEsiManager.GetDeviceGroupByVendorIdAndGroupId(VendorId, GroupId));
                }
            }

            #region Essential methods

            internal Device(EcEsiManager ecEsiManager)
            {
                _ecEsiManager = ecEsiManager;
            }

            #endregion

        }

        public class DeviceGroup
        {
            private readonly EcEsiManager _ecEsiManager;
            private byte[] _imageData;

            public string Id { get; set; }

            public string Name { get; set; }

            public int ImageId { get; set; }

            public byte[] ImageData
            {
                // Same lazy pattern as Vendor.ImageData: kept once non-null, queried again while
                // null.
                get { return _imageData ?? (_imageData = _ecEsiManager.GetImageData(ImageId)); }
            }

            #region Essential methods

            internal DeviceGroup(EcEsiManager ecEsiManager)
            {
                _ecEsiManager = ecEsiManager;
            }

            #endregion
        }

        /// <summary>
        /// Collects per-file import problems, keyed by the paths given to the constructor. Each
        /// File holds a list of Entry values that pair an EType with its arguments.
        /// </summary>
        public class AddEsiResult
        {
            public List<File> Files { get; set; }

            public enum EType
            {
                ENotFound = 0,      // Failed to load ESI file (not exists or not well-formed xml)
                ERefNotFound,       // Failed to load ESI referenced file (not exists or not well-formed xml)
                EInvalid,           // Not an ESI file (wrong xml)
                EDuplicateDevice,   // Found devices which are already in cache
                ERefInvalid,        // Found invalid referenced file (wrong ESI structure)
                OldImageFile,       // Image of a device in an outdated format
                ParameterSizeNotSpecified, // Parameter of a device without a size
                NotAllImagesLoaded, // Image file of a device could not be loaded (fourth argument: its path)
            };

            /// <summary>
            /// Creates one File per input path, in input order. Duplicate paths give duplicate File
            /// objects, and Add only ever fills the first of them.
            /// </summary>
            public AddEsiResult(IEnumerable<string> files)
            {
                Files = new List<File>();
                foreach(var f in files)
                {
                    Files.Add(new File() { Name = f });
                }
            }

            /// <summary>
            /// Records a problem for fileName unless an entry with the same type and equal
            /// arguments already exists. Arguments are compared pairwise by ToString, so the int 5
            /// and the string "5" count as equal. Adding ERefNotFound with {"a.xml"} twice keeps
            /// one entry. A fileName that is not among the constructor's paths is dropped without
            /// notice.
            /// </summary>
            public void Add(string fileName, EType type, object[] argList)
            {
                foreach(var f in Files)
                {
                    if (f.Name.Equals(fileName))
                    {
                        foreach(Entry e in f.Enties)
                        {
                            if (e.Type == type &&
                                    (e.ArgList == null && argList == null ||
                                        (e.ArgList != null && argList != null &&
                                        e.ArgList.Length == argList.Length &&
                                        !e.ArgList.Where((t, i) => !t.ToString().Equals(argList[i].ToString())).Any())))
                            {
                                return;
                            }
                        }
                        f.Enties.Add(new Entry()
                        {
                            Type = type,
                            ArgList = argList
                        });
                        return;
                    }
                }
            }

            public class Entry
            {
                /// <summary>
                /// Kind of problem; the meaning of the arguments depends on it, as the handler
                /// methods below show.
                /// </summary>
                public EType Type { get; set; }
                public object[] ArgList { get; set; }
            }

            public class File
            {
                public string Name { get; set; }
                /// <summary>
                /// Starts empty in the constructor, so Add can append without a null check.
                /// </summary>
                public List<Entry> Enties { get; set; }

                public File()
                {
                    Enties = new List<Entry>();
                }
            }
        }

        //
        // Add/delete/export ESI files
        //

        public bool AddEsi(string path, string sourceRootPath)
        {
            // Exceptions from the I/O manager become an EWrnAddingEsiFileFailed notification and a
            // false result instead of propagating.
            try
            {
                return IoManager.AddEsi(path, sourceRootPath);
            }
            catch (Exception e)
            {
                _eniEngine.Notify(EcEniEngineCode.EWrnAddingEsiFileFailed, path, e.Message);
            }
            return false;
        }

        public bool AddEsiReference(string esiName, string reference)
        {
            try
            {
                // Same pattern: a failure is reported as EWrnAddingEsiReferenceFailed, with
                // reference and ESI name, and returns false.
                return IoManager.AddEsiReference(esiName, reference);
            }
            catch (Exception e)
            {
                _eniEngine.Notify(EcEniEngineCode.EWrnAddingEsiReferenceFailed, reference, esiName, e.Message);
            }
            return false;
        }

        // Handles classification of result of ESI-file import
        private class EsiReferenceHandler : EcEsiManagerEsiReferenceHandler
        {
            /// <summary>
            /// Used to copy references and to reach the engine's Notify.
            /// </summary>
            private readonly EcEsiManager _esiManager;
            /// <summary>
            /// Import paths, matched against callback file names by their part after the last
            /// separator.
            /// </summary>
            private readonly string[] _esiFiles;
            private readonly AddEsiResult _addEsiResult;

            public EsiReferenceHandler(EcEsiManager esiManager, string[] esiFiles, AddEsiResult addEsiResult)
            {
                _esiManager = esiManager;
                _esiFiles = esiFiles;
                _addEsiResult = addEsiResult;
            }

            /// <summary>
            /// Finds the import path whose bare file name equals the bare name of esiName, and
            /// copies the reference next to it through AddEsiReference. If that fails, an
            /// ERefNotFound entry with the reference name is recorded. Only the first matching path
            /// is used; if none matches, nothing happens.
            /// </summary>
            public override void OnEsiReferenceFound(string esiName, string reference)
            {
                foreach (string e in _esiFiles)
                {
                    // LastIndexOf returns -1 when there is no separator, so the +1 makes the whole
                    // string the name.
                    string fn = e.Substring(e.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    string esin = esiName.Substring(esiName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    if (fn.Equals(esin))
                    {
                        if (!_esiManager.AddEsiReference(e, reference))
                        {
                            _addEsiResult.Add(e, AddEsiResult.EType.ERefNotFound, new object[] { reference });
                        }
                        break;
                    }
                }
            }

            /// <summary>
            /// Records EInvalid with line, position and message for the first import path whose
            /// bare name matches.
            /// </summary>
            public override void OnInvalidEsiFound(string esiName, int line, int pos, string msg)
            {
                foreach (string e in _esiFiles)
                {
                    string fn = e.Substring(e.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    string esin = esiName.Substring(esiName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    if (fn.Equals(esin))
                    {
                        _addEsiResult.Add(e, AddEsiResult.EType.EInvalid, new object[] { line, pos, msg });
                        break;
                    }
                }
            }

            /// <summary>
            /// Tests each import path against both file names in turn. The entry is filed under
            /// whichever name matches first and names the other file as the partner, so a duplicate
            /// between an imported file and a file already in the cache lands on the imported one.
            /// </summary>
            public override void OnDuplicateDeviceFound(string esiName1, string esiName2, uint vendorId, 
                uint productCode, uint revisionNo, string device1, string device2)
            {
                foreach (string e in _esiFiles)
                {
                    string f = e.Substring(e.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    string esin1 = esiName1.Substring(esiName1.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    if (f.Equals(esin1))
                    {
                        _addEsiResult.Add(e, AddEsiResult.EType.EDuplicateDevice, 
                            new object[] { vendorId, productCode, revisionNo, esiName2, device1, device2 });
                        break;
                    }
                    string esin2 = esiName2.Substring(esiName2.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    if (f.Equals(esin2))
                    {
                        _addEsiResult.Add(e, AddEsiResult.EType.EDuplicateDevice,
                            new object[] { vendorId, productCode, revisionNo, esiName1, device1, device2 });
                        break;
                    }
                }
            }

            /// <summary>
            /// Duplicates inside a single imported file are not stored in the result. They are
            /// posted at once as EWrnDuplicateEsiDeviceInEsiFound with the bare file name.
            /// </summary>
            public override void OnInvalidDeviceFound(string esiName, uint vendorId, uint productCode, 
                uint revisionNo, string device1, string device2)
            {
                foreach (string e in _esiFiles)
                {
                    string f = e.Substring(e.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    string esin = esiName.Substring(esiName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    if (f.Equals(esin))
                    {
                        _esiManager._eniEngine.Notify(EcEniEngineCode.EWrnDuplicateEsiDeviceInEsiFound, Path.GetFileName(esiName),
                            vendorId, productCode, revisionNo, device1, device2);
                        break;
                    }
                }
            }

            /// <summary>
            /// Records ERefInvalid with the reference name, line, position and message for the
            /// matching import path.
            /// </summary>
            public override void OnInvalidEsiReferenceFound(string esiName, string reference, int line, int pos, string msg)
            {
                foreach (string e in _esiFiles)
                {
                    string fn = e.Substring(e.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    string esin = esiName.Substring(esiName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    if (fn.Equals(esin))
                    {
                        _addEsiResult.Add(e, AddEsiResult.EType.ERefInvalid, new object[] { reference, line, pos, msg });
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds each path first, and each failure becomes an ENotFound entry. The cache is rebuilt
        /// with an EsiReferenceHandler only when at least one file was added and skipBuildCache is
        /// false. Reference, invalid and duplicate entries reach the result only through that
        /// rebuild. Example: three paths with one missing gives add = 2, one ENotFound entry, and a
        /// BuildCache run.
        /// </summary>
        public AddEsiResult AddEsiWithReferences(string[] files, string esiLanguageTag = "1033", bool skipBuildCache = false)
        {
            AddEsiResult ar = new AddEsiResult(files);
            int add = 0;
            foreach (string f in files)
            {
                if (AddEsi(f, null))
                {
                    add++;
                }
                else
                {
                    ar.Add(f, AddEsiResult.EType.ENotFound, null);
                }
            }

            if (add <= 0 || skipBuildCache)
            {
                return ar;
            }

            BuildCache(esiLanguageTag, new EsiReferenceHandler(this, files, ar ));

            return ar;
        }

        /// <summary>
        /// After the file itself is deleted, each reference no other file lists is deleted from the
        /// directory of path. The directory part keeps its trailing separator, and a path without a
        /// separator gives an empty prefix. Any exception becomes an EWrnDeletingEsiFileFailed
        /// notification and a false result.
        /// </summary>
        public bool DeleteEsi(string path)
        {
            try
            {
                if (IoManager.DeleteEsi(path))
                {
                    foreach (string reference in GetReferencesByFile(path, true))
                    {
                        string referencePath = path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        IoManager.DeleteEsi(referencePath + reference);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                _eniEngine.Notify(EcEniEngineCode.EWrnDeletingEsiFileFailed, path, e.Message);
            }
            return false;
        }

        public string FindEsi(string path)
        {
            return IoManager.FindEsi(path);
        }

        /// <summary>
        /// Each reference of the source, used or shared alike, is exported by a recursive call from
        /// the source directory to the destination directory under the same name. True is returned
        /// once the main file is exported, whatever the reference exports return. Any exception
        /// becomes an EWrnExportingEsiFileFailed notification and false.
        /// </summary>
        public bool ExportEsi(string sourceFileName, string destFileName)
        {
            try
            {
                if (IoManager.ExportEsi(sourceFileName, destFileName))
                {
                    foreach (string reference in GetReferencesByFile(sourceFileName, false))
                    {
                        string sourcePath = sourceFileName.Substring(0, sourceFileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        string destPath = destFileName.Substring(0, destFileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        ExportEsi(sourcePath + reference, destPath + reference);
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                _eniEngine.Notify(EcEniEngineCode.EWrnExportingEsiFileFailed, sourceFileName, e.Message);
            }
            return false;
        }

        //
        // Device filter/search (scan Physics and AggregatePhysics)
        //

        private bool CheckInPhysics(EcEniPortInfo devPhysics, EcEniPortPhysics[] inFilter)
        {
            // A null inFilter fails every device. Otherwise a device passes when any listed
            // physics matches its input port.
            return (inFilter != null) && inFilter.Any(devPhysics.MatchInputPort);
        }


        private bool CheckOutPhysics(EcEniPortInfo devPhysics, EcEniPortPhysics[] outFilter)
        {
            // A null outFilter passes. Otherwise a device passes when MatchFirstOutputPort returns
            // something other than EPortUndef for at least one listed physics.
            return (outFilter == null) || outFilter.Any(p => !(devPhysics.MatchFirstOutputPort(p) == EcEniPort.EPortUndef));
        }

        private bool CheckAggregateOutPhysics(string aggregatePhysics, EcEniPortPhysics[] outFilter)
        {
            // Each character of the aggregate string is compared with the id of every filter
            // physics; a single match is enough.
            return (outFilter == null) || aggregatePhysics.Any(af => outFilter.Any(outFilterPhys => EcEniPortHelper.GetId(outFilterPhys) == af));
        }

        /// <summary>
        /// Parses the device's physics string and checks the inputs against it. Outputs are checked
        /// against the same string when there is no aggregate string, and otherwise against the
        /// aggregate string minus its first character. An empty aggregate string fails at once.
        /// Example: with a four-character aggregate string, only its last three characters are
        /// compared with the output filter.
        /// </summary>
        private bool CheckPhysics(string devPhysics, string aggregatePhysics, EcEniPortPhysics[] inFilter, EcEniPortPhysics[] outFilter)
        {
            var devPhysicsInfo = new EcEniPortInfo();
            devPhysicsInfo.Parse(devPhysics);

            bool physPass = CheckInPhysics(devPhysicsInfo, inFilter);
            if (aggregatePhysics == null)
            {
                physPass = physPass && CheckOutPhysics(devPhysicsInfo, outFilter);
            }
            else
            {
                if (aggregatePhysics.Length < 1)
                {
                    return false;
                }

                aggregatePhysics = aggregatePhysics.Substring(1);
                physPass = physPass && CheckAggregateOutPhysics(aggregatePhysics, outFilter);
            }

            return physPass;
        }

        private bool CheckVendor(uint vendorId, uint curVendorId)
        {
            // AllVendorsId accepts any device vendor; any other value must match exactly.
            return (vendorId == AllVendorsId) || (curVendorId == vendorId);
        }

        /// <summary>
        /// Treats a null source or a null search text as a match; otherwise it performs a substring
        /// search with the given comparison.
        /// </summary>
        public bool Contains(string source, string toCheck, StringComparison comp) 
        {
            if (source == null || toCheck == null)
            {
                return true;
            }
            return source.IndexOf(toCheck, comp) >= 0;
        }

        /// <summary>
        /// Matches when the text occurs in Description or Name, ignoring case ordinally. Because
        /// Contains treats null as a match, a row with a null Description or Name passes any
        /// criterion.
        /// </summary>
        private bool FullTextMatch(EcEsiCacheDb.DeviceRow deviceRow, string searchCriterion)
        {
            if (searchCriterion == null)
            {
                return true;
            }
            return Contains(deviceRow.Description, searchCriterion, StringComparison.OrdinalIgnoreCase) ||
                Contains(deviceRow.Name, searchCriterion, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns null without a device table. The result is a lazy query that is evaluated when
        /// enumerated, so it reads the cache and the hidden map as they are at that time.
        /// </summary>
        public IEnumerable<EcEsiCacheDb.DeviceRow> FilterDevices(uint vendorId, bool showHiddenDevices,
            EcEniPortPhysics[] inFilter, EcEniPortPhysics[] outFilter, string searchCriterion = null)
        {
            if (Devices == null)
            {
                return null;
            }

            // Remove hidden devices
            IEnumerable<EcEsiCacheDb.DeviceRow> visibleDevs;
            if (showHiddenDevices)
            {
                visibleDevs = from dev in Devices.Device.Cast<EcEsiCacheDb.DeviceRow>() select dev;
            }
            else
            {
                // Rows whose vendor id, product code and revision key is in HiddenDevMap are
                // skipped.
                visibleDevs = from dev in Devices.Device.Cast<EcEsiCacheDb.DeviceRow>()
                              where !HiddenDevMap.Contains(new EcEsiCache.HiddenDevMapElem(
                                  dev.VendorId, dev.ProductCode, dev.RevisionNo))
                              select dev;
            }

            // Devices are joined to their vendor rows, so devices without a vendor row drop out,
            // and then filtered by vendor, physics and free text. Without hidden devices, the
            // revision part of the group key is the constant 1: all revisions of one vendor,
            // product code and description merge, and only the highest survives (revisions 1, 2
            // and 3 yield 3). With hidden devices, each revision forms its own group and all three
            // are returned. Different descriptions always stay separate.
            return
                Devices.Vendor.Cast<EcEsiCacheDb.VendorRow>().Join(
                    visibleDevs,
                    (vendor) => vendor.VendorId,
                    (device) => device.VendorId,
                    (vendor, device) => new { vendor, device }).Where(
                    // Finally filter to match all criteria
                    a => CheckVendor(vendorId, a.device.VendorId) &&
                        CheckPhysics(a.device.Physics, a.device.IsAggregatePhysicsNull() ? null : a.device.AggregatePhysics,
                        inFilter, outFilter) &&
                        FullTextMatch(a.device, searchCriterion)).
                        // Group by vendor & {product code | description}... -> When showing hidden: group by revision to select latest 
                        GroupBy(a => new {
                            vid = a.device.VendorId,
                            pc = a.device.ProductCode,
                            rn = showHiddenDevices ? a.device.RevisionNo : 1,
                            desc = a.device.Description
                        }, a => a.device).Select(g => g.OrderByDescending(d => d.RevisionNo).FirstOrDefault());
        }

        /// <summary>
        /// Converts the slave port types to port physics with ToEcEniPort, keeping null arrays
        /// null, and wraps each filtered row in a Device. Returns null when FilterDevices returns
        /// null. A null inFilter therefore yields an empty array.
        /// </summary>
        public Device[] GetDevicesBySearchCriterion(uint vendorId, bool showHiddenDevices, EcEniSlave.SlavePort.PortType[] inFilter,
            EcEniSlave.SlavePort.PortType[] outFilter, string searchCriterion = null)
        {
            var list = FilterDevices(vendorId, showHiddenDevices, inFilter?.Select(EcEniSlave.SlavePort.ToEcEniPort).ToArray(),
                outFilter?.Select(EcEniSlave.SlavePort.ToEcEniPort).ToArray(), searchCriterion);
            if (list == null)
            {
                return null;
            }

            return list.Select(device => CreateDevice(device)).ToArray();
        }
    }
}
