using System;
using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// An ENI being built: the engine, the device with its slaves, the cache of the ESI slaves
    /// used and the errors the engine reported.
    /// </summary>
    public class EcEniFile : IDisposable
    {
        /// <summary>
        /// Receives the notifications of the engine.
        /// </summary>
        public interface IErrorHandler
        {
            void HandleEniEngineNotification(EcEniEngineCode code, params object[] args);
        }

        static IEcDataIo _globalIoManager;

        /// <summary>
        /// Access to ESI files, schemas and caches of all engines; the file system by default.
        /// </summary>
        public static IEcDataIo GlobalIoManager
        {
            get { return _globalIoManager ?? (_globalIoManager = new EcDefaultFileIo()); }
            set { _globalIoManager = value; }
        }

        readonly IErrorHandler _errorHandler;

        public EcEniFile(IErrorHandler errorHandler = null, IEcDataIo ioManager = null)
        {
            _errorHandler = errorHandler;
            if (ioManager != null)
                GlobalIoManager = ioManager;
            LanguageTag = "1033";
            EniEngineErrors = new List<string>();
            EniEngine = new EcEniEngineApp();
            EniEngine.NotificationEvent += OnNotification;
            EsiSlaveCache = new EcEsiSlaveCache(this);
            Device = EcEniDevice.CreateDevice(this);
        }

        public EcEniEngineApp EniEngine { get; private set; }

        public EcEsiManager EsiManager
        {
            get { return EcEsiManager.Create(EniEngine); }
        }

        public EcEniDevice Device { get; private set; }

        public EcEsiSlaveCache EsiSlaveCache { get; private set; }

        /// <summary>
        /// Notifications are not handed on (errors are still collected).
        /// </summary>
        public bool HideErrors { get; set; }

        /// <summary>
        /// Language of names read from ESI files (LCID, "1033" English).
        /// </summary>
        public string LanguageTag { get; set; }

        /// <summary>
        /// Texts of the errors reported since they were last cleared.
        /// </summary>
        public List<string> EniEngineErrors { get; private set; }

        void OnNotification(EcEniEngineCode code, params object[] args)
        {
            if (code >= EcEniEngineCode.EErrBase)
                EniEngineErrors.Add(args == null || args.Length == 0 ? code.ToString() : code + ": " + string.Join(", ", args));
            if (!HideErrors && _errorHandler != null)
                _errorHandler.HandleEniEngineNotification(code, args);
        }

        /// <summary>
        /// A slave of the ids from the ESI slave cache, else from the ESI catalog (and then cached).
        /// </summary>
        public EcEniSlave FindEsiSlave(uint vendorId, uint productCode, uint? revisionNo, bool tryOnly = false)
        {
            return EsiSlaveCache.FindEsiSlave(vendorId, productCode, revisionNo, tryOnly);
        }

        /// <summary>
        /// A slave of the ids from the ESI slave cache or the catalog, without caching it.
        /// </summary>
        public EcEniSlave FindEsiSlaveOnly(uint vendorId, uint productCode, uint? revisionNo, bool tryOnly = false)
        {
            return EsiSlaveCache.FindEsiSlaveOnly(vendorId, productCode, revisionNo, true) ??
                   EcEniSlave.CreateSlave(Device, vendorId, productCode, revisionNo, true);
        }

        /// <summary>
        /// A cached stand-in slave (created for a slave whose ESI was missing) of the ids.
        /// </summary>
        public EcEniSlave FindFakeEsiSlave(uint vendorId, uint productCode, uint? revisionNo)
        {
            var fileName = EcEniSlave.GenerateFakeEsiFileName(vendorId, productCode, revisionNo);
            return EsiSlaveCache.Get().FirstOrDefault(s => s.IsFakeEsiSlave && s.EsiFileName == fileName);
        }

        /// <summary>
        /// A new slave of the ids for the device: a copy of the ESI slave.
        /// </summary>
        public EcEniSlave CreateEsiSlave(uint vendorId, uint productCode, uint? revisionNo)
        {
            var template = FindEsiSlave(vendorId, productCode, revisionNo, true);
            if (template == null)
                return CreateDummySlave(vendorId, productCode, revisionNo);
            return CopyForDevice(template);
        }

        /// <summary>
        /// A new slave of the ids, read from the given ESI file (added to the catalog first).
        /// </summary>
        public EcEniSlave CreateEsiSlaveFromEsiFile(string esiFileName, uint vendorId, uint productCode, uint? revisionNo)
        {
            var esiManager = EsiManager;
            if (!string.IsNullOrEmpty(esiFileName) && esiManager.FindEsi(esiFileName) == null)
                esiManager.AddEsiWithReferences(new[] { esiFileName }, LanguageTag);
            return CreateEsiSlave(vendorId, productCode, revisionNo);
        }

        /// <summary>
        /// A slave that only knows its ids (no ESI available).
        /// </summary>
        public EcEniSlave CreateDummySlave(uint vendorId, uint productCode, uint? revisionNo)
        {
            var slave = EcEniSlave.CreateSlave(Device);
            slave.SlaveConfig.Id.VendorId = vendorId;
            slave.SlaveConfig.Information.ProductCode = productCode;
            slave.SlaveConfig.Information.RevisionNo = revisionNo ?? 0;
            slave.SlaveConfig.Settings.PhysAddr = Device.NextStationAddress;
            slave.GenerateDefaultSlaveName();
            return slave;
        }

        public bool IsEsiSlaveAvailable(EcEniSlave slave)
        {
            return slave != null && EsiSlaveCache.FindEsiSlaveOnly(slave.VendorId, slave.ProductCode, slave.RevisionNo, true) != null;
        }

        EcEniSlave CopyForDevice(EcEniSlave template)
        {
            var origin = template.Device;
            if (!ReferenceEquals(origin, Device))
                EcEniDevice.ChangeSlaveDevice(template, Device);
            var slave = template.Copy();
            if (!ReferenceEquals(origin, Device) && origin != null)
                EcEniDevice.ChangeSlaveDevice(template, origin);
            if (slave != null)
            {
                slave.UniqueId = template.UniqueId;
                slave.SlaveConfig.Settings.PhysAddr = Device.NextStationAddress;
                slave.GenerateDefaultSlaveName();
            }
            return slave;
        }

        public void ClearModulesCache()
        {
            EniEngine.ModulesCache.Clear();
        }

        /// <summary>
        /// Takes over the modules placed in slots by another ENI file, so slaves can move between them.
        /// </summary>
        public void CopyModulesCache(EcEniFile eniFile)
        {
            if (eniFile != null)
                EniEngine.ModulesCache.CopyFrom(eniFile.EniEngine.ModulesCache);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || Device == null)
                return;
            EniEngine.NotificationEvent -= OnNotification;
            Device.Dispose();
            Device = null;
        }
    }
}
