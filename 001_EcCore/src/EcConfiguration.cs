/*
 * Loads, upgrades, saves and caches an EtherCAT project configuration made of a list of EcDevice
 * objects plus file metadata. Loading detects gzip by the stream's first bytes, deserializes an
 * ECATConfiguration with an XmlSerializer, runs stepwise format upgrades when the file's version
 * is older than the current one, then builds the devices and refreshes their dependencies. Saving
 * goes the other way and always compresses. Upgrade steps share a device list and a version
 * counter passed by reference, each raising the counter so that later steps run in order. A static
 * cache keyed by file content lets read-only callers share one loaded configuration per byte
 * array, remembering both the original and the upgraded bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Principal;
using System.Xml.Serialization;
using EcCore.UpgradeV15;
using EcEniEngine;

namespace EcCore
{
    /// <summary>
    /// The configuration of the <see cref="EcDevice"/> in the EtherCAT project.
    /// </summary>
    public class EcConfiguration
    {
        #region Private Properties -----------------------------------------

        /// <summary>
        /// Being a compile-time true, this makes SaveToStream always wrap its output in gzip; Load
        /// does not rely on it, because it checks the leading bytes and also accepts plain XML.
        /// </summary>
        private const bool CompressConfigFile = true;

        #endregion

        #region Public Properties ------------------------------------------

        /// <summary>
        /// The application instance owning this configuration.
        /// </summary>
        public EcAppInstance AppInstance { get; private set; }

        /// <summary>
        /// The collection of <see cref="EcDevice"/>s in the EtherCAT project.
        /// </summary>
        public List<EcDevice> Devices { get; set; }

        /// <summary>
        /// The meta data of the configuration project file.
        /// </summary>
        public Metadata ConfigInfo { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the configuration is being loaded.
        /// </summary>
        public bool Loading { get; private set; }

        #endregion

        #region Private Methods --------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="EcConfiguration"/> class.
        /// </summary>
        /// <param name="appInstance">The application's Instance.</param>
        private EcConfiguration(EcAppInstance appInstance)
        {
            AppInstance = appInstance;
            Devices = new List<EcDevice>();
        }

        #endregion

        #region Public Methods ---------------------------------------------

        /// <summary>
        /// Create a new <see cref="EcDevice"/> and add it to this <see cref="EcConfiguration"/>.
        /// </summary>
        /// <param name="emi">The <see cref="EcEmi"/> of the new <see cref="EcDevice"/>.</param>
        /// <returns>
        /// On success a reference to the new <see cref="EcDevice"/>. Otherwise <c>null</c>.
        /// </returns>
        public EcDevice CreateDevice(EcEmi emi)
        {
            // Forwards to EcDevice.CreateDevice with this configuration as owner; ToEcDevices
            // calls it with a null EMI and then fills the device by deserialization.
            return EcDevice.CreateDevice(this, emi);
        }

        /// <summary>
        /// Add the specified device to the configuration.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// On success <c>true</c>; otherwise <c>false</c>.
        /// </returns>
        public bool AddDevice(EcDevice device)
        {
            // The assert helper yields true when its condition fails, so a null device is logged
            // and rejected with false before the list is touched.
            if (EcResources.Logger.InternalError.Assert(device != null, "AddDevice: device is null!"))
                return false;
            Devices.Add(device);
            // The notification and the dependency refresh both run after the device is already in
            // Devices; UpdateDependencies gets false here, unlike the second pass in
            // UpdateDeviceDependencies.
            device.Notifier.Add(NotificationCode.EOnAddDevice, device);
            device.UpdateDependencies(false);
            return true;
        }

        /// <summary>
        /// Removes the specified device from the configuration.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// On success <c>true</c>; otherwise <c>false</c>.
        /// </returns>
        public bool RemoveDevice(EcDevice device)
        {
            if (EcResources.Logger.InternalError.Assert(device != null, "RemoveDevice: device is null!"))
                return false;
            // The result of Remove is ignored: a device that was not in the list still gets the
            // remove notification and a dependency refresh, and the method still returns true.
            Devices.Remove(device);
            device.Notifier.Add(NotificationCode.EOnRemoveDevice, device);
            device.UpdateDependencies(false);
            return true;
        }

        /// <summary>
        /// Resets this configuration.
        /// </summary>
        public void Reset()
        {
            // Only empties Devices; no remove notifications are sent, and ConfigInfo keeps the
            // metadata of the last load.
            Devices.Clear();
        }

        /// <summary>
        /// Creates the specified <see cref="EcConfiguration"/> using an application instance.
        /// </summary>
        /// <param name="appInstance">The application instance.</param>
        /// <returns>
        /// The created configuration.
        /// </returns>
        public static EcConfiguration Create(EcAppInstance appInstance)
        {
            // Wraps the private constructor; the new configuration starts with an empty device
            // list, no metadata and Loading false until Load runs.
            return new EcConfiguration( appInstance);
        }
        #region #209017: Avoid costly reloading of configurations opened and further processed via ITE API
        [Serializable]
        public class KeyValue<TKey, TValue>
        {
            public TKey Key { get; set; }
            public TValue Value { get; set; }

            public KeyValue()
            {
            }
            public KeyValue(TKey key, TValue value)
            {
                Key = key;
                Value = value;
            }
        }

        public static bool IsReadOnlyConfigurationLoaded(byte[] configFile)
        {
            // True when the bytes equal, element by element, either the stored file data or the
            // pre-upgrade original of any cached entry; nothing is loaded here.
            return EccCacheImpl.Instance.IsLoaded(configFile);
        }

        /// <summary>
        /// Disposes and removes all cached configurations.
        /// </summary>
        public static void CleanupEccCache()
        {
            // Disposes the application instance behind every cached configuration and empties the
            // cache, so configurations obtained earlier from LoadConfigurationForRead must not be
            // used afterwards.
            EccCacheImpl.Instance.Cleanup();
        }

        // Load configuration into contiguous memory. This memory could be reused for multiple LoadConfigurationForRead operations
        public static byte[] LoadConfigurationIntoMemory(string fileName)
        {
            // Copies the whole file into one array that can be passed repeatedly to
            // LoadConfigurationForRead, whose cache matches by content. A missing file yields null
            // silently; any other error is logged and also yields null.
            Stream fileStream = null;
            try
            {
                using (var memMap = new MemoryStream())
                {
                    fileStream = File.OpenRead(fileName);
                    fileStream.CopyStream(memMap);
                    // ToArray returns exactly the bytes written, not the memory stream's larger
                    // internal buffer.
                    return memMap.ToArray();
                }
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (Exception exception)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogException("EcConfiguration.LoadConfigurationIntoMemory('" + fileName + "')", exception);
            }
            finally
            {
                // The file stream is closed here rather than by a using, so it is released on the
                // success return and on both exception paths.
                if (fileStream != null)
                    fileStream.Close();
            }
            return null;
        }

        public static byte[] GetUpgradedConfigForRead(byte[] configFile)
        {
            // Returns upgraded bytes only when the input equals the original of an entry that was
            // upgraded when cached; for files that needed no upgrade, or were never loaded, the
            // result is null.
            return EccCacheImpl.Instance.GetUpgradedConfig(configFile);
        }

        public static EcConfiguration LoadConfigurationForRead(byte[] configFile, bool skipAddOnError=false)
        {
            // Served from the cache: the same bytes, or the upgraded bytes of an earlier load,
            // return the same EcConfiguration instance instead of a fresh one.
            return EccCacheImpl.Instance.Load(configFile, skipAddOnError);
        }
        #endregion #209017: Avoid costly reloading of configurations opened and further processed via ITE API

        /// <summary>
        /// Loads an ethercat configuration file.
        /// </summary>
        /// <param name="fileName">The full path to the configuration file.</param>
        /// <param name="configName">Name of the configuration.</param>
        /// <returns><c>true</c> if the file was successfully loaded, otherwise <c>false</c>.</returns>
        public bool Load(string fileName, string configName)
        {
            bool ignore;
            // Discards the upgrade flag, so callers of this overload cannot tell whether the file
            // was converted.
            return Load(fileName, configName, out ignore);
        }

        /// <summary>
        /// Loads the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="configName">Name of the configuration.</param>
        /// <param name="wasUpgraded">if set to <c>true</c> [was upgraded].</param>
        /// <returns>
        /// On succes <c>true</c>, otherwise <c>false</c>.
        /// </returns>
        private bool Load(string fileName, string configName, out bool wasUpgraded)
        {
            Stream fileStream = null;
            wasUpgraded = false;
            try
            {
                // A missing file returns false without logging; other failures, including any that
                // escape the stream overload, are logged and return false.
                fileStream = File.OpenRead(fileName);
                return Load(fileStream, configName, out wasUpgraded);
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (Exception exception)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogException("EcConfiguration.Load('" + fileName + "')", exception);
            }
            finally
            {
                // Closing again is harmless even though the stream overload already disposed this
                // stream through its own using block.
                if (fileStream != null)
                    fileStream.Close();
            }
            return false;
        }

        /// <summary>
        /// Loads the specified stream.
        /// </summary>
        /// <param name="inStream">The in stream.</param>
        /// <param name="configName">Name of the configuration.</param>
        /// <returns>
        ///   <c>true</c> if the file was successfully loaded, otherwise <c>false</c>.
        /// </returns>
        public bool Load(Stream inStream, string configName)
        {
            bool wasUpgraded;
            bool res = false;
            // The work runs inside EcTestScriptManager.Perf under a label; the delegate cannot
            // return a value, so the result travels out through the captured res and the upgrade
            // flag is dropped.
            EcTestScriptManager.Perf("EcConfiguration.Load", () => {
                res = Load(inStream, configName, out wasUpgraded);
            });
            return res;
        }

        /// <summary>
        /// Loads the specified stream.
        /// </summary>
        /// <param name="inStream">The in stream.</param>
        /// <param name="configName">Name of the configuration.</param>
        /// <param name="wasUpgraded">if set to <c>true</c> [was upgraded].</param>
        /// <returns>
        /// On success <c>true</c>, otherwise <c>false</c>.
        /// </returns>
        public bool Load(Stream inStream, string configName, out bool wasUpgraded)
        {
            // The signature check reads the first three bytes, so it has to run before the stream
            // is handed to the deserializer.
            bool isCompressed = IsStreamGzipCompressed(inStream);
            wasUpgraded = false;
            Loading = true;

            // Four steps, one for each Update call below; an Update returning false ends the load
            // with false, and the finally block still clears Loading.
            int progressBarCount = 4;
            // The stream is rewound here in every case, because the signature check rewinds only
            // after a full read and a short stream would otherwise be left partway through.
            inStream.Position = 0;
            using (var progressBar = EcProgressBar.Create(progressBarCount))
            {
                // The using disposes both kinds of stream, and disposing the gzip wrapper also
                // closes its base stream, so the caller's inStream is closed when Load returns,
                // compressed or not.
                using (Stream stream = isCompressed ? new GZipStream(inStream, CompressionMode.Decompress) : inStream)
                {
                    try
                    {
                        // The serializer reads the decompressed XML; a result that does not cast
                        // to ECATConfiguration is reported as an incompatible version, with 0 as
                        // the version found.
                        var obj = EcTypeSerializer.Instance.SerializerFromType(typeof(ECATConfiguration)).Deserialize(stream);
                        var cfg = obj as ECATConfiguration;
                        if (cfg == null)
                        {
                            AppInstance.Notify(EcCoreCode.EErrInCompatibleConfigFileVersion, 0, EcDefaultSettings.CfgFileVersionCurrent);
                            return false;
                        }

                        if (!progressBar.Update())
                            return false;

                        // upgrade file?
                        List<EcDevice> upgradeDevices = null;
                        // The number comes from the text before the first dot of FileFormatVersion
                        // and is passed by reference, so UpgradeConfig can raise it step by step.
                        int fileFormatVersion = cfg.Metadata.GetFileFormatVersion();
                        if (fileFormatVersion < EcDefaultSettings.CfgFileVersionCurrent)
                        {
                            wasUpgraded = true;
                            progressBar.EnableLongTimeNotification();
                            // The raw inStream and the compression flag go along because the
                            // conversion to version 15 re-reads the file from its start and
                            // decodes it itself.
                            upgradeDevices = UpgradeConfig(inStream, isCompressed, configName, this, cfg, ref fileFormatVersion);

                            if (upgradeDevices == null)
                            {
                                // A null result after the user pressed cancel ends the load
                                // without an error notice; any other null is reported as a failed
                                // conversion.
                                if (!EcProgressBar.WasCancelPressed())
                                    AppInstance.Notify(EcCoreCode.EErrConvertingProjectFailed, cfg.Metadata.ProgramBuild);
                                return false;
                            }
                        }

                        if (!progressBar.Update())
                            return false;

                        // expected configuration?
                        if (fileFormatVersion != EcDefaultSettings.CfgFileVersionCurrent)
                        {
                            AppInstance.Notify(EcCoreCode.EErrInCompatibleConfigFileVersion, cfg.Metadata.GetFileFormatVersion(), EcDefaultSettings.CfgFileVersionCurrent);
                            return false;
                        }
                        // A different program build only produces an informational notice; loading
                        // continues.
                        if (!cfg.Metadata.ProgramBuild.Equals(EcEniEngineDefaults.AssemblyVersionString))
                        {
                            AppInstance.Notify(EcCoreCode.EInfConfigFileVersion, cfg.Metadata.ProgramBuild);
                        }

                        // was configuration saved on a different computer?
                        if (!string.IsNullOrEmpty(cfg.Metadata.ComputerName) && !cfg.Metadata.ComputerName.Equals(Environment.MachineName))
                        {
                            // inform user about portability issues
                            AppInstance.Notify(EcCoreCode.EWrnConfigFileFromOtherComputer);
                        }

                        // check target
                        string configProductVersion = cfg.Metadata.OemData ?? "";
                        // Null values on either side are treated as empty strings, so a file
                        // without OemData matches when the product data lookup for it also yields
                        // null.
                        string productVersion = EcEniEngineApp.GetProductVersionData(configProductVersion) ?? "";
                        if (!configProductVersion.Equals(productVersion))
                        {
                            // inform user about portability issues
                            AppInstance.Notify(EcCoreCode.EWrnConfigFileFromOtherProductVersion);
                        }

                        // update the devices!
                        ConfigInfo = cfg.Metadata;
                        // Upgraded devices take precedence; otherwise the devices are built from
                        // the deserialized data. ConfigInfo keeps the file's own metadata, so its
                        // FileFormatVersion still shows the pre-upgrade value.
                        Devices = upgradeDevices ?? ToEcDevices(this, cfg);

                        if (!progressBar.Update())
                            return false;

                        // Dependencies are refreshed only after Devices holds the complete list,
                        // and before the final progress step.
                        UpdateDeviceDependencies(Devices);
                        if (!progressBar.Update())
                            return false;

                        return true;
                    }
                    catch (Exception exception)
                    {
                        EcResources.Logger.LogManager.GlobalLogger.LogException("EcConfiguration.Load", exception);
                    }
                    finally
                    {
                        // Cleared on every exit from the try block, including cancel returns and
                        // caught exceptions.
                        Loading = false;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Updates the device dependencies.
        /// </summary>
        /// <param name="devices">The devices.</param>
        public void UpdateDeviceDependencies(List<EcDevice> devices)
        {
            // Each device is processed twice: first with ENI errors hidden and argument false,
            // then with errors shown and argument true, so messages can come only from the second
            // pass.
            foreach (EcDevice device in devices)
            {
                // #118232:
                device.EniFile.HideErrors = true;
                device.UpdateDependencies(false);
                device.EniFile.HideErrors = false;
                device.UpdateDependencies(true);
            }
        }

        /// <summary>
        /// Saves the configuration into a file.
        /// </summary>
        /// <param name="fileName">The full path to the configuration file.</param>
        /// <returns><c>true</c> if successful otherwise <c>false</c>.</returns>
        public bool Save(string fileName)
        {
            try
            {
                // FileMode.Create truncates an existing file at once; if serialization fails the
                // file stays empty, because nothing is copied until the in-memory image is
                // complete.
                using (Stream stream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    return Save(stream);
                }
            }
            catch (Exception exception)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogException("EcConfiguration.Save('" + fileName + "')", exception);
            }

            return false;
        }

        /// <summary>
        /// Save the configuration to the specified stream.
        /// </summary>
        /// <param name="outStream">The stream to save to.</param>
        /// <returns>
        ///   <c>true</c> if successful otherwise <c>false</c>.
        /// </returns>
        public bool Save(Stream outStream, bool skipCreationDate = false)
        {
            try
            {
                using (var memStream = new MemoryStream())
                {
                    // The whole compressed image is built in memory first. SaveToStream's gzip
                    // wrapper closes memStream when it finishes, and ToArray still works on a
                    // closed MemoryStream.
                    if (SaveToStream(memStream, skipCreationDate))
                    {
                        // Compressed stream MUST be created from memory stream to prevent an IOException here.
                        // "Cannot close stream until all bytes are written."
                        using (var memStream2 = new MemoryStream(memStream.ToArray()))
                        {
                            memStream2.CopyStream(outStream);
                            // Truncates outStream to the copied length, so a longer earlier
                            // content after the written bytes is dropped; this holds when writing
                            // started at position 0.
                            outStream.SetLength(memStream2.Position);
                            return true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogException("EcConfiguration.Save", exception);
            }
            return false;
        }

        internal static Metadata CreateMetaData(int version, bool skipCreationDate=false)
        {
            // A version of 20 becomes "20.0", which GetFileFormatVersion reads back as 20. The
            // date uses local time, and skipping it leaves FileCreationDate null, so no value is
            // written for it.
            Metadata metadata = new Metadata();
            // safe file format version
            metadata.FileFormatVersion = $"{version}.0";

            // store data of saving
            if (!skipCreationDate)
                metadata.FileCreationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // FileCreator takes the current Windows identity's name; ComputerName and OemData
            // below are what Load compares to raise its portability warnings.
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            metadata.FileCreator = user.Name;
            metadata.ProgramBuild = EcEniEngineDefaults.AssemblyVersionString;

            // where it was saved
            metadata.ComputerName = Environment.MachineName;
            metadata.OemData = EcEniEngineApp.GetProductVersionData(null);
            return metadata;
        }

        /// <summary>
        /// Save the configuration into the specified stream.
        /// </summary>
        /// <param name="outStream">The output stream.</param>
        /// <returns>
        ///   <c>true</c> on success, otherwise <c>false</c>.
        /// </returns>
        internal bool SaveToStream(Stream outStream, bool skipCreationDate=false)
        {
            ECATConfiguration cfg = new ECATConfiguration();
            // The metadata is always stamped with the current file format version, so a project
            // that was upgraded on loading is saved in the newest format.
            cfg.Metadata = CreateMetaData(EcDefaultSettings.CfgFileVersionCurrent, skipCreationDate);
            foreach (var device in Devices)
            {
                cfg.Devices.Add(device.Serialize() as EcDevice.ConfigDevice);
            }

            // Disposing the gzip wrapper flushes its final block and closes outStream as well,
            // which is why Save reads the result with ToArray rather than from the stream.
            using (Stream stream = CompressConfigFile ? new GZipStream(outStream, CompressionMode.Compress) : outStream)
            {
                XmlSerializer serializer = EcTypeSerializer.Instance.SerializerFromType(typeof(ECATConfiguration));
                // A missing serializer returns false; the wrapper is still disposed by the using.
                if (serializer == null) return false;

                serializer.Serialize(stream, cfg);
                return true;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="stream"/> is Gzip compressed.
        /// </summary>
        /// <param name="stream">The file.</param>
        /// <returns><c>true</c> if [is file gzip compressed] [the specified stream]; otherwise, <c>false</c>.</returns>
        internal static bool IsStreamGzipCompressed(Stream stream)
        {
            // The first three bytes of a gzip stream as GZipStream writes them: the two magic
            // bytes and the deflate method byte.
            byte[] expectedSignature = new byte[] { 0x1F, 0x8B, 0x08 };
            return IsStreamCompressed(stream, expectedSignature);
        }

        /// <summary>
        /// Determines whether the specified stream is compressed.
        /// </summary>
        /// <param name="fs">The file stream.</param>
        /// <param name="expectedSignature">The expected byte signature.</param>
        /// <returns>
        ///   <c>true</c> if [is file compressed] [the specified file fs]; otherwise, <c>false</c>.
        /// </returns>
        static bool IsStreamCompressed(Stream fs, byte[] expectedSignature)
        {
            // Guards against streams shorter than the signature; Length is the total length, not
            // what remains after the current position.
            if (fs.Length < expectedSignature.Length) // make sure we won't read outside the array
                return false;

            // read the first bytes of the stream using the specified length
            byte[] signatureBuffer = new byte[expectedSignature.Length];

            int toRead = expectedSignature.Length;
            int sumRead = 0;
            // Read may return fewer bytes than asked, so the loop keeps reading until the buffer
            // is full; a zero read means end of stream and returns false without rewinding.
            while (toRead > 0)
            {
                int read = fs.Read(signatureBuffer, sumRead, toRead);
                if (read == 0)
                    return false;
                toRead -= read;
                sumRead += read;
            }
            // Rewinds only after a full read, so the caller sees the stream from its start
            // whenever a signature could be compared.
            fs.Position = 0;

            // compare the current stream bytes with the expected signature bytes
            return signatureBuffer.SequenceEqual(expectedSignature);
        }

        /// <summary>
        /// Convert configurations a list of <see cref="EcConfiguration.ECATConfiguration"/> 
        /// to a a list of <see cref="EcDevice"/>.
        /// </summary>
        /// <param name="configuration">The corresponding <see cref="EcConfiguration"/>.</param>
        /// <param name="cfg">The a configuration of  <see cref="EcConfiguration.ECATConfiguration"/>.</param>
        /// <returns>A list of <see cref="EcDevice"/>.</returns>
        private static List<EcDevice> ToEcDevices(EcConfiguration configuration,
            ECATConfiguration cfg)
        {
            // Each serialized device becomes a new EcDevice and is deserialized with application
            // errors hidden; a cancel from the progress bar stops the loop and returns the devices
            // built so far.
            List<EcDevice> devices = new List<EcDevice>();

            // fill the devices list
            using (var progressBar = EcProgressBar.Create(cfg.Devices.Count))
            {
                foreach (EcDevice.ConfigDevice device in cfg.Devices)
                {
                    EcDevice ecDevice = configuration.CreateDevice(null);
                    ecDevice.AppInstance.HideErrors = true;
                    ecDevice.Deserialize(device);
                    ecDevice.AppInstance.HideErrors = false;
                    devices.Add(ecDevice);
                    // #102611 #118439
                    if (!progressBar.Update())
                        break;
                }
            }
            return devices;
        }

        public static List<EcDevice> UpgradeConfig(Stream inStream, bool isCompressed, string configName,
            EcConfiguration configuration, ECATConfiguration cfg, ref int fileFormatVersion)
        {
            // Two progress steps: the conversion to version 15, done only for older files, and the
            // chain of later steps in UpgradeFromV16.
            int progressBarCount = 2;
            using (var progressBar = EcProgressBar.Create(progressBarCount))
            {
                List<EcDevice> devices = null;

                if (fileFormatVersion < 15)
                {
                    // Global logger and engine switches are saved, set for the old-format
                    // conversion and restored right after it; during the conversion, assertions
                    // and exceptions from the internal error logger are turned off.
                    bool systemAssertOld = EcResources.Logger.InternalError.SystemAssert;
                    bool throwExceptionOld = EcResources.Logger.InternalError.ThrowException;
                    EcResources.Logger.InternalError.SystemAssert = false;
                    EcResources.Logger.InternalError.ThrowException = false;

                    bool enableNiSlotSlavePatchOld = EcEniEngineDefaults.EnableNiSlotSlavePatch;
                    EcEniEngineDefaults.EnableNiSlotSlavePatch = false;

                    bool disableMergeMdpProfileOnRequrestOld = EcEniEngineDefaults.DisableMergeMdpProfileOnRequrest;
                    EcEniEngineDefaults.DisableMergeMdpProfileOnRequrest = true;

                    bool indentXmlFiles = EcEniEngineDefaults.IndentXmlFiles;
                    EcEniEngineDefaults.IndentXmlFiles = true;

                    // Deserialization has already consumed the stream, so it is rewound for
                    // UpgradeToV15, which gets the compression flag so it can decode the stream
                    // itself.
                    inStream.Seek(0, SeekOrigin.Begin);

                    devices = EcConfigurationUpgrade.UpgradeToV15(configuration.AppInstance, inStream, isCompressed, configName);

                    EcResources.Logger.InternalError.SystemAssert = systemAssertOld;
                    EcResources.Logger.InternalError.ThrowException = throwExceptionOld;

                    EcEniEngineDefaults.EnableNiSlotSlavePatch = enableNiSlotSlavePatchOld;
                    EcEniEngineDefaults.DisableMergeMdpProfileOnRequrest = disableMergeMdpProfileOnRequrestOld;
                    EcEniEngineDefaults.IndentXmlFiles = indentXmlFiles;

                    if (devices == null)
                        return null;
                    // From here on, devices holds the converted devices, so the later steps work
                    // on them instead of building from cfg.
                    fileFormatVersion = 15;

                    // Clears the cache kept by the EcConfiguration class of the UpgradeV15
                    // namespace, which is separate from the cache in this file.
                    EcCore.UpgradeV15.EcConfiguration.CleanupEccCache();
                }
                if (!progressBar.Update())
                    return null;

                // devices is passed by reference: if it is still null, the first pending step
                // builds it from cfg.
                if (!UpgradeFromV16(configuration, cfg, ref devices, ref fileFormatVersion))
                    return null;
                if (!progressBar.Update())
                    return null;

                return devices;
            }
        }

        private static bool UpgradeFromV16(EcConfiguration configuration,
            ECATConfiguration cfg, ref List<EcDevice> devices, ref int fileFormatVersion)
        {
            // One progress step per version after 15; if the current version is 20 that makes
            // five, one for each Update call below.
            int progressBarCount = EcDefaultSettings.CfgFileVersionCurrent - 15;
            using (var progressBar = EcProgressBar.Create(progressBarCount))
            {
                // Each hot-connect slave entry whose data is a single uint is widened to three
                // values: the old value, UInt32.MaxValue and the undefined port. For example [5]
                // becomes [5, 4294967295, (uint)EPortUndef]; entries of other lengths stay
                // unchanged.
                if (fileFormatVersion < 16)
                {
                    // Each step builds the device list from cfg only if no earlier step has done
                    // so.
                    if (devices == null)
                        devices = ToEcDevices(configuration, cfg);
                    foreach (EcDevice slave in devices)
                    {
                        foreach (var hcSlave in (from e in slave.Tree.Entries where e.Type == EcTree.EntryType.EHcSlave select e))
                        {
                            if (hcSlave.TypeDataAsUintArray.Length == 1)
                            {
                                EcSlave.SlavePort.PortName port = EcSlave.SlavePort.PortName.EPortUndef;
                                hcSlave.TypeDataAsUintArray = new uint[] { hcSlave.TypeDataAsUint, UInt32.MaxValue, (uint)port };
                            }
                        }
                    }
                    fileFormatVersion = 16;
                }
                if (!progressBar.Update())
                    return false;

                if (fileFormatVersion < 17)
                {
                    if (devices == null)
                        devices = ToEcDevices(configuration, cfg);
                    // ENI errors stay hidden while this step writes settings and are shown again
                    // at its end.
                    HideErrors(devices, true);
                    // Each device gets its own map, which is kept only when that device has
                    // duplicate task ids.
                    var taskIndexMaps = new Dictionary<EcDevice, Dictionary<uint, uint>>();
                    foreach (EcDevice device in devices)
                    {
                        // The map goes from a task's list position to its parsed TaskId, and tasks
                        // with duplicate TaskIds are dropped, keeping the first. For example ids
                        // "1", "2", "1" give the map {0:1, 1:2, 2:1} and the tasks [1, 2]; the
                        // counts 2 and 3 differ, so the list is replaced and the map kept.
                        var taskIndexMap = new Dictionary<uint, uint>();
                        var tasks = new List<EcDeviceCfgSettings.CyclicTask>();
                        foreach (var task in device.SettingsData.Settings.CyclicTasks)
                        {
                            taskIndexMap.Add((uint)device.SettingsData.Settings.CyclicTasks.IndexOf(task),
                                uint.Parse(task.TaskId));
                            if (!tasks.Any(t => t.TaskId.Equals(task.TaskId)))
                                tasks.Add(task);
                        }
                        if (tasks.Count != device.SettingsData.Settings.CyclicTasks.Count)
                        {
                            device.SettingsData.Settings.CyclicTasks.Clear();
                            device.SettingsData.Settings.CyclicTasks.AddRange(tasks);
                            device.SettingsData.Write(device.SettingsData.Settings, false);
                            taskIndexMaps[device] = taskIndexMap;
                        }
                        else
                        {
                            // Devices without duplicates keep no map, so their sync unit task
                            // indexes are used unchanged in the next loop.
                            taskIndexMap.Clear();
                        }
                    }

                    foreach (EcDevice device in devices)
                    {
                        Dictionary<uint, uint> taskIndexMap;
                        if (!taskIndexMaps.TryGetValue(device, out taskIndexMap))
                            taskIndexMap = new Dictionary<uint, uint>();
                        // Every slave sync unit with a non-zero task index becomes a pair. A
                        // device that had duplicates translates the index through its map, so
                        // index 2 with the map above becomes task 1. Pairs are appended to the
                        // existing list and written back once per device.
                        foreach (EcSlave slave in device.Slaves)
                        {
                            List<EcSlaveCfgPdo.SyncUnit> msus = slave.PdosData.SyncUnits;
                            foreach (EcSlaveCfgPdo.SyncUnit msu in msus)
                            {
                                if (msu.CyclicTaskIdx != 0)
                                {
                                    var pair = new EcDeviceCfgCyclicTasks.SyncUnitPair()
                                    {
                                        SlaveAddress = slave.Address,
                                        SlaveSu = msus.IndexOf(msu),
                                        SyncUnit = msu.CyclicTaskIdx
                                    };
                                    if (taskIndexMap.Count > 0 && taskIndexMap.ContainsKey(msu.CyclicTaskIdx))
                                    {
                                        pair.SyncUnit = taskIndexMap[msu.CyclicTaskIdx];
                                    }
                                    device.CyclicTasksData.SyncUnitPairs.Add(pair);
                                }
                            }
                        }
                        device.CyclicTasksData.Write(device.CyclicTasksData.MasterSyncUnits,
                            device.CyclicTasksData.SyncUnitPairs, false);
                    }

                    HideErrors(devices, false);
                    fileFormatVersion = 17;
                }
                if (!progressBar.Update())
                    return false;

                if (fileFormatVersion < 18)
                {
                    if (devices == null)
                        devices = ToEcDevices(configuration, cfg);
                    HideErrors(devices, true);
                    foreach (EcDevice device in devices)
                    {
                        foreach (var msu in device.CyclicTasksData.MasterSyncUnits)
                        {
                            // Master sync units with ids below the user-defined range move to the
                            // largest id + 1, but never below UserDefinedSyncUnitId, and every
                            // pair that pointed at the old id is redirected. With limit L, the ids
                            // {1, L+3} turn id 1 into L+4.
                            if (msu.SyncUnitId < EcEniDeviceCyclicTasks.UserDefinedSyncUnitId)
                            {
                                ushort old = msu.SyncUnitId;
                                // The maximum is computed again each time, so two low ids in one
                                // device get consecutive new ids.
                                msu.SyncUnitId = (ushort)(device.CyclicTasksData.MasterSyncUnits.Max(s => s.SyncUnitId) + 1);
                                if (msu.SyncUnitId < EcEniDeviceCyclicTasks.UserDefinedSyncUnitId)
                                    msu.SyncUnitId = EcEniDeviceCyclicTasks.UserDefinedSyncUnitId;

                                foreach (var p in device.CyclicTasksData.SyncUnitPairs)
                                {
                                    if (p.SyncUnit == old)
                                        p.SyncUnit = msu.SyncUnitId;
                                }
                            }
                        }
                        device.CyclicTasksData.Write(device.CyclicTasksData.MasterSyncUnits,
                            device.CyclicTasksData.SyncUnitPairs, false);

                        // A snapshot of the pairs taken before the groups are handled, used to
                        // look up old task ids; pairs added below do not enter it.
                        var sus = device.CyclicTasksData.SyncUnitPairs.ToList();

                        // True only when there are at least two groups and all of them share the
                        // first group's MsuId.
                        bool hasMultiSuGroup =
                            (device.GroupsData.Groups.Count > 1 &&
                            device.GroupsData.Groups.Count(g => g.MsuId == device.GroupsData.Groups[0].MsuId) ==
                            device.GroupsData.Groups.Count);

                        ushort msuId = 10;

                        // Groups get ids 10, 11, … when their MsuId is 0, or all groups do when
                        // they shared a single id. Three groups with MsuId 4 become 10, 11 and 12;
                        // two groups with 0 and 7 become 10 and 7.
                        foreach (var g in device.GroupsData.Groups)
                        {
                            if (g.MsuId == 0 || hasMultiSuGroup)
                                g.MsuId = msuId++;

                            // An empty name is filled from HcGroupName, or from the group's
                            // position, as in "Group 2", and HcGroupName is then cleared; groups
                            // that already had a name keep their HcGroupName.
                            if (string.IsNullOrEmpty(g.Name))
                            {
                                if (string.IsNullOrEmpty(g.HcGroupName))
                                    g.Name = $"Group {device.GroupsData.Groups.IndexOf(g)}";
                                else
                                    g.Name = g.HcGroupName;

                                g.HcGroupName = "";
                            }
                            device.GroupsData.Update(g);

                            List<EcDeviceCfgCyclicTasks.SyncUnitPair> allPairsOfGroup = new List<EcDeviceCfgCyclicTasks.SyncUnitPair>();
                            // A pair is made for each sync unit of every member slave; only an old
                            // pair from the snapshot with a task id from 1 to 9, for the same
                            // slave and unit, passes its task id on, otherwise SyncUnit keeps the
                            // new pair's default.
                            var members = device.GroupsData.GroupToSlaves(g);

                            foreach (var member in members)
                            {
                                foreach (var su in member.PdosData.SyncUnits)
                                {
                                    EcDeviceCfgCyclicTasks.SyncUnitPair newSp = new EcDeviceCfgCyclicTasks.SyncUnitPair();
                                    newSp.SlaveAddress = member.Address;
                                    newSp.SlaveSu = member.PdosData.SyncUnits.IndexOf(su);

                                    // hgc (old) pairs uses cycTaskIds of pds (SyncUnitPairs) when found take it
                                    var oldHgcPair = sus.FirstOrDefault(s => (s.SlaveAddress == member.Address) &&
                                        (s.SlaveSu == newSp.SlaveSu) && s.SyncUnit > 0 && s.SyncUnit < 10);
                                    if (oldHgcPair != null)
                                        newSp.SyncUnit = oldHgcPair.SyncUnit;
                                    allPairsOfGroup.Add(newSp);
                                }
                            }

                            // When all pairs share one task id above zero, it moves to the group's
                            // TaskId. When they differ, each pair with a task id replaces the
                            // device's pairs for that slave and unit, and pairs with 0 are left
                            // out. So 3, 3, 3 sets TaskId 3, while 3, 0 rewrites only the pair
                            // with 3.
                            if (allPairsOfGroup.Count > 0)
                            {
                                if (allPairsOfGroup.Count(s => s.SyncUnit == allPairsOfGroup[0].SyncUnit) == allPairsOfGroup.Count)
                                {
                                    if (allPairsOfGroup[0].SyncUnit > 0)
                                    {
                                        g.TaskId = (ushort)allPairsOfGroup[0].SyncUnit;
                                        device.GroupsData.Update(g);
                                    }
                                }
                                else
                                {
                                    foreach (var p in allPairsOfGroup)
                                    {
                                        if (p.SyncUnit > 0)
                                        {
                                            EcDeviceCfgCyclicTasks.RemoveSyncUnitPairs(device.CyclicTasksData.SyncUnitPairs,
                                                p.SlaveAddress, p.SlaveSu);
                                            device.CyclicTasksData.SyncUnitPairs.Add(p);
                                        }
                                    }
                                    device.CyclicTasksData.Write(device.CyclicTasksData.MasterSyncUnits,
                                        device.CyclicTasksData.SyncUnitPairs, false);
                                }
                            }
                        }
                    }
                    HideErrors(devices, false);
                    fileFormatVersion = 18;
                }
                if (!progressBar.Update())
                    return false;

                if (fileFormatVersion < 19)
                {
                    if (devices == null)
                        devices = ToEcDevices(configuration, cfg);
                    HideErrors(devices, true);
                    foreach (EcDevice device in devices)
                    {
                        // The mode stored in the older field is copied into Mode by an enum cast
                        // of its numeric value, then written back.
                        device.SettingsData.Settings.Mode = (EcDeviceCfgSettings.MasterMode)device.SettingsData.Settings.ModeUntilV28;
                        device.SettingsData.Write(device.SettingsData.Settings, false);
                    }
                    HideErrors(devices, false);
                    fileFormatVersion = 19;
                }
                if (!progressBar.Update())
                    return false;

                if (fileFormatVersion < 20)
                {
                    if (devices == null)
                        devices = ToEcDevices(configuration, cfg);
                    foreach (EcDevice device in devices)
                    {
                        foreach (EcSlave slave in device.Slaves)
                        {
                            // Marks the ESI slave cache of each slave's app instance as modified,
                            // whether or not XML slave support is on.
                            slave.EniSlave.Device.AppInstance.EsiSlaveCache.Modified = true;
                        }
                    }

                    if (EcEniEngineDefaults.EnableXmlSlaveSupport)
                    {
                        HideErrors(devices, true);
                        foreach (EcDevice device in devices)
                        {
                            foreach (EcSlave slave in device.Slaves)
                            {
                                if (slave.XmlSlaveData.IsSupported)
                                {
                                    // Only these two slave types are remapped. Each module string
                                    // "a,b" at position i is written into the two sub entries of
                                    // entry 0x1000 + i, so the second string goes to entry 0x1001.
                                    // Strings that do not split into exactly two parts, and
                                    // entries without exactly two sub entries, are skipped.
                                    if (slave.XmlSlaveData.TabName.Equals("EL6631-0010")
                                        || slave.XmlSlaveData.TabName.Equals("EL6731-0010"))
                                    {
                                        // The variables are captured before the module mapping and
                                        // the dependency update, so the renaming below works on
                                        // the variables as they were before the upgrade.
                                        var vars = slave.VariablesData.Variables.ToArray();
                                        var modules = new List<string>();
                                        EcEniSlaveXml.GenerateModuleMappingForUpgrade(slave.EniSlave, modules);
                                        for (int i = 0; i < modules.Count; ++i)
                                        {
                                            var keyValue = modules[i].Split(',');
                                            if (keyValue.Length == 2)
                                            {
                                                var entry = slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 0x1000 + i);
                                                if (entry != null && entry.SubEntries.Count == 2)
                                                {
                                                    slave.XmlSlaveData.Write(entry.SubEntries[0], keyValue[0], true);
                                                    slave.XmlSlaveData.Write(entry.SubEntries[1], keyValue[1], true);
                                                }
                                            }
                                        }
                                        if (modules.Count > 0)
                                            slave.UpdateSlaveDependencies(false);

                                        if (vars.Length > 0)
                                        {
                                            // With the complete-name setting on, the name is the
                                            // custom name or, if that is empty, the path plus the
                                            // name; with it off, only the plain name is used.
                                            var isComplete = device.Emi.MasterGrp["EditCompleteVariableName"].GetAsBoolean(EcEmiProperty.EObject.EValue);
                                            foreach (var v in vars)
                                            {
                                                var name = isComplete ? string.IsNullOrEmpty(v.CustomName) ? v.Path + v.Name : v.CustomName : v.Name;
                                                slave.VariablesData.WriteName(v, name, isComplete, true);
                                            }
                                            slave.UpdateSlaveDependencies(false);
                                        }
                                    }
                                }
                            }
                        }
                        HideErrors(devices, false);
                    }
                    fileFormatVersion = 20;
                }
                if (!progressBar.Update())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the ENI error-hiding flag on every device; the upgrade steps call it with true
        /// before their writes and with false afterwards.
        /// </summary>
        private static void HideErrors(List<EcDevice> devices, bool hide)
        {
            foreach (EcDevice device in devices)
            {
                device.EniFile.HideErrors = hide;
            }
        }

        #endregion

        #region Nested type: Metadata

        /// <summary>
        /// Meta data of the configuration project file
        /// </summary>
        public class Metadata
        {
            /// <summary>
            /// Plain string properties that the serializer reads and writes; FileFormatVersion must
            /// be set before GetFileFormatVersion is called.
            /// </summary>
            public string FileFormatVersion { get; set; }
            public string FileCreationDate { get; set; }
            public string FileCreator { get; set; }
            public string ProgramBuild { get; set; }
            public string ComputerName { get; set; }
            public string OemData { get; set; }

            public int GetFileFormatVersion()
            {
                // Only the part before the first dot counts, so "17.0" and "17" both give 17; text
                // that does not parse, such as an empty string, falls back to 1, which is below
                // every version check in UpgradeConfig.
                string[] version = FileFormatVersion.Split(new char[] { '.' });
                int fileFormatVersion;
                if (version.Length != 0 && int.TryParse(version[0], out fileFormatVersion))
                    return fileFormatVersion;

                return 1;
            }
        }
        #endregion

        #region Nested Structures ---------------------------------------------

        /// <summary>
        /// A serialized XML task. 
        /// </summary>
        public class Task
        {
            /// <summary>
            /// Type of the task. EcTask.Type
            /// </summary>
            public uint Type { get; set; }

            /// <summary>
            /// The task data of the task. EcTask.Data
            /// </summary>
            public string[] Data { get; set; }
        }

        /// <summary>
        /// The EtherCAT configuration serialize structure.
        /// </summary>
        public class ECATConfiguration
        {
            /// <summary>
            /// Root object of the project file: the metadata plus one ConfigDevice per device.
            /// </summary>
            public Metadata Metadata { get; set; }
            public List<EcDevice.ConfigDevice> Devices { get; set; }
            public ECATConfiguration()
            {
                // Set up here so SaveToStream can add devices without a null check.
                Devices = new List<EcDevice.ConfigDevice>();
            }
        }

        #endregion

        #region #209017: Avoid costly reloading of configurations opened and further processed via ITE API
        // Each entry keeps the loaded configuration together with its file data
        // and, if the file was upgraded on loading, the original file data.

        private class EccCacheImpl
        {
            /// <summary>
            /// One cache entry. ConfigFile holds the bytes as loaded or, after an upgrade, as saved
            /// again; ConfigFileOld holds the original bytes, only for upgraded files;
            /// Configuration is null when a failed load was cached.
            /// </summary>
            private class Elem
            {
                public byte[] ConfigFileOld { get; set; }
                public byte[] ConfigFile { get; set; }
                public EcConfiguration Configuration { get; set; }
            }
            /// <summary>
            /// Searched linearly with byte-by-byte comparison, so the cost of a lookup grows with
            /// the number of entries and the file sizes.
            /// </summary>
            private readonly List<Elem> _entries;
            private EccCacheImpl()
            {
                _entries = new 	List<Elem>();
            }

            #region API
            private static EccCacheImpl _instance;
            public static EccCacheImpl Instance
            {
                get
                {
                    // Created on first access and then shared by all static cache methods of
                    // EcConfiguration.
                    return _instance ?? (_instance = new EccCacheImpl());
                }
            }

            public void Cleanup()
            {
                // Entries kept for failed loads have no configuration to dispose and are only
                // removed.
                foreach (var elem in _entries)
                {
                    if (elem.Configuration != null)
                        elem.Configuration.AppInstance.Dispose();
                }
                _entries.Clear();
            }

            public bool IsLoaded(byte[] configFile)
            {
                return (_entries.FirstOrDefault(e => e.ConfigFile.SequenceEqual(configFile) ||
                    (e.ConfigFileOld != null && e.ConfigFileOld.SequenceEqual(configFile))) != null);
            }

            public byte[] GetUpgradedConfig(byte[] configFile)
            {
                var item = _entries.FirstOrDefault(e => e.ConfigFileOld != null && e.ConfigFileOld.SequenceEqual(configFile));
                return item != null ? item.ConfigFile : null;
            }

            // configFile is accessed readonly, so it can stay in place
            public EcConfiguration Load(byte[] configFile, bool skipAddOnError)
            {
                // The argument assert yields true on failure, so a null array returns null.
                if (
	                EcResources.Logger.InternalError.AssertArgument(configFile != null, "EccCacheImpl.Load(): configFile is null!"))
                    return null;
                // check if file has already been loaded
                var item = _entries.FirstOrDefault(e => e.ConfigFile.SequenceEqual(configFile) ||
                    (e.ConfigFileOld != null && e.ConfigFileOld.SequenceEqual(configFile)));
                if (item != null)
                    return item.Configuration;

                // create copy version in order to detect whether the file has been upgraded on loading
                bool wasUpgraded;
                // Each cache miss gets its own application instance; its Configuration does the
                // load, and Cleanup later disposes that instance.
                EcAppInstance newConfig = new EcAppInstance(null, null);

                // The MemoryStream wraps the caller's array without copying it; Load normally
                // disposes the stream through its own using, and this using repeats that
                // harmlessly.
                using (var strm = new MemoryStream(configFile))
                {
	                // A failed load drops newConfig, so a null configuration is what gets cached
	                // or returned below.
	                if (!newConfig.Configuration.Load(strm, "", out wasUpgraded))
		                newConfig = null;
                }
                // store both configs to the cache
                byte[] configFileOld = null;
                // An upgraded file is saved again without a creation date, and the entry is then
                // keyed on both the original bytes and this saved image; if that save fails, only
                // the original bytes are stored, as ConfigFile.
                if (wasUpgraded && newConfig != null)
                {
                    // attention: data might already be altered by some core code, so we can't store it in unaltered form!
                    // therefore: Store original one in Save(true) mode to prevent the alterations!!!
                    using (var memStreamCopy = new MemoryStream())
                    {
                        if (newConfig.Configuration.Save(memStreamCopy, true))
                        {
                            configFileOld = configFile;
                            configFile = memStreamCopy.ToArray();
                        }
                    }
                }
                var payLoad = newConfig != null ? newConfig.Configuration : null;
                // With skipAddOnError a failed load returns null without an entry, so the next
                // call tries again; otherwise the failure is cached, and later calls with the same
                // bytes get null at once.
                if (payLoad == null &&  skipAddOnError)
                    return null;

                _entries.Add(new Elem()
                {
                    ConfigFile = configFile,
                    ConfigFileOld = configFileOld,
                    Configuration = payLoad,
                });

                return payLoad;

            }
            #endregion
        }
        #endregion
    }
}
