/*
 * Reads and writes a device configuration file kept as optionally gzip-compressed serialized XML.
 * Loading rewrites namespace prefixes line by line into a temporary stream and deserializes it
 * into the nested ECATConfiguration, Device and Task classes. It then steps the data through the
 * file format upgrades one version at a time and rebuilds live EcDevice objects with their EMI,
 * ESI and ECC caches, tasks and custom properties. Saving goes the other way and always writes
 * current-version gzip output. A process-wide cache keyed by the raw file bytes keeps read-only
 * configurations together with their upgraded bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Xml;
using EcEniEngine;
using EcResources.Logger;

using LogManager = EcResources.Logger.LogManager;
using Logger = EcResources.Logger;

// ReSharper disable InconsistentNaming

namespace EcCore.UpgradeV15
{
    /// <summary>
    /// Owns the device list of one application instance. All deserialized data ends up in Devices,
    /// and ConfigInfo is set only when a load passes its version checks.
    /// </summary>
    public class EcConfiguration
    {
        /// <summary>
        /// Both flags are constants, so only one branch of the save compression choice and of the
        /// ESI cache format choice is ever taken.
        /// </summary>
        private const bool CompressConfigFile = true;
        private const bool SaveEsiCacheDataAsXml = false;
        /// <summary>
        /// Optional transform for the ESI cache bytes: Save is applied when writing and Load when
        /// reading. Create leaves it null, so the bytes are stored unchanged in that case.
        /// </summary>
        private readonly ICacheHandler _cacheHandler;

        public EcAppInstance AppInstance { get; private set; }

        public List<EcDevice> Devices { get; set; }

        /// <summary>
        /// Metadata of the last successful load. It stays unchanged when a load fails before the
        /// metadata checks pass.
        /// </summary>
        public Metadata ConfigInfo { get; private set; }

        /// <summary>
        /// Private, so instances come from Create; a new configuration starts with an empty device
        /// list.
        /// </summary>
        private EcConfiguration(EcAppInstance appInstance, ICacheHandler cacheHandler = null)
        {
            AppInstance = appInstance;
            Devices = new List<EcDevice>();
            _cacheHandler = cacheHandler;
        }

        //----------- Device management
        public EcDevice CreateDevice(EcEmi emi)
        {
            // Only builds the device; it is not added to Devices until AddDevice is called.
            return EcDevice.CreateDefaultDevice(AppInstance, emi);
        }

        /// <summary>
        /// Appends without a duplicate check, so the same device can be listed twice.
        /// </summary>
        public bool AddDevice(EcDevice device)
        {
            // A true result from Assert is treated as failure: the method returns false and the
            // list is not touched.
            if (Logger.InternalError.Assert(device != null, "AddDevice: device is null!"))
            {
                return false;
            }

            Devices.Add(device);
            return true;
        }

        /// <summary>
        /// Returns true for any non-null device, whether or not it was in the list.
        /// </summary>
        public bool RemoveDevice(EcDevice device)
        {
            if (Logger.InternalError.Assert(device != null, "RemoveDevice: device is null!"))
            {
                return false;
            }

            // List.Remove drops only the first matching entry.
            Devices.Remove(device);

            return true;
        }

        public void Reset()
        {
            Devices.Clear();
        }

        //----------- Device management

        //----------- Static

        public static EcConfiguration Create(EcAppInstance appInstance)
        {
            // The only shown way to build an instance, and it passes no cache handler.
            return new EcConfiguration(appInstance);
        }

        #region ECC Cache

        /// <summary>
        /// True when the bytes match either the stored or the pre-upgrade bytes of a cached entry,
        /// including an entry whose load failed.
        /// </summary>
        public static bool IsReadOnlyConfigurationLoaded(byte[] configFile)
        {
            return EccCacheImpl.Instance.IsLoaded(configFile);
        }

        public static void CleanupEccCache()
        {
            EccCacheImpl.Instance.Cleanup();
        }

        /// <summary>
        /// Returns the whole file as a byte array, or null when the file is missing (silently) or
        /// reading fails (logged).
        /// </summary>
        public static byte[] LoadConfigurationIntoMemory(string fileName)
        {
            Stream file = null;
            try
            {
                using (var ms = new MemoryStream())
                {
                    // Assigned inside the try so the finally block can close the file even when
                    // copying throws.
                    file = File.OpenRead(fileName);
                    EcXmlUtility.CopyStream(file, ms);
                    return ms.ToArray();
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception ex)
            {
                LogManager.GlobalLogger.LogException(
                    "EcConfiguration.LoadConfigurationIntoMemory('" + fileName + "')", ex);
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the upgraded bytes only when the argument matches the pre-upgrade bytes of a
        /// cached entry; otherwise it returns null.
        /// </summary>
        public static byte[] GetUpgradedConfigForRead(byte[] configFile)
        {
            return EccCacheImpl.Instance.GetUpgradedConfig(configFile);
        }

        /// <summary>
        /// Returns the cached configuration for these bytes, loading and caching it first when
        /// needed. With skipAddOnError, a failed load is not remembered.
        /// </summary>
        public static EcConfiguration LoadConfigurationForRead(byte[] configFile, bool skipAddOnError = false)
        {
            return EccCacheImpl.Instance.Load(configFile, skipAddOnError);
        }

        #endregion ECC Cache

        //----------- Static

        public bool Load(string fileName, string configName)
        {
            bool wasUpgraded;
            return Load(fileName, configName, out wasUpgraded);
        }

        /// <summary>
        /// Opens the file read-only and delegates to the stream overload. A missing file returns
        /// false without logging, and any other exception is logged. wasUpgraded is set false first
        /// so it has a value on every path.
        /// </summary>
        private bool Load(string fileName, string configName, out bool wasUpgraded, bool hideWarnings = false, bool skipCleanup = false)
        {
            Stream file = null;
            wasUpgraded = false;
            try
            {
                file = File.Open(fileName, FileMode.Open, FileAccess.Read);
                return Load(file, configName, out wasUpgraded, hideWarnings, skipCleanup);
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception ex)
            {
                LogManager.GlobalLogger.LogException("EcConfiguration.Load('" + fileName + "')", ex);
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Same as the full stream overload, but the upgrade flag is thrown away.
        /// </summary>
        public bool Load(Stream inStream, string configName, bool hideWarnings = false)
        {
            bool wasUpgraded;
            return Load(inStream, configName, out wasUpgraded, hideWarnings);
        }

        /// <summary>
        /// Decompresses when needed, rewrites type names line by line into a temporary stream, and
        /// hands that to LoadV15. The using blocks dispose the passed stream, directly or through
        /// the GZipStream, before the method returns.
        /// </summary>
        public bool Load(Stream inStream, string configName, out bool wasUpgraded, bool hideWarnings = false, bool skipCleanup = false)
        {
            // The gzip check reads the first three bytes and rewinds to position 0, so the input
            // must be seekable.
            using (var stream = IsStreamGzipCompressed(inStream)
                        ? new GZipStream(inStream, CompressionMode.Decompress)
                        : inStream)
            {
                // Holds the rewritten XML text so LoadV15 can seek and read it again from the
                // start.
                var wholeXmlStream = new TempFileStream();
                using (var file = new StreamWriter(wholeXmlStream))
                {
                    var sr = new StreamReader(stream, Encoding.UTF8);
                    string lineRead;
                    while ((lineRead = sr.ReadLine()) != null)
                    {
                        // Maps serialized type names onto this namespace. For example,
                        // "EcCore.EcDevice" becomes "EcCore.UpgradeV15.EcDevice". Lines that
                        // already hold the longer prefix are skipped so they do not become
                        // "EcCore.UpgradeV15.UpgradeV15.".
                        if (lineRead.IndexOf("EcCore.UpgradeV15.") == -1)
                        {
                            lineRead = lineRead.Replace("EcCore.", "EcCore.UpgradeV15.");
                        }

                        file.WriteLine(lineRead);
                    }

                    file.Flush();
                    // The writer must be flushed and the stream rewound, or LoadV15 would start
                    // reading at the end of the written data.
                    wholeXmlStream.Position = 0;

                    return LoadV15(wholeXmlStream, configName, out wasUpgraded, hideWarnings, skipCleanup);
                }
            }
        }

        /// <summary>
        /// Deserializes the configuration, upgrades it version by version until it reaches the
        /// version after 9, and checks the version, task types, build, machine and product data. It
        /// then builds Devices and updates dependencies. Any exception is logged and gives false.
        /// Devices is only replaced near the end, except for the v8 step, which assigns it early.
        /// </summary>
        private bool LoadV15(Stream inStream, string configName, out bool wasUpgraded, bool hideWarnings = false, bool skipCleanup = false)
        {
            // The rewritten stream is plain text, so this check normally finds no gzip header. The
            // flag is still passed to LoadV1 so it reads the stream the same way.
            bool isGZipped = IsStreamGzipCompressed(inStream);
            wasUpgraded = false;
            // Rewinds after the header check so deserialization starts at the first byte.
            inStream.Position = 0;

            // Four steps, matching the four Update calls. Whenever Update returns false, the load
            // stops and returns false.
            using (var progressBar = EcProgressBar.Create(4))
            using (var stream = isGZipped
                                    ? new GZipStream(inStream, CompressionMode.Decompress)
                                    : inStream)
            {
                try
                {
                    // A result that is not an ECATConfiguration gives null here and is reported as
                    // an incompatible file version.
                    var config = EcTypeSerializer.Instance.SerializerFromType(typeof(ECATConfiguration))
                                                 .Deserialize(stream) as ECATConfiguration;
                    if (config == null)
                    {
                        AppInstance.Notify(EcCoreCode.EErrInCompatibleConfigFileVersion, 0,
                                           EcDefaultSettings.CfgFileVersionCurrent);
                        return false;
                    }

                    if (!progressBar.Update())
                    {
                        return false;
                    }

                    List<EcDevice> devices = null;

                    // Takes the major part of FileFormatVersion, for example "7.0" gives 7. Each
                    // block below checks the current value, so one load can run several
                    // consecutive steps.
                    int lastFileVersion = config.Metadata.GetFileFormatVersion();

                    // Versions 2 and below are re-read from the start of the stream by LoadV1 and
                    // then go straight to v4. If LoadV1 returns null, the version stays at 2 or
                    // below, no later step matches, and the final version check rejects the file.
                    if (lastFileVersion <= 2)
                    {
                        // apply upgrade1 to 4
                        wasUpgraded = true;
                        inStream.Position = 0;
                        var upgradedConfig = EcConfigurationUpgrade.LoadV1(AppInstance, inStream, configName, isGZipped);
                        // Null from LoadV1 leaves devices null as well, so later steps would
                        // rebuild them from the deserialized data.
                        if (upgradedConfig != null)
                        {
                            devices = upgradedConfig;
                            EcConfigurationUpgrade.UpgradeToV4(devices);
                            lastFileVersion = 4;
                        }
                    }

                    if (lastFileVersion == 3)
                    {
                        // A v3 file without any device custom properties only has its version
                        // raised to 4, so the v4 block below still runs. With properties, the
                        // devices are built and upgraded to v4 and v5 here, so the v4 block is
                        // skipped.
                        wasUpgraded = true;

                        // Apply upgrade v3 to v4
                        if (config.Devices.Sum(device => device.CustomProperties.Count) == 0)
                        {
                            lastFileVersion = 4;
                        }
                        else
                        {
                            if (devices == null)
                            {
                                devices = ToEcDevices(AppInstance, config, hideWarnings, _cacheHandler);
                            }
                            EcConfigurationUpgrade.UpgradeToV4(devices);

                            EcConfigurationUpgrade.UpgradeToV5(devices);
                            lastFileVersion = 5;
                        }
                    }

                    // The v4 to v5 upgrade only changes anything when some device has
                    // ECopySlave tasks. Without any, only the version number moves
                    // forward.
                    if (lastFileVersion == 4)
                    {
                        wasUpgraded = true;

                        // Counts tasks of type ECopySlave over all devices in the deserialized
                        // data, not in the possibly already built devices list.
                        bool hasInternalTasks =
                            config.Devices.Sum(
                                    device =>
                                    device.Tasks.Count(task => task.Type == (uint) EcTaskList.EType.ECopySlave))
                            > 0;

                        // Apply upgrade v4 to v5
                        if (!hasInternalTasks)
                        {
                            lastFileVersion = 5;
                        }
                        else
                        {
                            if (devices == null)
                            {
                                devices = ToEcDevices(AppInstance, config, hideWarnings, _cacheHandler);
                            }
                            EcConfigurationUpgrade.UpgradeToV5(devices);
                            lastFileVersion = 5;
                        }
                    }

                    // From v5 on, each step builds the devices if no earlier step did. The v5 step
                    // appends " (ModuleType)" to each MDP module name that lacks it, for example
                    // "Term 1" with type "AI" becomes "Term 1 (AI)".
                    if (lastFileVersion == 5)
                    {
                        wasUpgraded = true;

                        if (devices == null)
                        {
                            devices = ToEcDevices(AppInstance, config, hideWarnings, _cacheHandler);
                        }

                        foreach (var device in devices)
                        {
                            foreach (
                                var slave in
                                    device.Slaves.Where(
                                        s => s.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp)))
                            {
                                foreach (var slotModule in slave.MdpData.SlotModulePairs)
                                {
                                    // EndsWith makes this idempotent: a name that already ends
                                    // with the suffix is left as it is.
                                    string namePart = string.Format(" ({0})", slotModule.ModuleEntry.ModuleType);
                                    if (!slotModule.Name.EndsWith(namePart))
                                    {
                                        slave.MdpData.SetCustomModuleName(slotModule.Slot, slotModule.Name + namePart, true);
                                    }
                                }
                            }
                        }

                        lastFileVersion = 6;
                    }

                    // Dependencies are updated before UpgradeToV7 inspects the devices. When it
                    // reports a change, every device gets an ERebuildEni task, and dependencies
                    // are updated again so they include the new task.
                    if (lastFileVersion == 6)
                    {
                        wasUpgraded = true;

                        if (devices == null)
                        {
                            devices = ToEcDevices(AppInstance, config, hideWarnings, _cacheHandler);
                        }

                        UpdateDeviceDependencies(devices);
                        if (EcConfigurationUpgrade.UpgradeToV7(devices))
                        {
                            foreach (var device in devices)
                            {
                                device.TaskList.Add(EcTaskList.EType.ERebuildEni);
                            }

                            UpdateDeviceDependencies(devices);
                        }

                        lastFileVersion = 7;
                    }

                    if (lastFileVersion == 7)
                    {
                        wasUpgraded = true;

                        if (devices == null)
                        {
                            devices = ToEcDevices(AppInstance, config, hideWarnings, _cacheHandler);
                        }

                        //remove potential ref clock from all slave settings
                        foreach (var device in devices)
                        {
                            foreach (var slave in device.Slaves)
                            {
                                //was an optional field before v8
                                if (slave.EniSlave.SettingsData.Settings.PotentialRefClock != null)
                                {
                                    // After clearing the field, the settings are written back;
                                    // otherwise the change would stay in the in-memory object
                                    // only.
                                    slave.EniSlave.SettingsData.Settings.PotentialRefClock = null;
                                    slave.EniSlave.SettingsData.Write(slave.EniSlave.SettingsData.Settings, false);
                                }
                            }
                        }

                        lastFileVersion = 8;
                    }

                    if (lastFileVersion == 8)
                    {
                        wasUpgraded = true;

                        if (devices == null)
                        {
                            devices = ToEcDevices(AppInstance, config, hideWarnings, _cacheHandler);
                        }

                        // UpgradeToV9 works on this instance's Devices rather than on a list
                        // argument, so the list is assigned before the call and read back
                        // afterwards, in case the step replaced it.
                        Devices = devices;
                        EcConfigurationUpgrade.UpgradeToV9(this);
                        devices = Devices;

                        lastFileVersion = 9;


                    }

                    if (lastFileVersion == 9)
                    {
                        wasUpgraded = true;

                        if (devices == null)
                        {
                            devices = ToEcDevices(AppInstance, config, hideWarnings, _cacheHandler);
                        }

                        // The v10 step only does work when some device has an alias add, edit or
                        // delete task. In that case it follows the same update, ERebuildEni and
                        // update sequence as the v7 step.
                        if (
                            devices.Any(
                                device =>
                                device.TaskList.Items.Any(
                                    t =>
                                    t.Type == EcTaskList.EType.EAddAlias || t.Type == EcTaskList.EType.EEditAlias ||
                                    t.Type == EcTaskList.EType.EDeleteAlias)))
                        {
                            UpdateDeviceDependencies(devices);
                            if (EcConfigurationUpgrade.UpgradeToV10(devices))
                            {
                                foreach (var device in devices)
                                {
                                    device.TaskList.Add(EcTaskList.EType.ERebuildEni);
                                }

                                UpdateDeviceDependencies(devices);
                            }
                        }

                        lastFileVersion = 10;
                    }

                    //last migration has to set fileVersion to EcCfgFileVersionCurrent
                    if (lastFileVersion != EcDefaultSettings.CfgFileVersionCurrent)
                    {
                        // The chain ends at the version after 9, so a file newer than that, or an
                        // old file whose LoadV1 failed, ends here. The message reports the file's
                        // original version.
                        AppInstance.Notify(EcCoreCode.EErrInCompatibleConfigFileVersion, config.Metadata.GetFileFormatVersion(),
                                           EcDefaultSettings.CfgFileVersionCurrent);
                        return false;
                    }

                    //Check for unknown task IDs to recognize EC-Master configurations
                    int lastType;
                    // Filled by HasOnlyKnownTasksIds with the last accepted type and the first
                    // rejected type of its range.
                    int firstInvalidType;
                    if (!HasOnlyKnownTasksIds(config, out lastType, out firstInvalidType))
                    {
                        // For example, last type 37 and rejected type 42 give ".037" and ".042.".
                        // These are appended to the current and to the file's version numbers in
                        // the message.
                        var lastSupportedVer = string.Format(".{0:D3}", lastType);
                        var configVer = string.Format(".{0:D3}.", firstInvalidType);

                        AppInstance.Notify(EcCoreCode.EErrInCompatibleConfigFileVersion,
                                           config.Metadata.GetFileFormatVersion() + configVer, EcDefaultSettings.CfgFileVersionCurrent + lastSupportedVer);
                        return false;
                    }

                    // verify product/program version
                    if (!config.Metadata.ProgramBuild.Equals(EcEniEngineDefaults.AssemblyVersionString))
                    {
                        AppInstance.Notify(EcCoreCode.EInfConfigFileVersion, config.Metadata.ProgramBuild);
                    }

                    if (!String.IsNullOrEmpty(config.Metadata.ComputerName) && !config.Metadata.ComputerName.Equals(Environment.MachineName))
                    {
                        AppInstance.Notify(EcCoreCode.EWrnConfigFileFromOtherComputer);
                    }

                    // Null product data on either side counts as an empty string, so two missing
                    // values compare equal and raise no warning.
                    var cfgProductVersionData = config.Metadata.OemData ?? "";
                    var productVersionData = EcEniEngineApp.GetProductVersionData(cfgProductVersionData) ?? "";
                    if (!cfgProductVersionData.Equals(productVersionData) )
                    {
                        AppInstance.Notify(EcCoreCode.EWrnConfigFileFromOtherProductVersion);
                    }

                    ConfigInfo = config.Metadata;

                    if (!progressBar.Update())
                    {
                        return false;
                    }

                    // A current-version file runs no upgrade step, so its devices are only built
                    // here.
                    Devices = devices ?? ToEcDevices(AppInstance, config, hideWarnings, _cacheHandler);

                    if (!progressBar.Update())
                    {
                        return false;
                    }

                    // Runs on the final list, even when an upgrade step already updated
                    // dependencies, with hideWarnings controlling only the second pass.
                    UpdateDeviceDependencies(Devices, hideWarnings);
                    if (!hideWarnings && EcConfigurationUpgrade.ContainsConfigLegacySlaves(this, true))
                    {
                        AppInstance.Notify(EcCoreCode.EWrnConfigFileContainsLegacySlaves);
                    }

                    if (!progressBar.Update())
                    {
                        return false;
                    }

                    return true;
                }
                catch (Exception x)
                {
                    LogManager.GlobalLogger.LogException("EcConfiguration.Load", x);
                    return false;
                }
            }
        }
        /// <summary>
        /// Scans every task of every device and stops at the first rejected type. Types 38 through
        /// 100 report 37 as the last supported type, and types 147 and above report 146. When
        /// nothing is rejected, both out values stay 0 and the result is true.
        /// </summary>
        private static bool HasOnlyKnownTasksIds(ECATConfiguration cfg, out int lastSupportedType, out int firstInvalidType)
        {
            lastSupportedType = 0x0000;
            firstInvalidType = 0x0000;
            foreach (var dev in cfg.Devices)
            {
                foreach (var task in dev.Tasks)
                {
                    if (task.Type < 101 && task.Type >= 38)
                    {
                        lastSupportedType = 37;
                        firstInvalidType = (int)task.Type;
                        return false;
                    }
                    else if (task.Type >= 101 && task.Type >= 147)
                    {
                        // The first condition already excludes 38 to 100, so this branch is
                        // reached for values below 38 or from 101 on, and it only matches from 147
                        // on.
                        lastSupportedType = 146;
                        firstInvalidType = (int)task.Type;
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Two passes per device. The first pass runs with LoadFromConfig set and ENI errors always
        /// hidden, calling UpdateDependencies(false). The second pass calls
        /// UpdateDependencies(true) with errors hidden only when hideWarnings is set. Each flag is
        /// reset right after its call.
        /// </summary>
        public void UpdateDeviceDependencies(List<EcDevice> devices, bool hideWarnings = false)
        {
            foreach (var device in devices)
            {
                // LoadFromConfig is set back to false before the second pass, so that pass runs in
                // normal mode.
                device.EniGenerator.LoadFromConfig = true;

                device.EniFile.HideErrors = true;
                device.UpdateDependencies(false);
                device.EniFile.HideErrors = false;

                device.EniGenerator.LoadFromConfig = false;

                if (hideWarnings)
                {
                    device.EniFile.HideErrors = true;
                    device.UpdateDependencies(true);
                    device.EniFile.HideErrors = false;
                }
                else
                {
                    device.UpdateDependencies(true);
                }
            }
        }

        public bool Save(string fileName)
        {
            try
            {
                // FileMode.Create truncates an existing file. A failed save can therefore leave it
                // empty or partly written.
                using (var outStream = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    return Save(outStream);
                }
            }
            catch (Exception ex)
            {
                LogManager.GlobalLogger.LogException("EcConfiguration.Save('" + fileName + "')", ex);
            }

            return false;
        }

        public bool Save(Stream outStream, bool skipCreationDate = false)
        {
            return Save2(outStream, skipCreationDate, false);
        }

        /// <summary>
        /// Serializes into a memory buffer first, so outStream is only written once serialization
        /// has succeeded.
        /// </summary>
        public bool Save2(Stream outStream, bool skipCreationDate, bool skipCleanup)
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    // SaveDevices closes the buffer through its GZipStream; ToArray still works on
                    // a closed MemoryStream, which is why the bytes are copied into a second
                    // stream.
                    if (SaveToStream(ms, skipCreationDate, skipCleanup))
                    {
                        using (var ms2 = new MemoryStream(ms.ToArray()))
                        {
                            EcXmlUtility.CopyStream(ms2, outStream);
                            // Cuts outStream to the number of bytes just copied, so longer old
                            // content beyond it is removed when writing starts at position 0.
                            outStream.SetLength(ms2.Position);
                        }

                        return true;
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                LogManager.GlobalLogger.LogException("EcConfiguration.Save", ex);
                return false;
            }
        }

        public bool ContainsConfigLegacySlaves()
        {
            return EcConfigurationUpgrade.ContainsConfigLegacySlaves(this);
        }

        /// <summary>
        /// Batch step for one file. It skips files that already have a ".new" or ".failed" sibling,
        /// then loads without cleanup and cleans legacy slaves or the ECC cache. It writes
        /// "file.new" only when something changed, and the original file is never overwritten.
        /// Progress is reported through writeLine.
        /// </summary>
        public static void CleanupDevice(EcAppInstance appInstance, string file, Action<string> writeLine)
        {
            // These global assertion settings are changed and not restored, so they stay in effect
            // after this method.
            Logger.InternalError.ThrowException = false;
            Logger.InternalError.SystemAssert = false;
            writeLine("Processing: " + file);

            // A ".new" file from an earlier run counts as success.
            if (File.Exists(file + ".new"))
            {
                writeLine(" -> dropped (success)");
                return;
            }

            if (File.Exists(file + ".failed"))
            {
                writeLine(" -> dropped (failed)");
                return;
            }

            EcConfiguration cfg = appInstance.Configuration;
            bool wasUpgraded;
            // The application's own configuration object is reused, so this load replaces its
            // devices.
            if (!cfg.Load(file, "", out wasUpgraded, false, true))
            {
                writeLine(" -> loading failed");
                return;
            }

            bool needsCleanup = false;
            // A legacy slave cleanup counts as the change to save, so the ECC cache cleanup is
            // then skipped.
            if (EcConfigurationUpgrade.ContainsConfigLegacySlaves(cfg))
            {
                if (!EcConfigurationUpgrade.CleanupDevices(cfg, file))
                {
                    writeLine(" -> cleanup failed");
                    return;
                }

                needsCleanup = true;
            }

            if (!needsCleanup && EcConfigurationUpgrade.CleanupEccCache(cfg))
            {
                needsCleanup = true;
            }

            // An upgraded file is saved even without cleanup, because its bytes differ from the
            // current format.
            if (!wasUpgraded && !needsCleanup)
            {
                writeLine(" -> up-to-date");
                return;
            }

            if (!cfg.Save(file + ".new"))
            {
                writeLine(" -> save failed");
                return;
            }

            writeLine(" -> success");
        }

        /// <summary>
        /// Unless skipCleanup is set, this cleans the devices in place before saving, so saving
        /// also changes the live configuration.
        /// </summary>
        internal bool SaveToStream(Stream outStream, bool skipCreationDate = false, bool skipCleanup = false)
        {
            if (!skipCleanup)
            {
                EcConfigurationUpgrade.CleanupDevicesWithCache(this, false);
            }

            return SaveDevices(Devices, outStream, skipCreationDate);
        }

        private bool SaveDevices(IEnumerable<EcDevice> devices, Stream outStream, bool skipCreationDate)
        {
            // The written version is always the current one with a ".0" minor part, for example
            // "10.0".
            var cfg = new ECATConfiguration
                {
                    Metadata = new Metadata {FileFormatVersion = string.Format("{0}.0", EcDefaultSettings.CfgFileVersionCurrent)}
                };
            // Local time in a fixed format. The cache passes skipCreationDate so upgraded bytes
            // carry no timestamp.
            if (!skipCreationDate)
            {
                cfg.Metadata.FileCreationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();

            cfg.Metadata.FileCreator = currentIdentity.Name;

            cfg.Metadata.ProgramBuild = EcEniEngineDefaults.AssemblyVersionString;

            cfg.Metadata.ComputerName = Environment.MachineName;
            cfg.Metadata.OemData = EcEniEngineApp.GetProductVersionData(null);

            foreach (var device in devices)
            {
                // Tasks are stored as their numeric type plus their string data, in list order,
                // and ToEcDevices replays them in that same order.
                var dev = new Device {Name = device.Name, LastCleanupIndex = device.LastCleanupIndex};
                foreach (var task in device.TaskList.Items)
                {
                    dev.Tasks.Add(new Task {Type = (uint) task.Type, Data = task.Data});
                }

                // All custom properties of a device go into one list, keyed by owner: 0 for the
                // device and UniqueSlaveId for each active or disabled slave. ToEcDevices reads
                // them back with the same keys.
                device.CustomProperties.SerializeToXml(0, dev.CustomProperties);

                foreach (var slave in device.Slaves)
                {
                    slave.CustomProperties.SerializeToXml(slave.UniqueSlaveId, dev.CustomProperties);
                }

                foreach (
                    var slave in
                        device.DisabledSlaves.SelectMany(disabledSlave => disabledSlave.Members))
                {
                    slave.CustomProperties.SerializeToXml(slave.UniqueSlaveId, dev.CustomProperties);
                }

                cfg.Devices.Add(dev);

                device.EniFile.HideErrors = true;

                if (SaveEsiCacheDataAsXml)
                {
                    dev.EsiCache = device.EniFile.EsiSlaveCache.GetAsXmlDocument();
                }
                else
                {
                    // Goes through the cache handler when one is set, and ToEcDevices must then
                    // use the same handler's Load to read the bytes back.
                    dev.EsiCache2 = (_cacheHandler != null ? _cacheHandler.Save(device.EniFile.EsiSlaveCache.GetAsBytes(true)) : device.EniFile.EsiSlaveCache.GetAsBytes(true));
                }

                device.EniFile.HideErrors = false;

                // save EMI cache compressed
                var msCompressed = new MemoryStream();
                // The GZipStream must be disposed before ToArray, because the compressor writes
                // its final block only when it closes.
                using (var gos = new GZipStream(msCompressed, CompressionMode.Compress))
                {
                    device.Emi.Save(gos);
                }

                // Only the compressed EMI is written; EmiCache stays null in saved files.
                dev.EmiCache2 = msCompressed.ToArray();

                dev.EccCache = new List<KeyValue<uint, byte[]>>();
                foreach (var entry in device.EccCache.Entries)
                {
                    var kv = new KeyValue<uint, byte[]> {Key = entry.ConfigId, Value = entry.ConfigFile};
                    dev.EccCache.Add(kv);
                }
            }

            // The GZipStream also closes outStream when it is disposed, so callers cannot use
            // outStream again afterwards.
            using (var stream = (CompressConfigFile
                                     ? new GZipStream(outStream, CompressionMode.Compress)
                                     : outStream))
            {
                EcTypeSerializer.Instance.SerializerFromType(typeof(ECATConfiguration)).Serialize(stream, cfg);
                return true;
            }
        }

        /// <summary>
        /// Tests for the gzip magic bytes 0x1F 0x8B followed by compression method 8 (deflate).
        /// </summary>
        private static bool IsStreamGzipCompressed(Stream file)
        {
            return IsStreamCompressed(file, new byte[] {0x1F, 0x8B, 0x8});
        }

        /// <summary>
        /// Returns false for streams shorter than the signature. Otherwise it reads that many bytes
        /// and rewinds to 0, whatever the starting position was.
        /// </summary>
        private static bool IsStreamCompressed(Stream fs, byte[] expectedSignature)
        {
            if (fs.Length < expectedSignature.Length)
            {
                return false;
            }

            // Read may return fewer bytes than requested, so the loop keeps reading until the
            // whole signature is filled.
            var signature = new byte[expectedSignature.Length];
            int count = expectedSignature.Length;
            int pos = 0;
            while (count > 0)
            {
                int readCount = fs.Read(signature, pos, count);
                count -= readCount;
                pos += readCount;
            }

            fs.Position = 0;

            return signature.SequenceEqual(expectedSignature);
        }

        /// <summary>
        /// Turns each serialized device into a live EcDevice. It loads the EMI, replays tasks,
        /// fills the ECC cache, and applies device settings. It then loads the ESI cache, updates
        /// dependencies with errors hidden, and finally restores custom properties once the slaves
        /// exist.
        /// </summary>
        private static List<EcDevice> ToEcDevices(EcAppInstance appInstance, ECATConfiguration cfg, bool hideWarnings, ICacheHandler cacheHandler)
        {
            var devices = new List<EcDevice>();

            foreach (var device in cfg.Devices)
            {
                var emi = new EcEmi();

                // Called before EmiCache2 is read, so that this field is populated for the gzip
                // read below.
                EcConfigurationUpgrade.UpgradeEmiCache(device);

                using (var zipIn = new GZipStream(new MemoryStream(device.EmiCache2), CompressionMode.Decompress))
                {
                    emi.Load(zipIn);
                }

                // An outdated EMI only produces a warning; the device is still loaded.
                if (!hideWarnings && !appInstance.EmiManager.VerifyEmi(emi))
                {
                    appInstance.Notify(EcCoreCode.EWrnDeviceUsesOldEmiFile, device.Name);
                }

                var dev = EcDevice.CreateDefaultDevice(appInstance, emi);

                dev.LastCleanupIndex = device.LastCleanupIndex;
                dev.Name = device.Name;

                // The default device comes with tasks, so both lists are emptied and only the
                // saved tasks are replayed.
                dev.TaskList.Items.Clear();
                dev.EniGenerator.OldTaskList.Items.Clear();

                foreach (Task task in device.Tasks)
                {
                    dev.TaskList.Add((EcTaskList.EType) task.Type, task.Data);
                }

                foreach (var kv in device.EccCache)
                {
                    dev.EccCache.Add(kv.Key, kv.Value);
                }

                // Every EEditDeviceSettings task is applied in order, so the last one with usable
                // settings wins.
                foreach (EcTaskList.EcTask task in dev.TaskList.Items)
                {
                    if (task.Type == EcTaskList.EType.EEditDeviceSettings)
                    {
                        var s = dev.TaskList.Get(task)[0] as EcDeviceCfgSettings.DeviceSettings;
                        if (s != null)
                        {
                            dev.SettingsData.Settings = s;
                        }
                    }
                }

                devices.Add(dev);

                // An XML ESI cache takes priority over the byte form, and it is dropped from the
                // deserialized data once applied.
                if (device.EsiCache != null)
                {
                    dev.EniFile.EsiSlaveCache.SetAsXmlDocument(device.EsiCache);
                    device.EsiCache = null;
                }
                else
                {
                    dev.EniFile.EsiSlaveCache.SetAsBytes(cacheHandler != null ? cacheHandler.Load(device.EsiCache2) : device.EsiCache2);
                }

                dev.AppInstance.HideErrors = true;
                dev.EniFile.HideErrors = true;

                // These modes apply only to this first dependency update and are reset to ENone
                // right after it.
                dev.EniDevice.UpdateDependencyMode = EcEniDevice.EUpdateDependencyMode.ECreateAliasForDisabledDasSlavesFromEni |
                                                     EcEniDevice.EUpdateDependencyMode.EGenerateNamesFromIdentity;
                dev.UpdateDependencies(false);
                dev.EniDevice.UpdateDependencyMode = EcEniDevice.EUpdateDependencyMode.ENone;

                dev.EniFile.HideErrors = false;
                dev.AppInstance.HideErrors = false;

                // Runs after UpdateDependencies, because before it the device has no slaves to
                // restore properties onto.
                dev.CustomProperties.DeserializeXml(0, device.CustomProperties);
                foreach (var slave in dev.Slaves)
                {
                    slave.CustomProperties.DeserializeXml(slave.UniqueSlaveId, device.CustomProperties);
                }

                foreach (
                    var slave in
                        dev.DisabledSlaves.SelectMany(disabledSlave => disabledSlave.Members))
                {
                    slave.CustomProperties.DeserializeXml(slave.UniqueSlaveId, device.CustomProperties);
                }
            }

            return devices;
        }

        //----------- Common structures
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

        //----------- Configuration structure
        public class Metadata
        {
            /// <summary>
            /// Text such as "10.0". GetFileFormatVersion reads the part before the first dot.
            /// </summary>
            public string FileFormatVersion { get; set; }

            public string FileCreationDate { get; set; }

            public string FileCreator { get; set; }

            public string ProgramBuild { get; set; }

            public string ComputerName { get; set; }

            public string OemData { get; set; }

            /// <summary>
            /// Returns the integer before the first dot, or 1 when it does not parse. For example,
            /// "abc" gives 1.
            /// </summary>
            public int GetFileFormatVersion()
            {
                string[] format = FileFormatVersion.Split('.');
                int major;

                return format.Length > 0 && int.TryParse(format[0], out major)
                    ? major
                    : 1;
            }
        }

        /// <summary>
        /// Serialized form of one device. EmiCache and EsiCache are XML forms; the fields ending in
        /// 2 hold the byte forms that saving writes.
        /// </summary>
        public class Device
        {
            public string Name { get; set; }

            public XmlDocument EmiCache { get; set; }

            public byte[] EmiCache2 { get; set; }

            public XmlDocument EsiCache { get; set; }

            public byte[] EsiCache2 { get; set; }

            /// <summary>
            /// Pairs of config ID and config file bytes, copied to and from the device's ECC cache
            /// in order.
            /// </summary>
            public List<KeyValue<uint, byte[]>> EccCache { get; set; }

            public List<Task> Tasks { get; set; }

            /// <summary>
            /// Property lists keyed by owner ID, where 0 is the device and other keys are slave
            /// UniqueSlaveId values.
            /// </summary>
            public List<KeyValue<uint, List<KeyValue<string, string>>>> CustomProperties { get; set; }

            public int LastCleanupIndex { get; set; }

            public Device()
            {
                Tasks = new List<Task>();
                CustomProperties = new List<KeyValue<uint, List<KeyValue<string, string>>>>();
            }
        }

        /// <summary>
        /// One task list entry: the numeric EcTaskList.EType value and its string data.
        /// </summary>
        public class Task
        {
            public uint Type { get; set; }

            public string[] Data { get; set; }
        }

        /// <summary>
        /// Root object that the serializer reads and writes.
        /// </summary>
        public class ECATConfiguration
        {
            public Metadata Metadata { get; set; }

            public List<Device> Devices { get; set; }

            public ECATConfiguration()
            {
                Devices = new List<Device>();
            }
        }

        //----------- ECC Cache
        private class EccCacheImpl
        {
            /// <summary>
            /// Created on first access of Instance and shared by all callers.
            /// </summary>
            private static EccCacheImpl _instance;
            public static EccCacheImpl Instance
            {
                get { return _instance ?? (_instance = new EccCacheImpl()); }
            }
            /// <summary>
            /// One cached load. ConfigFile holds the bytes the entry is stored under, which are the
            /// upgraded bytes after an upgrade. ConfigFileOld holds the original bytes, or null
            /// when no upgrade happened. Configuration is null when the load failed.
            /// </summary>
            public class Elem
            {
                public byte[] ConfigFileOld { get; set; }
                public byte[] ConfigFile { get; set; }
                public EcConfiguration Configuration { get; set; }
            }

            /// <summary>
            /// Searched linearly with byte-by-byte comparison on every lookup.
            /// </summary>
            private readonly List<Elem> _entries;

            private EccCacheImpl()
            {
                _entries = new List<Elem>();
            }

            /// <summary>
            /// Disposes the application instance of each loaded configuration, then forgets all
            /// entries, including failed ones.
            /// </summary>
            public void Cleanup()
            {
                foreach (var elem in _entries)
                {
                    if (elem.Configuration != null)
                    {
                        elem.Configuration.AppInstance.Dispose();
                    }
                }

                _entries.Clear();
            }

            /// <summary>
            /// Matches on either the stored or the original bytes.
            /// </summary>
            public bool IsLoaded(byte[] configFile)
            {
                var elem = _entries.FirstOrDefault(e => e.ConfigFile.SequenceEqual(configFile)
                                                        || e.ConfigFileOld != null && e.ConfigFileOld.SequenceEqual(configFile));
                return elem != null;
            }

            /// <summary>
            /// Only the original bytes are matched, so passing already upgraded bytes returns null.
            /// </summary>
            public byte[] GetUpgradedConfig(byte[] configFile)
            {
                var elem = _entries.FirstOrDefault(e => e.ConfigFileOld != null && e.ConfigFileOld.SequenceEqual(configFile));

                return elem != null
                    ? elem.ConfigFile
                    : null;
            }

            /// <summary>
            /// Returns the cached configuration, or loads the bytes into a new application instance
            /// with warnings hidden. When an upgrade happened, it stores the re-saved bytes and
            /// keeps the originals as ConfigFileOld. A failed load gives null and is cached as a
            /// null entry unless skipAddOnError is set.
            /// </summary>
            public EcConfiguration Load(byte[] configFile, bool skipAddOnError)
            {
                if (Logger.InternalError.AssertArgument(configFile != null, "EccCacheImpl.Load(): configFile is null!"))
                {
                    return null;
                }

                //try lookup in cache
                var elem = _entries.FirstOrDefault(e => e.ConfigFile.SequenceEqual(configFile)
                                                        || (e.ConfigFileOld != null && e.ConfigFileOld.SequenceEqual(configFile)));
                // A cached failed load also returns here, giving null without another load
                // attempt.
                if (elem != null)
                {
                    return elem.Configuration;
                }

                bool wasUpgraded;
                // Each cached configuration gets its own application instance, which Cleanup
                // disposes.
                var appInstance = new EcAppInstance(null, null);

                // load config into EccCache
                using (var ms = new MemoryStream(configFile))
                {
                    // The stream overload is called with hideWarnings true.
                    if (!appInstance.Configuration.Load(ms, "", out wasUpgraded, true))
                    {
                        appInstance = null;
                    }
                }

                byte[] configFileOld = null;
                // Re-saved without a creation date but with cleanup. If this save fails, the
                // original bytes stay the key and ConfigFileOld stays null.
                if (wasUpgraded && appInstance != null)
                {
                    // serialize upgraded config
                    using (var ms = new MemoryStream())
                    {
                        if (appInstance.Configuration.Save2(ms, true, false))
                        {
                            configFileOld = configFile;
                            configFile = ms.ToArray();
                        }
                    }
                }

                var config = appInstance != null ? appInstance.Configuration : null;
                // Without skipAddOnError, a failure is cached with a null configuration, so
                // IsLoaded then reports these bytes as loaded.
                if (config == null && skipAddOnError)
                {
                    return null;
                }

                _entries.Add(new Elem { ConfigFile = configFile, ConfigFileOld = configFileOld, Configuration = config });
                return config;
            }
        }

        /// <summary>
        /// Transform applied to the ESI cache bytes: Save before they are written into the
        /// configuration, Load after they are read from it.
        /// </summary>
        public interface ICacheHandler
        {
            byte[] Load(byte[] cache);

            byte[] Save(byte[] cache);
        }
    }
}
