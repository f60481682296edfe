/*
 * Reads one XML device description into in-memory lists of vendor data, device groups, devices and
 * the file names it refers to. Parse runs the document through a validating XmlReader and hands
 * each start and end tag to CacheParseEsiTag, which dispatches by tag name to the CacheParse*
 * handlers. The handlers share a ParserState that records the open section and the current group
 * and device, so later image tags are attached to the right owner. InfoReference tags open another
 * file relative to this one and feed its Modules section through the same dispatcher and state.
 * When schema validation fails, nextSchema lets the caller retry with another schema set; every
 * Parse starts with Reset and rewinds the stream afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using EcResources.Logger;

namespace EcEniEngine
{
    public class EcEsiFile
    {
        /// <summary>
        /// Section the parser is in, set by the Vendor, Group, Device and Module handlers.
        /// CacheParseIcon reads it to decide whether an image belongs to the vendor, the current
        /// group or the current device, and ignores images in every other state.
        /// </summary>
        private enum ReaderState
        {
            EInit,
            EVendorRead,
            EEndVendorRead,
            EGroupRead,
            EEndGroupRead,
            /// <summary>
            /// Set after the first vendor image is stored, so any later image tag inside Vendor
            /// matches no case in CacheParseIcon and is dropped.
            /// </summary>
            EVendorImgDataRead,
            EDeviceRead,
            EModulesRead,
            EEndModulesRead
        }

        public class VendorData
        {
            public uint Id { get; set; }
            public string Name { get; set; }
            public int FileVersion { get; set; }
            public byte[] ImageData { get; set; }
        }

        public class Group
        {
            public string Id { get; set; }
            public string Description { get; set; }
            public byte[] ImageData { get; set; }
        }

        public class Device
        {
            public class HideType
            {
                public string ProductCode { get; set; }
                public string RevisionNo { get; set; }
            }

            public class SubDevice
            {
                public string ProductCode { get; set; }
                public string RevisionNo { get; set; }
                public string PreviousDevice { get; set; }
                public string PreviousPortNo { get; set; }
            }

            public uint ProductCode { get; set; }
            public uint RevisionNo { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Position of this Device element among the depth-3 Device elements, counting those
            /// skipped for lack of a product code.
            /// </summary>
            public uint IdxCnt { get; set; }
            public string Physics { get; set; }
            public string Description { get; set; }
            public string Url { get; set; }
            public string GroupId { get; set; }
            public byte[] ImageData { get; set; }
            public List<HideType> HideTypes { get; set; }
            public List<SubDevice> SubDevices { get; set; }

            public Device()
            {
                HideTypes = new List<HideType>();
                SubDevices = new List<SubDevice>();
            }
        }

        /// <summary>
        /// Per-parse state handed to every handler; it is created in Parse and shared with
        /// referenced files through CacheParseInfoReference, so their entries continue the same
        /// count and current rows.
        /// </summary>
        private class ParserState
        {
            public uint DeviceIdxCnt;
            public ReaderState ReaderState;
            /// <summary>
            /// Current group and device stay set after their elements end, so later images in a
            /// matching state still go to them.
            /// </summary>
            public Group GroupRow;
            public Device DeviceRow;
        }

        /// <summary>
        /// Collects errors across schema attempts, and Get then supplies the line, position and
        /// exception that get reported. Only CacheParseInfoReference clears it, so entries from
        /// earlier Parse calls remain.
        /// </summary>
        private readonly EcSchemaErrorHandler _schemaErrorHandler;
        
        private static IEcDataIo IoManager => EcEniFile.GlobalIoManager;
        
        private EcEniEngineApp EniEngine { get; set; }
        private string Name { get; set; }
        private string LanguageTag { get; set; }
        private EcEsiManagerEsiReferenceHandler ReferenceHandler { get; set; }
        private EcSerializationInfo SerInfo { get; set; }

        public VendorData Vendor { get; private set; }
        public List<Group> Groups { get; private set; }
        public List<Device> Devices { get; private set; }
        public List<string> References { get; private set; }

        /// <summary>
        /// When AssertArgument reports true for a check, the constructor returns before Reset and
        /// the public lists stay null. esiReferenceHandler may be null because every use of it is
        /// guarded.
        /// </summary>
        public EcEsiFile(EcEniEngineApp eniEngine, string esiName, string esiLanguageTag, EcEsiManagerEsiReferenceHandler esiReferenceHandler)
        {
            if (InternalError.AssertArgument(eniEngine != null, "EcEsiFile: eniEngine is null")) { return;}
            if (InternalError.AssertArgument(!string.IsNullOrEmpty(esiName), "EcEsiFile: esiName is null")) { return; }
            if (InternalError.AssertArgument(!string.IsNullOrEmpty(esiLanguageTag), "EcEsiFile: esiLanguageTag is null")) { return; }

            EniEngine = eniEngine;
            Name = esiName;
            LanguageTag = esiLanguageTag;
            ReferenceHandler = esiReferenceHandler;
            _schemaErrorHandler = new EcSchemaErrorHandler();

            Reset();
        }

        private void CacheParseVendor(XmlReader xmlReader, ParserState ps)
        {
            // Called for both the start and the end tag of Vendor; the end tag only switches to
            // EEndVendorRead, so images after it are no longer taken as vendor images.
            ps.ReaderState = xmlReader.NodeType == XmlNodeType.Element ? ReaderState.EVendorRead : ReaderState.EEndVendorRead;

            if (xmlReader.NodeType != XmlNodeType.Element)
                return;

            // Read before the reader moves, because ReadToDescendant leaves the Vendor element and
            // its attributes behind.
            var fileVersion = xmlReader.GetAttribute("FileVersion");

            // Id is parsed as hex through ParseHexInt, and Name is looked up as a later sibling of
            // Id.
            xmlReader.ReadToDescendant("Id");
            var id = EcXmlUtility.ParseHexInt(xmlReader.ReadString());
            Vendor.Id = id;
            xmlReader.ReadToNextSibling("Name");
            Vendor.Name = xmlReader.ReadString();
            int fileVerNumber;
            // A missing or non-integer FileVersion keeps the default of 0.
            if (!string.IsNullOrEmpty(fileVersion) && int.TryParse(fileVersion, out fileVerNumber)) {
                Vendor.FileVersion = fileVerNumber;
            }
        }

        private void CacheParseGroup(XmlReader xmlReader, ParserState ps)
        {
            ps.ReaderState = xmlReader.NodeType == XmlNodeType.Element ? ReaderState.EGroupRead : ReaderState.EEndGroupRead;

            if (xmlReader.NodeType != XmlNodeType.Element)
                return;

            // The Type text is the group id. A repeated id reuses the existing Group without
            // rereading its names, so the first occurrence decides the description.
            xmlReader.ReadToDescendant("Type");
            var groupId = xmlReader.ReadString();

            var grp = Groups.FirstOrDefault(g => g.Id == groupId);
            if (grp == null)
            {
                grp = new Group
                {
                    Id = groupId
                };

                string description = null;
                // Entries without LcId are skipped, the first entry with an LcId becomes the
                // fallback, and one whose LcId equals LanguageTag wins and ends the search. E.g.
                // LcId 1033 "A" then 1031 "B" gives "B" for LanguageTag "1031" and "A" for "1040".
                while (xmlReader.ReadToNextSibling("Name"))
                {
                    var lcId = xmlReader.GetAttribute("LcId");
                    var text = xmlReader.ReadString();
                    if (string.IsNullOrEmpty(lcId)) 
                        continue;
                    
                    if (description == null) {
                        description = text;
                    }
                    if (!lcId.Equals(LanguageTag)) 
                        continue;
                    
                    description = text;
                    break;
                }
                grp.Description = description;
                Groups.Add(grp);
            }
            // Set for a reused group too, so its images land on the existing entry.
            ps.GroupRow = grp;
        }

        private void CacheParseModules(XmlReader xmlReader, ParserState ps) 
        {
            // Module tags only switch the state; CacheParseIcon handles neither state, so images
            // inside modules are not stored.
            ps.ReaderState = xmlReader.NodeType == XmlNodeType.Element ? ReaderState.EModulesRead : ReaderState.EEndModulesRead;
        }

        private void CacheParseDevice(XmlReader xmlReader, ParserState ps)
        {
            // Only Device elements at depth 3 (the root being depth 0) count as devices. End tags
            // also return here, so EDeviceRead stays set after the device closes.
            if (xmlReader.Depth != 3) {
                return;
            }
            if (xmlReader.NodeType != XmlNodeType.Element)
                return;

            // Set before the product code check, so it also holds for a device that is skipped.
            ps.ReaderState = ReaderState.EDeviceRead;
            string physics = null;
            while (xmlReader.MoveToNextAttribute()) {
                if (xmlReader.Name.Equals("Physics")) {
                    physics = xmlReader.Value;
                }
            }

            // ReadToFollowing moves to the next Type element in document order. Its ProductCode
            // and RevisionNo attributes are hex, and its text becomes the device name.
            xmlReader.ReadToFollowing("Type");

            bool haveProductCode = false;
            uint productCode = 0;
            uint revisionNumber = 0;
            
            while (xmlReader.MoveToNextAttribute()) {
                
                if (xmlReader.Name.Equals("ProductCode")) {
                    haveProductCode = true;
                    productCode = EcXmlUtility.ParseHexInt(xmlReader.Value);
                }
                if (xmlReader.Name.Equals("RevisionNo")) {
                    revisionNumber = EcXmlUtility.ParseHexInt(xmlReader.Value);
                }
            }

            var description = xmlReader.ReadString();

            // Without a ProductCode, only names starting with EL9 from vendor id 2 get a derived
            // code: the text after the first two characters is read as decimal, written as hex and
            // followed by 3050. E.g. "EL9011" → 9011 = 0x2333 → "#x23333050". A non-numeric rest
            // makes Convert.ToUInt32 throw, which ends the parse in Parse's catch.
            if (!haveProductCode) {
                if (description.StartsWith("EL9") && Vendor.Id == 2) {
                    var tmp = description.Substring(2);
                    var sc = Convert.ToUInt32(tmp);
                    tmp = $"{sc:X}";
                    productCode = EcXmlUtility.ParseHexInt("#x" + tmp + "3050");
                } else { /* no product code -> ignore */
                    // The skipped device is still counted, so IdxCnt of later devices keeps their
                    // position among all Device elements.
                    ps.DeviceIdxCnt++;
                    return;
                }
            }

            if (description.Equals("EL9011")) {
                physics = "K";
            }

            var deviceRow = new Device
            {
                ProductCode = productCode,
                RevisionNo = revisionNumber,
                Name = description,
                IdxCnt = ps.DeviceIdxCnt,
                Physics = physics
            };

            string deviceDescription = null;
            string groupTypeId = "";
            string deviceUrl = null;

            // Walks the following elements, collecting HideType, SubDevice, Name and URL, until a
            // group type is read. Elements consumed here never reach CacheParseEsiTag, and without
            // a GroupType the loop reads to the end of the document.
            while (xmlReader.Read()) {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    var tag = xmlReader.Name;
                    if (tag.Equals("HideType")) {
                        var hideType = new Device.HideType
                        {
                            ProductCode = xmlReader.GetAttribute("ProductCode"),
                            RevisionNo = xmlReader.GetAttribute("RevisionNo")
                        };
                        deviceRow.HideTypes.Add(hideType); 
                    } else if (tag.Equals("SubDevice")) {
                        var subDevice = new Device.SubDevice
                        {
                            ProductCode = xmlReader.GetAttribute("ProductCode"),
                            RevisionNo = xmlReader.GetAttribute("RevisionNo"),
                            PreviousDevice = xmlReader.GetAttribute("PreviousDevice"),
                            PreviousPortNo = xmlReader.GetAttribute("PreviousPortNo")
                        };
                        deviceRow.SubDevices.Add(subDevice);
                    } else if (tag.Equals("Name")) {
                        var lcId = xmlReader.GetAttribute("LcId");
                        var text = xmlReader.ReadString();
                        if (!string.IsNullOrEmpty(lcId)) {
                            if (deviceDescription == null) {
                                deviceDescription = text;
                            }
                            if (lcId.Equals(LanguageTag)) {
                                deviceDescription = text;
                            }
                        }
                    } else if (tag.Equals("URL")) {
                        var lcId = xmlReader.GetAttribute("LcId");
                        var text = xmlReader.ReadString();
                        if (!string.IsNullOrEmpty(lcId)) {
                            if (deviceUrl == null) {
                                deviceUrl = text;
                            }
                            if (lcId.Equals(LanguageTag)) {
                                deviceUrl = text;
                            }
                        }
                    } else {
                        if (tag.Equals("Info")) {
                            // Skip moves past the whole Info subtree. If the node it lands on is
                            // GroupType, that node is read; otherwise the loop's next Read moves
                            // on from it.
                            xmlReader.Skip();
                            if (!xmlReader.Name.Equals("GroupType")) 
                                continue;
                            
                            groupTypeId = xmlReader.ReadString();
                            break;
                        }
                        if (tag.Equals("GroupType")) {
                            groupTypeId = xmlReader.ReadString();
                            break;
                        }
                    }

                }
            }

            deviceRow.Description = deviceDescription;
            deviceRow.Url = deviceUrl;
            // GroupId stays an empty string when no group type was found.
            deviceRow.GroupId = groupTypeId;

            Devices.Add(deviceRow);
            ps.DeviceRow = deviceRow;
            ps.DeviceIdxCnt++;
        }

        private void CacheParseIcon(XmlReader xmlReader, ParserState ps)
        {
            // The tag name is passed to ParseImage together with the element content. For
            // ImageFile16x14 the content is a path, which is also recorded as a reference before
            // it is parsed.
            if (xmlReader.NodeType != XmlNodeType.Element)
                return;
            var state = ps.ReaderState;
            switch (state) {
                case ReaderState.EVendorRead: {
                        // Switching state here means only the first image inside Vendor is stored.
                        ps.ReaderState = ReaderState.EVendorImgDataRead;
                        var name = xmlReader.Name;
                        var fileName = xmlReader.ReadElementContentAsString();
                        if (name.Equals("ImageFile16x14")) {
                            fileName = EcXmlUtility.FixPlatformPath(fileName);
                            CacheHandleEsiReference(fileName); /* do not return ! */
                        }
                        Vendor.ImageData = EcXmlUtility.ParseImage(SerInfo, name, fileName, Name);
                        break;
                    }
                case ReaderState.EDeviceRead: {
                        // No device has been stored yet, so the image is discarded.
                        if (ps.DeviceRow == null) 
                            break;
                        var name = xmlReader.Name;
                        var fileName = xmlReader.ReadElementContentAsString();

                        if (name.Equals("ImageFile16x14")) {
                            fileName = EcXmlUtility.FixPlatformPath(fileName);
                            CacheHandleEsiReference(fileName); /* do not return ! */
                        }
                        ps.DeviceRow.ImageData = EcXmlUtility.ParseImage(SerInfo, name, fileName, Name);
                        break;
                    }
                case ReaderState.EGroupRead: {
                        if (ps.GroupRow != null) {
                            var name = xmlReader.Name;
                            var fileName = xmlReader.ReadElementContentAsString();
                            if (name.Equals("ImageFile16x14")) {
                                fileName = EcXmlUtility.FixPlatformPath(fileName);
                                CacheHandleEsiReference(fileName);                                /* do not return ! */
                            }
                            ps.GroupRow.ImageData = EcXmlUtility.ParseImage(SerInfo, name, fileName, Name);
                        }
                        break;
                    }
            }
        }

        private void CacheHandleEsiReference(string reference)
        {
            // Null or empty names are dropped. Duplicates are kept and passed to the handler each
            // time.
            if (string.IsNullOrEmpty(reference)) {
                return;
            }
            
            ReferenceHandler?.OnEsiReferenceFound(Name, reference);
            References.Add(reference);
        }

        private void CacheParseInfoReference(ParserState parserState, string reference)
        {
            // The reference is opened relative to this file's name.
            var thisEsi = Name;
            reference = EcXmlUtility.FixPlatformPath(reference);
            CacheHandleEsiReference(reference);

            _schemaErrorHandler.Clear();

            // Each default schema set is tried in turn, and a run that succeeds returns at once. A
            // schema validation error on any set but the last moves on to the next set, which
            // reads the file again from the start. Any other error, or a validation error on the
            // last set, is reported once and ends the loop.
            var schemaSets = EcEsiCache.Instance.GetSchema(EcEsiCache.ESchemaType.EDefault);
            foreach (var schemaSet in schemaSets) { /*  Do NOT return ! */
                var xmlReaderSettings = new XmlReaderSettings
                {
                    ValidationType = ValidationType.Schema,
                    IgnoreWhitespace = true,
                    IgnoreComments = true,
                    ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings
                };

                xmlReaderSettings.Schemas.Add(schemaSet);
                XmlReader xmlReader = null;
                Stream stream = null;
                try {
                    stream = IoManager.GetReadRelativeFileStream(reference, thisEsi);
                    if (stream == null) {
                        // Throwing here reports a missing file like a parse error; it is not a
                        // validation error, so no further schema set is tried.
                        throw new FileNotFoundException();
                    }
                    xmlReader = XmlReader.Create(stream, xmlReaderSettings);
                    // Only the Modules section is read, through the same dispatcher and parser
                    // state, so its entries join this file's lists; an InfoReference inside it is
                    // followed the same way.
                    xmlReader.ReadToDescendant("Modules");
                    while (xmlReader.Read()) {
                        if (xmlReader.NodeType != XmlNodeType.Element && xmlReader.NodeType != XmlNodeType.EndElement) 
                            continue;
                        
                        CacheParseEsiTag(xmlReader, parserState);
                    }

                    return;
                } catch (Exception exception) {
                    var line = 0;
                    var pos = 0;
                    if (xmlReader is IXmlLineInfo xmlLineInfo && xmlLineInfo.HasLineInfo()) {
                        line = xmlLineInfo.LineNumber;
                        pos = xmlLineInfo.LinePosition;
                    }
                    _schemaErrorHandler.Add(line, pos, exception);
                    if (!ReferenceEquals(schemaSet, schemaSets[schemaSets.Length - 1]) && exception is XmlSchemaValidationException) {
                        continue;
                    }

                    _schemaErrorHandler.Get(out line, out pos, out exception);

                    // Without a reference handler, the failure goes to the engine as a parsing
                    // warning.
                    if (ReferenceHandler != null) {
                        ReferenceHandler.OnInvalidEsiReferenceFound(Name, reference, line, pos, exception.Message);
                    } else {
                        EniEngine?.Notify(EcEniEngineCode.EWrnParsingExtModuleFailed, reference, exception.Message, line, pos);
                    }
                } finally {
                    // Runs after each attempt, so the reader and stream are released before the
                    // next schema set opens the file again.
                    xmlReader?.Close();
                    IoManager.ReleaseStream(stream);
                }
                return;
            }
        }
        
        
        private void CacheParseEsiTag(XmlReader xmlReader, ParserState parserState)  
        {
            // Called for start and end tags alike; handlers that need the difference check
            // NodeType themselves.
            var tag = xmlReader.Name;
            
            switch (tag) {
                case "DictionaryFile": {
                        var reference = EcXmlUtility.FixPlatformPath(xmlReader.ReadString());
                        CacheHandleEsiReference(reference);
                        break;
                    }
                case "DiagFile": {
                        var reference = EcXmlUtility.FixPlatformPath(xmlReader.ReadString());
                        CacheHandleEsiReference(reference);
                        break;
                    }
                case "InfoReference": {
                        var reference = xmlReader.ReadString();
                        CacheParseInfoReference(parserState, reference); /* do not return ! */
                        break;
                    }
                case "CoE":
                    // Only the first EdsFile attribute is recorded.
                    while (xmlReader.MoveToNextAttribute()) {
                        if (xmlReader.Name.Equals("EdsFile")) {
                            var reference = EcXmlUtility.FixPlatformPath(xmlReader.Value);
                            CacheHandleEsiReference(reference);                           
                            break;
                        }
                    } 
                    break;
                case "Vendor":
                    CacheParseVendor(xmlReader, parserState);
                    break;
                case "Group":
                    CacheParseGroup(xmlReader, parserState);
                    break;
                case "Device":
                    CacheParseDevice(xmlReader, parserState);
                    break;
                case "Module":
                    CacheParseModules(xmlReader, parserState);
                    break;
                case "Image16x14":
                case "ImageData16x14":
                case "ImageFile16x14":
                    CacheParseIcon(xmlReader, parserState);
                    break;
            }
        }

        private void Reset()
        {
            // Fresh lists and serialization info for each parse, so a retry with another schema
            // set does not append to the data of a failed attempt.
            Vendor = new VendorData();
            Groups = new List<Group>();
            Devices = new List<Device>();
            References = new List<string>();

            SerInfo = new EcSerializationInfo
            {
                FileType = EcSerializationInfo.EFileType.EEsi,
                CurrentXmlSource = Name,
                LanguageTag = LanguageTag,
                DeviceConfiguration = EniEngine.CreateDevice()
            };
        }

        /// <summary>
        /// Callers pass schema sets one at a time with last false until the final one. If
        /// validation fails while last is false, nextSchema comes back true and nothing is
        /// reported, and the caller calls again with the next set on the same stream. A null
        /// schemaSet adds no schemas.
        /// </summary>
        public void Parse(XmlSchemaSet schemaSet, Stream stream, bool last, out bool nextSchema)
        {
            nextSchema = false;
            Reset();

            XmlReader xmlTextReader = null;
            var parserState = new ParserState
            {
                ReaderState = ReaderState.EInit
            };
            var xmlReaderSettings = new XmlReaderSettings
            {
                ValidationType = ValidationType.Schema,
                ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings,
                    IgnoreWhitespace = true,
                    IgnoreComments = true
            };

            if (schemaSet != null) {
                xmlReaderSettings.Schemas.Add(schemaSet);
            }

            try {
                xmlTextReader = XmlReader.Create(stream, xmlReaderSettings);
                while (xmlTextReader.Read()) {
                    if (xmlTextReader.NodeType != XmlNodeType.Element && xmlTextReader.NodeType != XmlNodeType.EndElement) 
                        continue;
                    
                    CacheParseEsiTag(xmlTextReader, parserState);
                }
            } catch (Exception exception) {
                var line = 0;
                var pos = 0;
                if (xmlTextReader is IXmlLineInfo xmlLineInfo && xmlLineInfo.HasLineInfo()) {
                    line = xmlLineInfo.LineNumber;
                    pos = xmlLineInfo.LinePosition;
                }
                _schemaErrorHandler.Add(line, pos, exception);
                if (!last && exception is XmlSchemaValidationException) {
                    nextSchema = true;
                    return;
                }

                _schemaErrorHandler.Get(out line, out pos, out exception);
                if (ReferenceHandler != null) {
                    ReferenceHandler.OnInvalidEsiFound(Name, line, pos, exception.Message);
                } else {
                    LogManager.GlobalLogger.LogException($"EcEsiFile.Parse(Name='{Name}', Line={line}, Pos={pos})", exception);
                }
            } finally {
                xmlTextReader?.Close();
                // Rewinding lets the caller retry on the same stream, so the stream must support
                // seeking.
                stream.Position = 0;
            }
        }
    }
}
