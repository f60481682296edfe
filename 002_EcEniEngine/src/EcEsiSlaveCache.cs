using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// The ESI slaves a project uses, kept with the project so its slaves can be created again
    /// without the ESI files. Each entry has a unique id (the slave's UniqueId).
    /// </summary>
    public class EcEsiSlaveCache
    {
        const string RootElement = "EsiSlaveCache";

        readonly EcEniFile _eniFile;
        readonly List<EcEniSlave> _slaves = new List<EcEniSlave>();

        public EcEsiSlaveCache(EcEniFile eniFile)
        {
            _eniFile = eniFile;
        }

        public int Count
        {
            get { return _slaves.Count; }
        }

        /// <summary>
        /// The cache changed since it was last stored.
        /// </summary>
        public bool Modified { get; set; }

        public uint NextUniqueId
        {
            get { return _slaves.Count == 0 ? 1 : _slaves.Max(s => s.UniqueId) + 1; }
        }

        public EcEniSlave Add(EcEniSlave slave)
        {
            return Add(NextUniqueId, slave);
        }

        public EcEniSlave Add(uint uniqueId, EcEniSlave slave)
        {
            if (slave == null)
                return null;
            slave.UniqueId = uniqueId;
            _slaves.Add(slave);
            Modified = true;
            return slave;
        }

        public void Remove(EcEniSlave slave)
        {
            if (_slaves.Remove(slave))
                Modified = true;
        }

        /// <summary>
        /// Empties the cache; the slaves of the device lose their reference to it.
        /// </summary>
        public void Clear(EcEniDevice device = null)
        {
            _slaves.Clear();
            Modified = true;
            if (device == null)
                return;
            foreach (var slave in device.Slaves)
                slave.SlaveConfig.Settings.UniqueId = 0;
        }

        public List<EcEniSlave> Get()
        {
            return new List<EcEniSlave>(_slaves);
        }

        public EcEniSlave Get(int index)
        {
            return _slaves[index];
        }

        /// <summary>
        /// Replaces the cache; slaves without id get the next one.
        /// </summary>
        public void Set(IEnumerable<EcEniSlave> slaves)
        {
            _slaves.Clear();
            foreach (var slave in slaves.Where(s => s != null))
            {
                if (slave.UniqueId == 0 || _slaves.Any(s => s.UniqueId == slave.UniqueId))
                    slave.UniqueId = NextUniqueId;
                _slaves.Add(slave);
            }
            Modified = true;
        }

        public EcEniSlave FindEsiSlaveById(uint uniqueId, bool tryOnly = false)
        {
            var slave = _slaves.FirstOrDefault(s => s.UniqueId == uniqueId);
            if (slave == null && !tryOnly)
                _eniFile.EniEngine.Notify(EcEniEngineCode.EErrNoEsiEntryFoundInCache, "Id " + uniqueId, 0u, 0u, 0u);
            return slave;
        }

        /// <summary>
        /// The cached slave of the ids (any revision if none is given); the cache only.
        /// </summary>
        public EcEniSlave FindEsiSlaveOnly(uint vendorId, uint productCode, uint? revisionNo, bool tryOnly = false)
        {
            var slave = _slaves.FirstOrDefault(s => s.VendorId == vendorId && s.ProductCode == productCode &&
                                                    (!revisionNo.HasValue || s.RevisionNo == revisionNo.Value));
            if (slave == null && !tryOnly)
                _eniFile.EniEngine.Notify(EcEniEngineCode.EErrNoEsiEntryFoundInCache, "", vendorId, productCode, revisionNo ?? 0);
            return slave;
        }

        /// <summary>
        /// The cached slave of the ids; else a slave is created from the ESI catalog and cached.
        /// </summary>
        public EcEniSlave FindEsiSlave(uint vendorId, uint productCode, uint? revisionNo, bool tryOnly = false, bool addToCache = true)
        {
            var slave = FindEsiSlaveOnly(vendorId, productCode, revisionNo, true);
            if (slave != null)
                return slave;
            slave = EcEniSlave.CreateSlave(_eniFile.Device, vendorId, productCode, revisionNo, tryOnly);
            if (slave != null && slave.IsEsiInfoValid && addToCache)
                Add(slave);
            return slave;
        }

        /// <summary>
        /// The cached slave with the same configuration content.
        /// </summary>
        public EcEniSlave FindEsiSlaveByContent(EcEniSlave slave)
        {
            return slave == null ? null : _slaves.FirstOrDefault(s => s.VendorId == slave.VendorId && s.ProductCode == slave.ProductCode && s.Equals(slave));
        }

        /// <summary>
        /// The cached slave the given slave was created from.
        /// </summary>
        public EcEniSlave FindOrgEsiSlave(EcEniSlave slave)
        {
            if (slave == null)
                return null;
            return _slaves.FirstOrDefault(s => slave.UniqueId != 0 && s.UniqueId == slave.UniqueId) ??
                   FindEsiSlaveOnly(slave.VendorId, slave.ProductCode, slave.RevisionNo, true);
        }

        /// <summary>
        /// Some cached slave is described by the ESI catalog, so its data can be read again.
        /// </summary>
        public bool CanReloadEsiData()
        {
            var manager = _eniFile.EsiManager;
            return manager.IsAnyDeviceAvailable && _slaves.Any(s => manager.GetDevice(s.VendorId, s.ProductCode, s.RevisionNo) != null);
        }

        /// <summary>
        /// Reads the ESI data of the cached slaves again.
        /// </summary>
        public void ReloadEsiData(bool resetModulesCache)
        {
            if (resetModulesCache)
                _eniFile.ClearModulesCache();
            foreach (var slave in _slaves)
                slave.ReloadEsiDefaults();
            Modified = true;
        }

        /// <summary>
        /// Reads the ESI data of the cached slaves of the same type as the slave again.
        /// </summary>
        public void ReloadEsiData(EcEniSlave slave)
        {
            foreach (var cached in _slaves.Where(s => s.VendorId == slave.VendorId && s.ProductCode == slave.ProductCode && s.RevisionNo == slave.RevisionNo))
                cached.ReloadEsiDefaults();
            Modified = true;
        }

        /// <summary>
        /// Drops the placed modules that neither a cached slave nor a slave of the device uses.
        /// </summary>
        public void RepackModulesCache()
        {
            var used = new HashSet<EcInfoModule>(_slaves.Concat(_eniFile.Device.Slaves)
                .SelectMany(s => s.SlaveConfig.Settings.SlotModulePairs).Select(p => p.Module));
            _eniFile.EniEngine.ModulesCache.Repack(used);
        }

        public XmlDocument GetAsXmlDocument()
        {
            var doc = new XmlDocument();
            using (var writer = doc.CreateNavigator().AppendChild())
                Write(writer);
            return doc;
        }

        public void SetAsXmlDocument(XmlDocument document)
        {
            if (document == null)
                return;
            Read(document.CreateNavigator());
        }

        /// <summary>
        /// The cache as XML, gzip compressed when asked.
        /// </summary>
        public byte[] GetAsBytes(bool compress)
        {
            var ms = new MemoryStream();
            using (var writer = XmlWriter.Create(ms, new XmlWriterSettings { CloseOutput = false }))
                Write(writer);
            if (!compress)
                return ms.ToArray();
            var zipped = new MemoryStream();
            using (var zip = new GZipStream(zipped, CompressionMode.Compress, true))
                zip.Write(ms.GetBuffer(), 0, (int)ms.Length);
            return zipped.ToArray();
        }

        /// <summary>
        /// Loads the cache from GetAsBytes data (compressed or not).
        /// </summary>
        public void SetAsBytes(byte[] data)
        {
            if (data == null || data.Length == 0)
                return;
            Stream stream = new MemoryStream(data);
            if (data.Length > 2 && data[0] == 0x1F && data[1] == 0x8B)
                stream = new GZipStream(stream, CompressionMode.Decompress);
            using (stream)
                Read(new XPathDocument(stream).CreateNavigator());
        }

        void Write(XmlWriter writer)
        {
            writer.WriteStartElement(RootElement);
            foreach (var slave in _slaves)
                EcEsiConfiguration.SaveConfiguration(writer, slave);
            writer.WriteEndElement();
        }

        void Read(XPathNavigator navigator)
        {
            var serInfo = new EcSerializationInfo
            {
                FileType = EcSerializationInfo.EFileType.ECustom,
                CurrentXmlSource = RootElement,
                FileVersion = new Version(2, 0),
                DeviceConfiguration = _eniFile.Device.ConfigDevice,
                LanguageTag = _eniFile.LanguageTag
            };
            _slaves.Clear();
            var it = navigator.Select(RootElement + "/Slave");
            while (it.MoveNext())
            {
                var slave = EcEsiConfiguration.LoadConfiguration(serInfo, _eniFile.Device, it.Current);
                if (slave != null)
                    _slaves.Add(slave);
            }
            Modified = false;
        }
    }
}
