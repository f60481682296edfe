/*
 * Migrates stored configurations between format generations. LoadV1 reads the oldest format
 * through a callback helper that collects per-device and per-slave settings, then builds new
 * devices and replays those settings onto them. UpgradeToV4, V5, V7 and V10 rewrite
 * custom-property keys or task-list entries of loaded devices, and UpgradeToV15 rebuilds each
 * device of an older configuration inside a new app instance. The cleanup methods turn copy-slave
 * tasks that depend on the per-device EccCache into tasks that stand alone. They generate the Eni
 * before and after, and reload a saved byte snapshot of the configuration when the two differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.XPath;
using EcEniEngine;
using EcResources.Logger;
using EcResources.Language;

namespace EcCore.UpgradeV15
{
    internal partial class EcConfigurationUpgrade
    {
        /// <summary>
        /// Builds devices from the oldest configuration format. The helper receives callbacks while
        /// LoadConfiguration parses, so helper.Devices is only filled after that call succeeds.
        /// Returns null on a parse failure, when cancel is pressed, or when Eni import fails;
        /// otherwise returns the device list of the temporary configuration built here.
        /// </summary>
        public static List<EcDevice> LoadV1(EcAppInstance appInstance, Stream inStream, string configName,
            bool isCompressed)
        {
            var cfgV1 = new EcConfigurationV1(new EcEniFile(), configName);
            var helper = new EcConfigurationV1Helper();
            cfgV1.Helper = helper;
            if (!cfgV1.LoadConfiguration(inStream, isCompressed))
                return null;

            // A temporary configuration owns the new devices; only its device list leaves this
            // method.
            EcConfiguration tmpCfg = EcConfiguration.Create(appInstance);
            foreach (EcEniDevice enidevice in cfgV1.Devices)
            {
                // Cancel is polled once per device here and once per helper slave below, so a
                // cancel during a long device stops at the next check with null.
                if (EcProgressBar.WasCancelPressed())
                    return null;
                // Indexer lookup: every Eni device must have been registered by
                // OnDeserializeConfigDevice during parsing, otherwise this throws
                // KeyNotFoundException.
                EcConfigurationV1Helper.HlpDevice hlpdevice = helper.Devices[enidevice];
                EcDevice device = tmpCfg.CreateDevice(hlpdevice.Emi);
                device.Name = enidevice.Name;

                // An Emi that fails verification only raises a warning naming the device; the
                // device is still built with it.
                if (!appInstance.EmiManager.VerifyEmi(hlpdevice.Emi))
                {
                    appInstance.Notify(EcCoreCode.EWrnDeviceUsesOldEmiFile, new object[] {enidevice.Name});
                }

                // Each Eni slave is copied into the device's Esi cache with a fresh address
                // counted from 1 per device, so the third slave of a device becomes address 3
                // whatever its stored address was; copies that are already available are not added
                // again.
                uint unknownSlaveAddr = 1;
                foreach (EcEniSlave enislave in enidevice.Slaves)
                {
                    EcEniSlave copyslave = enislave.Copy();
                    copyslave.ResetCopySlave();
                    copyslave.Address = unknownSlaveAddr++;

                    if (!device.EniFile.IsEsiSlaveAvailable(copyslave))
                    {
                        device.EniFile.EsiSlaveCache.Add(copyslave);
                    }
                }
                // Errors stay hidden only around the import; the flag is reset both on the failure
                // path and after dependencies are updated below.
                device.EniFile.HideErrors = true;
                if (!device.EniGenerator.ImportEni(enidevice, true))
                {
                    device.EniFile.HideErrors = false;
                    return null;
                }

                // Every pdo entry of every cached slave has its custom process variable name
                // cleared, and each pdo is written back with its entry list, so no custom name
                // from the import remains.
                foreach (var slave in device.EniFile.EsiSlaveCache.Get())
                {
                    slave.VariablesData.Read();
                    foreach (var pdo in slave.PdosData.Pdos)
                    {
                        var pdoEntries = pdo.PdoEntries.ToList();
                        foreach (var pdoEntry in pdoEntries)
                        {
                            pdoEntry.CustomProcessVariableName = null;
                        }
                        slave.PdosData.Write(pdo, null, pdoEntries, true);
                    }
                }

                // Settings are applied only when the helper collected any, which also gates mode,
                // local Eni file and the Eoe settings below. Values arrive as text: uint.Parse
                // throws on a non-numeric cycle time or retry count, and a DcMode text other than
                // the three names leaves DcMode as it is.
                if (hlpdevice.Settings.Count > 0)
                {
                    if (hlpdevice.Settings.ContainsKey("CycleTimeUs"))
                    {
                        device.SettingsData.Settings.CycleTimeUs = uint.Parse(hlpdevice.Settings["CycleTimeUs"]);
                    }
                    if (hlpdevice.Settings.ContainsKey("InitCmdsRetries"))
                    {
                        device.SettingsData.Settings.InitCmdsRetries = uint.Parse(hlpdevice.Settings["InitCmdsRetries"]);
                    }
                    if (hlpdevice.Settings.ContainsKey("Dc.DcMode"))
                    {
                        var val = hlpdevice.Settings["Dc.DcMode"];
                        if (val.Equals("MasterShift"))
                        {
                            device.SettingsData.Settings.DcMode = EcDeviceCfgSettings.SettingsDcMode.EDcModeMasterShift;
                        }
                        else if (val.Equals("BusShift"))
                        {
                            device.SettingsData.Settings.DcMode = EcDeviceCfgSettings.SettingsDcMode.EDcModeBusShift;
                        }
                        else if (val.Equals("ExternalSync"))
                        {
                            device.SettingsData.Settings.DcMode = EcDeviceCfgSettings.SettingsDcMode.EDcModeExternalSync;
                        }
                    }
                    if (hlpdevice.Settings.ContainsKey("Dc.ContinuousRunTimeMeasuring"))
                    {
                        device.SettingsData.Settings.ContinuousRunTimeMeasuring = EcXmlUtility.ParseBoolean(hlpdevice.Settings["Dc.ContinuousRunTimeMeasuring"]);
                    }
                    if (hlpdevice.Settings.ContainsKey("Dc.SyncWindowMonitoring"))
                    {
                        device.SettingsData.Settings.SyncWindowMonitoring = EcXmlUtility.ParseBoolean(hlpdevice.Settings["Dc.SyncWindowMonitoring"]);
                    }
                    if (hlpdevice.Settings.ContainsKey("Dc.SystemTime64Bit"))
                    {
                        device.SettingsData.Settings.SystemTime64Bit = EcXmlUtility.ParseBoolean(hlpdevice.Settings["Dc.SystemTime64Bit"]);
                    }

                    // EUnknown and EOffline map to nothing, so the device keeps its existing mode
                    // for them.
                    if (hlpdevice.Mode == EcConfigurationV1Helper.EMasterMode.ELocal)
                        device.SettingsData.Settings.Mode = EcDeviceCfgSettings.MasterMode.ELocal;
                    else if (hlpdevice.Mode == EcConfigurationV1Helper.EMasterMode.ERemote)
                        device.SettingsData.Settings.Mode = EcDeviceCfgSettings.MasterMode.ERemote;

                    if (!string.IsNullOrEmpty(hlpdevice.LocalEniFile))
                        device.SettingsData.Settings.LocalEniFile = hlpdevice.LocalEniFile;

                    // The connection name is copied only together with an enabled endpoint driver;
                    // a disabled driver leaves both settings untouched.
                    if (hlpdevice.EoeUseEndPointDriver)
                    {
                        device.SettingsData.Settings.EoeUseEndPointDriver = hlpdevice.EoeUseEndPointDriver;
                        device.SettingsData.Settings.EoeConnectionName = hlpdevice.EoeConnectionName;
                    }
                    // All collected values are written back in one call after the settings object
                    // has been filled.
                    device.SettingsData.Write(device.SettingsData.Settings, false);
                }

                if (hlpdevice.CustomProperties.Count > 0)
                {
                    // Device custom properties come from the key/value list the helper serialised
                    // during parsing.
                    device.CustomProperties.DeserializeXml(hlpdevice.CustomProperties);
                }

                foreach (EcConfigurationV1Helper.HlpSlave slave in hlpdevice.Slaves)
                {
                    if (EcProgressBar.WasCancelPressed())
                        return null;

                    // Pairing is by address only; the first built slave with that address receives
                    // the helper slave's data.
                    EcSlave slvCfg = device.Slaves.FirstOrDefault(s => s.Address == slave.Address);

                    // Can be not supported (not scanned) slave
                    if (slvCfg == null)
                        continue;

                    if (slave.CustomProperties.Count > 0)
                    {
                        slvCfg.CustomProperties.DeserializeXml(slave.CustomProperties);
                    }

                    foreach (KeyValuePair<string, string> pair in slave.XmlSlaveValues)
                    {
                        // Keys are index:subindex in hex with optional 0x prefixes; "0x10:0x2"
                        // becomes "10:2" and yields index 16, subindex 2. Keys without exactly one
                        // colon or with non-hex parts are skipped without notice.
                        var keys = pair.Key.Replace("0x", "").Split(':');

                        if (keys.Length == 2 &&
                            uint.TryParse(keys[0], NumberStyles.HexNumber, CultureInfo.CurrentCulture, out var selectorIndex) &&
                            uint.TryParse(keys[1], NumberStyles.HexNumber, CultureInfo.CurrentCulture, out var selectorSubindex))
                        {
                            // Need to import from configuration afterwards read all other values from the EcApplscCsm
                            device.TaskList.Add(EcTaskList.EType.EXmlSlaveWrite, slvCfg.UniqueSlaveId, selectorIndex, (int)selectorSubindex, pair.Value);
                        }
                    }
                }

                // Dependencies are updated before errors are shown again and before the device
                // joins the configuration.
                device.UpdateDependencies(false);
                device.EniFile.HideErrors = false;

                tmpCfg.AddDevice(device);
            }
            return tmpCfg.Devices;
        }

        /// <summary>
        /// Rewrites the internal variable custom-property keys of every device and slave.
        /// Properties are flattened into one list keyed by owner id, with 0 for the device itself
        /// and a slave's UniqueSlaveId for that slave, edited there, then deserialised back under
        /// the same ids.
        /// </summary>
        public static void UpgradeToV4(IEnumerable<EcDevice> devices)
        {
            foreach (EcDevice device in devices)
            {
                var customProperties = new List<EcConfiguration.KeyValue<uint, List<EcConfiguration.KeyValue<string, string>>>>();

                device.CustomProperties.SerializeToXml(0, customProperties);

                foreach (var slave in device.Slaves)
                {
                    slave.CustomProperties.SerializeToXml(slave.UniqueSlaveId, customProperties);
                }

                foreach (var customPropKV in customProperties)
                {
                    var removeItems = new List<EcConfiguration.KeyValue<string, string>>();
                    foreach (var customProp in customPropKV.Value)
                    {
                        // A key survives only if splitting on '@' yields at least three parts and
                        // the second part has at least five ':'-separated fields; otherwise the
                        // property is dropped. The first field after the prefix is then cut:
                        // "INTERNAL@VARIABLES:a:b:c:d@x" splits into [INTERNAL, VARIABLES:a:b:c:d,
                        // x], has fields [VARIABLES, a, b, c, d], and becomes
                        // "INTERNAL@VARIABLES:b:c:d@x".
                        if (customProp.Key.StartsWith("INTERNAL@VARIABLES:"))
                        {
                            var splittedKey = customProp.Key.Split('@');
                            if (splittedKey.Length < 3)
                            {
                                removeItems.Add(customProp);
                                continue;
                            }

                            var vars = splittedKey[1];
                            var valueSplitted = vars.Split(':');
                            if (valueSplitted.Length < 5)
                            {
                                removeItems.Add(customProp);
                                continue;
                            }

                            var key = customProp.Key.Replace("INTERNAL@VARIABLES:", "");
                            var clsName = key.Substring(key.IndexOf(':') + 1);
                            customProp.Key = "INTERNAL@VARIABLES:" + clsName;
                        }
                    }

                    // Removal runs after the scan because the value list cannot be changed while
                    // foreach enumerates it.
                    foreach (var remItem in removeItems)
                    {
                        customPropKV.Value.Remove(remItem);
                    }
                }

                // Deserialising with the same owner ids hands each owner back its edited entries.
                device.CustomProperties.DeserializeXml(0, customProperties);
                foreach (var slave in device.Slaves)
                {
                    slave.CustomProperties.DeserializeXml(slave.UniqueSlaveId, customProperties);
                }
            }
        }

        // Replaces ECopySlaveTask with ECopySlaveWithEccCacheTask
        // to reduce configuration size
        public static void UpgradeToV5(IEnumerable<EcDevice> devices)
        {
            // Builds a new task list in the existing order: non-copy tasks are carried over as
            // they are, and copy tasks with at least six arguments are re-created in the
            // cache-based form. Copy tasks with fewer arguments are not carried over.
            foreach (EcDevice device in devices)
            {
                EcTaskList newList = new EcTaskList();
                foreach (EcTaskList.EcTask task in device.TaskList.Items)
                {
                    if ((task.Type != EcTaskList.EType.ECopySlave))
                    {
                        newList.Items.Add(task);
                    }
                    else
                    {
                        // Old copy arguments: parent id, slave id, new slave id, insert flag,
                        // device index and the embedded configuration bytes.
                        object[] arguments = device.TaskList.Get(task);
                        if (arguments.Length >= 6)
                        {
                            uint parentId = (uint)arguments[0];
                            uint slaveId = (uint)arguments[1];
                            uint newSlaveId = (uint)arguments[2];
                            bool insert = (bool)arguments[3];
                            int devIndex = (int)arguments[4];
                            byte[] cfgFile = (byte[])arguments[5];

                            //no need to add an ecccache_file for unknown slaves
                            //a generated unknown slave is used inside
                            uint cfgFileId = 0;
                            // The embedded bytes move into the device's EccCache and only the
                            // returned id stays in the task; a null or empty file keeps id 0.
                            if (cfgFile != null && cfgFile.Length != 0)
                            {
                                cfgFileId = device.EccCache.Add(cfgFile);
                            }

                            newList.Add(EcTaskList.EType.ECopySlaveWithEccCache, parentId, slaveId, newSlaveId, insert, devIndex, cfgFileId);
                        }
                    }
                }
                // The rebuilt list replaces the device's task list object as a whole.
                device.TaskList = newList;
            }
        }

        // The apply_link task migrates to apply_link3
        // Linked slave position in the localProcessVariables need to be calculated
        // The Clear_link task migrates to clear_link3
        // Clear slave position in the localProcessVariables need to be calculated
        // The apply_link2 task migrates to apply_link3
        // The Clear_link2 task migrates to clear_link3
        // add_pdo and edit_pdo tasks no longer allow the "Mandatory" and "Virtual" settings to be set to false
        // edit_slave_settings no longer allows PotentialRefClock to not be set
        public static bool UpgradeToV7(IList<EcDevice> devices)
        {
            // modified becomes true whenever a device has tasks of a converted type, even when
            // none of them needed a change.
            bool modified = false;
            foreach (EcDevice device in devices)
            {
                // Find apply link tasks
                var applySlaveLinkTasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.EApplySlaveLink).ToList();
                // Each block copies the current items, appends the converted tasks at the end of
                // the copy and assigns the copy back, so later blocks of the same device see the
                // tasks added by earlier ones.
                if (applySlaveLinkTasks.Count > 0)
                {
                    var tasks = device.TaskList.Items.ToList();
                    foreach (var task in applySlaveLinkTasks)
                    {
                        uint srcSlaveId;
                        uint dstSlaveId;
                        uint srcPdoIndex;
                        uint srcPdoEntryIndex;
                        uint srcPdoEntrySubIndex;
                        uint dstPdoIndex;
                        uint dstPdoEntryIndex;
                        uint dstPdoEntrySubIndex;

                        // Old link arguments: source slave, source pdo/entry/subindex, destination
                        // slave, destination pdo/entry/subindex, insert flag. A task with fewer
                        // than nine arguments, an unknown slave or an unmatched variable produces
                        // no new task.
                        object[] arguments = device.TaskList.Get(task);
                        if (arguments.Length >= 9)
                        {
                            srcSlaveId = (uint)arguments[0];
                            srcPdoIndex = (uint)arguments[1];
                            srcPdoEntryIndex = (uint)arguments[2];
                            srcPdoEntrySubIndex = (uint)arguments[3];
                            dstSlaveId = (uint)arguments[4];
                            dstPdoIndex = (uint)arguments[5];
                            dstPdoEntryIndex = (uint)arguments[6];
                            dstPdoEntrySubIndex = (uint)arguments[7];
                            bool insert = (bool)arguments[8];

                            EcSlave srcSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == srcSlaveId);
                            EcSlave dstSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == dstSlaveId);

                            if (srcSlave != null && dstSlave != null)
                            {
                                var srcVar = srcSlave.VariablesData.Variables.FirstOrDefault(v => v.PdoIndex == srcPdoIndex && v.PdoEntryIndex == srcPdoEntryIndex && v.PdoEntrySubIndex == srcPdoEntrySubIndex);
                                var dstVar = dstSlave.VariablesData.Variables.FirstOrDefault(v => v.PdoIndex == dstPdoIndex && v.PdoEntryIndex == dstPdoEntryIndex && v.PdoEntrySubIndex == dstPdoEntrySubIndex);
                                if (srcVar != null && dstVar != null)
                                {
                                    // Offsets become relative to the slave's lowest input offset
                                    // on the source side and lowest output offset on the
                                    // destination side; FirstOrDefault gives 0 when a slave has no
                                    // such variable. With inputs at 64, 72 and 80 and the source
                                    // variable at 80, the relative source offset is 16.
                                    var srcMinOffset = srcSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => v.IsInput).Select(v => v.Offset).FirstOrDefault();
                                    var dstMinOffset = dstSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => !v.IsInput).Select(v => v.Offset).FirstOrDefault();
                                    uint relativeSrcOffset = srcVar.Offset - srcMinOffset;
                                    uint relativeDstOffset = dstVar.Offset - dstMinOffset;

                                    // The size comes from the source variable, so the link uses
                                    // the source width on both ends.
                                    tasks.Add(EcTaskList.Create(EcTaskList.EType.EApplySlaveLink3, srcSlaveId, dstSlaveId, relativeSrcOffset, relativeDstOffset, srcVar.Size, insert));
                                }
                            }
                        }
                    }
                    device.TaskList.Items = tasks;
                    modified = true;
                }

                // Find clear link tasks
                var clearSlaveLinkTasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.EClearSlaveLink).ToList();
                if (clearSlaveLinkTasks.Count > 0)
                {
                    var tasks = device.TaskList.Items.ToList();
                    foreach (var task in clearSlaveLinkTasks)
                    {
                        uint srcSlaveId;
                        uint srcPdoIndex;
                        uint srcPdoEntryIndex;
                        uint srcPdoEntrySubIndex;

                        object[] arguments = device.TaskList.Get(task);
                        // Clear tasks only name the source; the same lowest-input-offset rule
                        // gives the relative offset.
                        if (arguments.Length >= 4)
                        {
                            srcSlaveId = (uint)arguments[0];
                            srcPdoIndex = (uint)arguments[1];
                            srcPdoEntryIndex = (uint)arguments[2];
                            srcPdoEntrySubIndex = (uint)arguments[3];

                            EcSlave srcSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == srcSlaveId);

                            if (srcSlave != null)
                            {
                                var srcVar = srcSlave.VariablesData.Variables.FirstOrDefault(v => v.PdoIndex == srcPdoIndex && v.PdoEntryIndex == srcPdoEntryIndex && v.PdoEntrySubIndex == srcPdoEntrySubIndex);
                                if (srcVar != null)
                                {
                                    var srcMinOffset = srcSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => v.IsInput).Select(v => v.Offset).FirstOrDefault();
                                    uint relativeSrcOffset = srcVar.Offset - srcMinOffset;

                                    tasks.Add(EcTaskList.Create(EcTaskList.EType.EClearSlaveLink3, srcSlaveId, relativeSrcOffset));
                                }
                            }
                        }
                    }
                    device.TaskList.Items = tasks;
                    modified = true;
                }

                // Find apply link2 tasks
                var applySlaveLink2Tasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.EApplySlaveLink2).ToList();
                if (applySlaveLink2Tasks.Count > 0)
                {
                    var tasks = device.TaskList.Items.ToList();
                    foreach (var task in applySlaveLink2Tasks)
                    {
                        uint srcSlaveId;
                        uint dstSlaveId;
                        object[] arguments = device.TaskList.Get(task);
                        // Link2 tasks already carry absolute offsets and a size, so only the base
                        // offsets are subtracted: a destination offset of 200 on a slave whose
                        // lowest output is at 192 becomes 8.
                        if (arguments.Length >= 6)
                        {
                            srcSlaveId = (uint)arguments[0];
                            dstSlaveId = (uint)arguments[1];
                            uint srcOffset = (uint)arguments[2];
                            uint dstOffset = (uint)arguments[3];
                            uint size = (uint)arguments[4];
                            bool insert = (bool)arguments[5];

                            EcSlave srcSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == srcSlaveId);
                            EcSlave dstSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == dstSlaveId);

                            if (srcSlave != null && dstSlave != null)
                            {
                                var srcMinOffset = srcSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => v.IsInput).Select(v => v.Offset).FirstOrDefault();
                                var dstMinOffset = dstSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => !v.IsInput).Select(v => v.Offset).FirstOrDefault();

                                srcOffset -= srcMinOffset;
                                dstOffset -= dstMinOffset;

                                tasks.Add(EcTaskList.Create(EcTaskList.EType.EApplySlaveLink3, srcSlaveId, dstSlaveId, srcOffset, dstOffset, size, insert));
                            }
                        }
                    }
                    device.TaskList.Items = tasks;
                    modified = true;
                }

                // Find clear link2 tasks
                var clearSlaveLink2Tasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.EClearSlaveLink2).ToList();
                if (clearSlaveLink2Tasks.Count > 0)
                {
                    var tasks = device.TaskList.Items.ToList();
                    foreach (var task in clearSlaveLink2Tasks)
                    {
                        uint srcSlaveId;
                        object[] arguments = device.TaskList.Get(task);
                        // Clear2 carries a slave id and an absolute offset, rebased on the slave's
                        // lowest input offset in the same way.
                        if (arguments.Length >= 2)
                        {
                            srcSlaveId = (uint)arguments[0];
                            uint srcOffset = (uint)arguments[1];

                            EcSlave srcSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == srcSlaveId);

                            if (srcSlave != null)
                            {
                                var srcMinOffset = srcSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => v.IsInput).Select(v => v.Offset).FirstOrDefault();

                                srcOffset -= srcMinOffset;
                                tasks.Add(EcTaskList.Create(EcTaskList.EType.EClearSlaveLink3, srcSlaveId, srcOffset));
                            }
                        }
                    }
                    device.TaskList.Items = tasks;
                    modified = true;
                }
            }

            // A second pass over all devices normalises flags inside add/edit pdo tasks and slave
            // settings tasks; rewritten tasks keep their list position.
            foreach (EcDevice device in devices)
            {
                var addEditPdoTasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.EAddPdo || t.Type == EcTaskList.EType.EEditPdo).ToList();
                if (addEditPdoTasks.Count > 0)
                {
                    var tasks = device.TaskList.Items.ToList();
                    foreach (var task in addEditPdoTasks)
                    {
                        // The index comes from the copy so the rewritten task replaces the
                        // existing one in place. Tasks with fewer than two arguments, an unknown
                        // slave or a second argument that is not a pdo are left untouched.
                        var index = tasks.IndexOf(task);
                        if (index == -1)
                            continue;

                        var arguments = device.TaskList.Get(task);
                        if (arguments.Length < 2)
                            continue;

                        var slaveId = (uint)arguments[0];
                        var slave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == slaveId);
                        if (slave == null)
                            continue;

                        var pdo = arguments[1] as EcSlaveCfgPdo.Pdo;
                        if (pdo == null)
                            continue;

                        bool modifiedPdo = false;

                        {
                            var mandatory = pdo.Mandatory;
                            // A false flag is turned into unset (null). The task is then replaced
                            // by a task of the same type that carries the adjusted pdo.
                            if (mandatory != null && mandatory == false)
                            {
                                pdo.Mandatory = null;
                                modifiedPdo = true;
                            }
                        }
                        {
                            var virtual_ = pdo.Virtual;
                            if (virtual_ != null && virtual_ == false)
                            {
                                pdo.Virtual = null;
                                modifiedPdo = true;
                            }
                        }

                        if (modifiedPdo)
                        {
                            // The task type is kept; only the pdo carried in the arguments
                            // changes.
                            tasks[index] = EcTaskList.Create(
                                (task.Type == EcTaskList.EType.EAddPdo ? EcTaskList.EType.EAddPdo : EcTaskList.EType.EEditPdo),
                                slaveId, pdo);
                        }
                    }
                    device.TaskList.Items = tasks;
                    modified = true;
                }

                var editSettingsTasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.EEditSlaveSettings).ToList();
                if (editSettingsTasks.Count > 0)
                {
                    var tasks = device.TaskList.Items.ToList();
                    foreach (var task in editSettingsTasks)
                    {
                        var index = tasks.IndexOf(task);
                        if (index == -1)
                            continue;

                        var arguments = device.TaskList.Get(task);
                        if (arguments.Length < 2)
                            continue;

                        var slaveId = (uint)arguments[0];
                        var slave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == slaveId);
                        if (slave == null)
                            continue;

                        // A PotentialRefClock that was never set becomes explicitly false; a set
                        // value, true or false, is kept.
                        var settings = arguments[1] as EcSlaveCfgSettings.SlaveSettings;
                        if (settings == null)
                            continue;

                        bool modifiedPdo = false;
                        {
                            var potentialRefClock = settings.PotentialRefClock;
                            if (potentialRefClock == null)
                            {
                                settings.PotentialRefClock = false;
                                modifiedPdo = true;
                            }
                        }

                        if (modifiedPdo)
                        {
                            tasks[index] = EcTaskList.Create(EcTaskList.EType.EEditSlaveSettings, slaveId, settings);
                        }
                    }
                    device.TaskList.Items = tasks;
                    modified = true;
                }
            }

            return modified;
        }

        // Replaces legacy slave copies, retrying with more tolerant options when the result differs
        public static void UpgradeToV9(EcConfiguration cfg)
        {
            // Runs only when some device still references a cached configuration, ignoring
            // LastCleanupIndex. A failed attempt reloads the state saved before it, so each
            // attempt starts from the same configuration: first without flags, then with the
            // subtree copy, then with core errors hidden. The result of the last attempt is
            // ignored.
            if (!ContainsConfigLegacySlaves(cfg, false))
                return;

            if (UpgradeToV9ByFlags(cfg, EEUpgradeConfigToV9.EDefault))
                return;

            if (UpgradeToV9ByFlags(cfg, EEUpgradeConfigToV9.ECopySubTreeForEk1122))
                return;

            UpgradeToV9ByFlags(cfg, EEUpgradeConfigToV9.EHideCoreErrors);
        }

        // The add_alias, edit_alias and delete_alias tasks migrate to their "2" variants
        // with offsets relative to the variable
        public static bool UpgradeToV10(IList<EcDevice> devices)
        {
            // Aliases are collected per device while add tasks are converted. Edit and delete
            // tasks are then matched against that list by old absolute offset and name, so an edit
            // or delete whose alias was not added in the same device stays unconverted.
            bool modified = false;
            foreach (EcDevice device in devices)
            {
                var aliases = new List<AliasElem>();

                var addAliasTasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.EAddAlias).ToList();
                if (addAliasTasks.Count > 0)
                {
                    var tasks = device.TaskList.Items.ToList();
                    foreach (var task in addAliasTasks)
                    {
                        object[] arguments = device.TaskList.Get(task);
                        // Old add-alias arguments: slave id, pdo, entry, subindex, name, comment,
                        // size, absolute offset, output flag; fewer than nine arguments or a null
                        // comment leave the task unconverted.
                        if (arguments.Length < 9)
                            continue;

                        uint slaveId = (uint)arguments[0];
                        uint pdoIndex = (uint)arguments[1];
                        uint pdoEntryIndex = (uint)arguments[2];
                        uint pdoEntrySubIndex = (uint)arguments[3];
                        string name = arguments[4] as string;
                        string comment = arguments[5] as string;
                        if (comment == null)
                            continue;

                        uint size = (uint)arguments[6];
                        uint oldOffset = (uint)arguments[7];
                        bool isOutput = (bool)arguments[8];

                        EcSlave slave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == slaveId);
                        if (slave == null)
                            continue;

                        // The variable must match the pdo address and the direction; an output
                        // alias looks for a variable with IsInput false.
                        var variable = slave.VariablesData.Variables.FirstOrDefault(v => v.PdoIndex == pdoIndex && v.PdoEntryIndex == pdoEntryIndex && v.PdoEntrySubIndex == pdoEntrySubIndex && v.IsInput == !isOutput);
                        if (variable == null)
                            continue;

                        // The new offset is relative to the variable: an alias at absolute offset
                        // 100 on a variable at 96 becomes 4.
                        uint newOffset = oldOffset - variable.Offset;
                        aliases.Add(new AliasElem
                        {
                            PdoIndex = pdoIndex,
                            PdoEntryIndex = pdoEntryIndex,
                            PdoEntrySubIndex = pdoEntrySubIndex,
                            IsOutput = isOutput,
                            OldOffset = oldOffset,
                            NewOffset = newOffset,
                            VarOffset = variable.Offset,
                            Name = name
                        });

                        // The converted task takes the old one's position; direction and relative
                        // offset now precede name and comment, and size moves last.
                        int index = tasks.IndexOf(task);
                        tasks[index] = EcTaskList.Create(EcTaskList.EType.EAddAlias2, slaveId, pdoIndex, pdoEntryIndex, pdoEntrySubIndex, isOutput, newOffset, name, comment, size);
                    }
                    device.TaskList.Items = tasks;
                    modified = true;
                }

                var editAliasTasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.EEditAlias).ToList();
                if (editAliasTasks.Count > 0)
                {
                    var tasks = device.TaskList.Items.ToList();
                    foreach (var task in editAliasTasks)
                    {
                        object[] arguments = device.TaskList.Get(task);
                        if (arguments.Length < 4)
                            continue;

                        uint slaveId = (uint)arguments[0];
                        string oldName = arguments[1] as string;
                        uint offset = (uint)arguments[2];
                        string newName = arguments[3] as string;

                        if (device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == slaveId) == null)
                            continue;

                        // Matches on the old absolute offset and old name, then reuses the pdo
                        // address, direction and relative offset recorded for that alias together
                        // with the new name.
                        var alias = aliases.FirstOrDefault(v => v.OldOffset == offset && v.Name.Equals(oldName));
                        if (alias == null)
                            continue;

                        int index = tasks.IndexOf(task);
                        tasks[index] = EcTaskList.Create(EcTaskList.EType.EEditAlias2, slaveId, alias.PdoIndex, alias.PdoEntryIndex, alias.PdoEntrySubIndex, alias.IsOutput, alias.NewOffset, newName);
                    }
                    device.TaskList.Items = tasks;
                    modified = true;
                }

                var deleteAliasTasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.EDeleteAlias).ToList();
                if (deleteAliasTasks.Count > 0)
                {
                    var tasks = device.TaskList.Items.ToList();
                    foreach (var task in deleteAliasTasks)
                    {
                        object[] arguments = device.TaskList.Get(task);
                        if (arguments.Length < 3)
                            continue;

                        uint slaveId = (uint)arguments[0];
                        string name = arguments[1] as string;
                        uint offset = (uint)arguments[2];

                        if (device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == slaveId) == null)
                            continue;

                        // Delete tasks resolve their alias the same way and keep only the pdo
                        // address, direction and relative offset.
                        var alias = aliases.FirstOrDefault(v => v.OldOffset == offset && v.Name.Equals(name));
                        if (alias == null)
                            continue;

                        int index = tasks.IndexOf(task);
                        tasks[index] = EcTaskList.Create(EcTaskList.EType.EDeleteAlias2, slaveId, alias.PdoIndex, alias.PdoEntryIndex, alias.PdoEntrySubIndex, alias.IsOutput, alias.NewOffset);
                    }
                    device.TaskList.Items = tasks;
                    modified = true;
                }
            }
            return modified;
        }

        /// <summary>
        /// True when any bit of the feature is present; EDefault is 0, so testing for it always
        /// yields false, while flags 3 contain both other features.
        /// </summary>
        private static bool IsFeatureSet(EEUpgradeConfigToV9 flags, EEUpgradeConfigToV9 feature)
        {
            return (flags & feature) != 0;
        }

        /// <summary>
        /// One cleanup attempt. The configuration is serialised to memory first, and if saving
        /// fails false is returned with nothing changed. If the cleanup check fails, the
        /// configuration is reloaded from that buffer so the caller sees the state from before the
        /// attempt.
        /// </summary>
        private static bool UpgradeToV9ByFlags(EcConfiguration cfg, EEUpgradeConfigToV9 flags)
        {
            // Create backup to be able to restore if something failed
            byte[] configBuffer;
            using (var ms = new MemoryStream())
            {
                if (!cfg.SaveToStream(ms, true, true))
                {
                    return false;
                }
                configBuffer = ms.ToArray();
            }

            // Errors are hidden on every device's app instance before the work and shown again
            // after the cleanup, whatever its result.
            if (IsFeatureSet(flags, EEUpgradeConfigToV9.EHideCoreErrors))
            {
                foreach (EcDevice device in cfg.Devices)
                {
                    device.AppInstance.HideErrors = true;
                }
            }

            // The subtree copy runs only when the flag is set, and it must report a change before
            // each device gets a rebuild task and dependencies are updated for the Eni comparison.
            if (IsFeatureSet(flags, EEUpgradeConfigToV9.ECopySubTreeForEk1122) && UpgradeToV9FixEk1122(cfg))
            {
                foreach (EcDevice device in cfg.Devices)
                {
                    device.TaskList.Add(EcTaskList.EType.ERebuildEni);
                }
                cfg.UpdateDeviceDependencies(cfg.Devices, false);
            }

            // No file name is passed, so no diagnostic files are written during these attempts.
            bool result = CleanupDevicesWithoutBackup(cfg, null);

            if (IsFeatureSet(flags, EEUpgradeConfigToV9.EHideCoreErrors))
            {
                foreach (EcDevice device in cfg.Devices)
                {
                    device.AppInstance.HideErrors = false;
                }
            }

            if (result)
                return true;

            // Checks failed so reload config and do NOT apply changes
            using (var ms = new MemoryStream(configBuffer))
            {
                cfg.Load(ms, "", out _, true, true);
            }
            return false;
        }

        /// <summary>
        /// Rebuilds every device by copying its slaves in bus order into a new default device, but
        /// only when some slave has the Type string tested below; otherwise returns false without
        /// changes.
        /// </summary>
        public static bool UpgradeToV9FixEk1122(EcConfiguration cfg)
        {
            if (cfg.Devices.Count(device => device.Slaves.Any(s => s.Type.Equals("EK1122"))) == 0)
                return false;

            byte[] configBuffer;
            // The Save2 output has two uses: configBuffer restores the configuration if a copy
            // fails, and copyBuffer, a separate array with the same bytes, is handed to the slave
            // copy as its source.
            using (var ms = new MemoryStream())
            {
                if (!cfg.Save2(ms, true, true))
                {
                    return false;
                }
                configBuffer = ms.ToArray();
            }

            byte[] copyBuffer = configBuffer.ToArray();
            var newDevices = new List<EcDevice>();
            foreach (EcDevice device in cfg.Devices)
            {
                // Devices without slaves are skipped and so are not part of the replacement device
                // list.
                int deviceIndex = cfg.Devices.IndexOf(device);
                List<EcSlave> slaves = cfg.Devices[deviceIndex].SlavesInBusOrder.ToList();
                if (slaves.Count == 0)
                    continue;

                // The new device takes over the hide-errors setting of the old device's app
                // instance, and its Eni file errors stay hidden while slaves are copied.
                EcDevice newDevice = EcDevice.CreateDefaultDevice(device.AppInstance, device.Emi);
                newDevice.AppInstance.HideErrors = device.AppInstance.HideErrors;
                newDevices.Add(newDevice);

                newDevice.EniFile.HideErrors = true;
                // All slaves go below the new root in one call; on failure the whole configuration
                // is reloaded from configBuffer and false is returned.
                if (!EcSlave.CopySlavesInt(newDevice.RootSlave, slaves[0].Device, slaves, deviceIndex, false, copyBuffer, false, EcSlave.SlavePort.PortName.EPortUndef))
                {
                    using (var ms = new MemoryStream(configBuffer))
                    {
                        cfg.Load(ms, "", out _, false, true);
                    }
                    newDevice.EniFile.HideErrors = false;
                    return false;
                }
                newDevice.EniFile.HideErrors = false;
            }

            // Devices are swapped only after every device has been copied.
            cfg.Devices = newDevices;
            return true;
        }

        /// <summary>
        /// Pairs a copy link from a cached configuration with the new unique id and the source-side
        /// slave, so CleanupDevice can resolve the link's destination after all copy tasks are
        /// replaced.
        /// </summary>
        private class CopyLink
        {
            public uint NewSlaveId { get; set; }
            public EcSlave Slave { get; set; }
            public EcDeviceCfgSlaveToSlave.CopyLink Link { get; set; }
        }

        /// <summary>
        /// Cleans every device in place and checks it by comparing generated Eni bytes before and
        /// after. Returns false as soon as one device fails to generate an Eni or produces a
        /// different one; earlier devices stay cleaned and later ones are not touched, which is why
        /// callers reload a backup on false.
        /// </summary>
        public static bool CleanupDevicesWithoutBackup(EcConfiguration cfg, string eniFileName = null)
        {
            bool foundChangedDevice = false;

            foreach (EcDevice device in cfg.Devices)
            {
                // Dependencies are refreshed with errors hidden so the baseline Eni reflects the
                // current task list.
                device.EniFile.HideErrors = true;
                device.UpdateDependencies(false);
                device.EniFile.HideErrors = false;
                // Create primal Eni
                byte[] bufferOldEni;
                using (var ms = new MemoryStream())
                {
                    if (!device.GenerateEni(ms))
                    {
                        foundChangedDevice = true;
                        break;
                    }
                    bufferOldEni = ms.ToArray();
                }

                // Slave and tree snapshots are taken before CleanupDevice changes the task list;
                // they are the reference for restoring properties the rebuild changes.
                var oldSlaveDataList = device.Slaves.Select(SlaveData.Create).ToList();

                var oldDeviceDef = EcDevice.DeviceTree.FromEcDevice(device);

                // Only a device whose task list CleanupDevice changed is rebuilt and compared; an
                // unchanged device passes without further checks.
                if (CleanupDevice(device))
                {
                    // CleanupDevice removes tasks
                    // update device so that tasks are not added 2x
                    device.TaskList.Add(EcTaskList.EType.ERebuildEni);
                    device.EniDevice.UpdateDependencyMode = EcEniDevice.EUpdateDependencyMode.ERebuildTree;
                    device.UpdateDependencies(false);
                    device.EniDevice.UpdateDependencyMode = EcEniDevice.EUpdateDependencyMode.ERebuildTree;

                    // Restoring needs the same slave count and, after sorting both lists by unique
                    // id, the same id at each position; otherwise the rebuilt values stay and the
                    // Eni comparison decides.
                    var newSlaveDataList = device.Slaves.Select(SlaveData.Create).ToList();
                    if (oldSlaveDataList.Count == newSlaveDataList.Count)
                    {
                        oldSlaveDataList.Sort(SlaveData.Comparison);
                        newSlaveDataList.Sort(SlaveData.Comparison);

                        if (newSlaveDataList.Where((t, i) => oldSlaveDataList[i].Equals(t)).Count() == newSlaveDataList.Count)
                        {
                            for (int i = 0; i < newSlaveDataList.Count; ++i)
                            {
                                if (oldSlaveDataList[i].UniqueSlaveId == newSlaveDataList[i].UniqueSlaveId)
                                {
                                    if (oldSlaveDataList[i].Address != newSlaveDataList[i].Address)
                                    {
                                        newSlaveDataList[i].Slave.Address = oldSlaveDataList[i].Address;
                                    }

                                    if (oldSlaveDataList[i].Name.Equals(newSlaveDataList[i].Name) == false)
                                    {
                                        newSlaveDataList[i].Slave.Name = oldSlaveDataList[i].Name;
                                    }

                                    // Pdos are compared pairwise by position and the first index
                                    // mismatch stops the walk for that slave. A differing sync
                                    // manager is copied back and written at once; differing entry
                                    // comments are copied back and written once per pdo.
                                    if (oldSlaveDataList[i].Pdos.Count == newSlaveDataList[i].Pdos.Count)
                                    {
                                        for (int j = 0; j < newSlaveDataList[i].Pdos.Count; ++j)
                                        {
                                            if (newSlaveDataList[i].Pdos[j].Index != oldSlaveDataList[i].Pdos[j].Index)
                                                break;

                                            if (newSlaveDataList[i].Pdos[j].Sm != oldSlaveDataList[i].Pdos[j].Sm)
                                            {
                                                newSlaveDataList[i].Pdos[j].Sm = oldSlaveDataList[i].Pdos[j].Sm;
                                                newSlaveDataList[i].Slave.PdosData.Write(newSlaveDataList[i].Pdos[j], null, null, false);
                                            }

                                            if (oldSlaveDataList[i].Pdos[j].PdoEntries.Count == newSlaveDataList[i].Pdos[j].PdoEntries.Count)
                                            {
                                                bool modified = false;

                                                for (int a = 0; a < newSlaveDataList[i].Pdos[j].PdoEntries.Count; ++a)
                                                {
                                                    if (newSlaveDataList[i].Pdos[j].PdoEntries[a].Index != oldSlaveDataList[i].Pdos[j].PdoEntries[a].Index)
                                                        break;

                                                    var newEntry = newSlaveDataList[i].Pdos[j].PdoEntries[a];
                                                    var oldEntry = oldSlaveDataList[i].Pdos[j].PdoEntries[a];

                                                    // A comment is restored only when the subindex
                                                    // matches as well; a null subindex matches only
                                                    // null.
                                                    if (SlaveData.EqualsUint(newEntry.Subindex, oldEntry.Subindex))
                                                    {
                                                        if (!SlaveData.EqualsStr(newEntry.Comment, oldEntry.Comment))
                                                        {
                                                            newEntry.Comment = oldEntry.Comment;
                                                            modified = true;
                                                        }
                                                    }
                                                }
                                                if (modified)
                                                {
                                                    newSlaveDataList[i].Slave.PdosData.Write(newSlaveDataList[i].Pdos[j], null, newSlaveDataList[i].Pdos[j].PdoEntries, false);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Check device.Tree
                    var newDeviceDef = EcDevice.DeviceTree.FromEcDevice(device);
                    // With the same number of tree entries, any sorted entry that prints
                    // differently makes the device rebuild the old tree; a different entry count
                    // leaves the new tree in place.
                    if (oldDeviceDef.Entries.Count == newDeviceDef.Entries.Count)
                    {
                        var oldEntryList = oldDeviceDef.SortedEntries;
                        var newEntryList = newDeviceDef.SortedEntries;

                        for (int i = 0; i < newEntryList.Count; ++i)
                        {
                            if (!oldEntryList[i].ToString().Equals(newEntryList[i].ToString()))
                            {
                                device.RebuildTree(oldDeviceDef);
                                break;
                            }
                        }
                    }

                    // Create new Eni
                    byte[] bufferNewEni;
                    using (var ms = new MemoryStream())
                    {
                        if (!device.GenerateEni(ms))
                        {
                            foundChangedDevice = true;
                            break;
                        }
                        bufferNewEni = ms.ToArray();
                    }

                    // Any byte difference fails the device. With a file name given, the old Eni,
                    // the new Eni and a save of the whole configuration are written next to it
                    // with the suffixes .oldEni.xml, .newEni.xml and .failed.
                    if ((bufferOldEni.Length != bufferNewEni.Length) ||
                        (bufferOldEni.SequenceEqual(bufferNewEni) == false))
                    {
                        if (string.IsNullOrEmpty(eniFileName) == false)
                        {
                            File.WriteAllBytes(eniFileName + ".oldEni.xml", bufferOldEni);
                            File.WriteAllBytes(eniFileName + ".newEni.xml", bufferNewEni);

                            // Save the new Eni when looking for diffs and not found
                            using (var ms = new MemoryStream())
                            {
                                if (cfg.Save2(ms, true, true))
                                {
                                    File.WriteAllBytes(eniFileName + ".failed", ms.ToArray());
                                }
                            }
                        }

                        foundChangedDevice = true;
                        break;
                    }
                }
            }

            // Reaching the update below means every device passed its comparison or was left
            // unchanged.
            if (foundChangedDevice)
            {
                return false;
            }

            // No changes, responsible for tasks that were removed from the old configuration (#EC-66)
            cfg.UpdateDeviceDependencies(cfg.Devices, false);

            return true;
        }

        /// <summary>
        /// Reports whether a device has a copy-slave task that resolves to a non-zero EccCache id.
        /// Devices with an empty EccCache are always skipped, and with checkLastCleanupIndex true
        /// so are devices whose LastCleanupIndex is 0.
        /// </summary>
        public static bool ContainsConfigLegacySlaves(EcConfiguration cfg, bool checkLastCleanupIndex = true)
        {
            foreach (EcDevice device in cfg.Devices)
            {
                if (device.EccCache.Entries.Count > 0)
                {
                    if (checkLastCleanupIndex && device.LastCleanupIndex == 0)
                        continue;

                    // Find CopySlave tasks
                    var copySlaveTasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.ECopySlave || t.Type == EcTaskList.EType.ECopySlaveWithEccCache).ToList();
                    if (copySlaveTasks.Count != 0)
                    {
                        foreach (var task in copySlaveTasks)
                        {
                            object[] arguments = device.TaskList.Get(task);
                            if (arguments.Length < 6)
                                continue;

                            // For old-style tasks the embedded bytes are added to the device's
                            // EccCache to obtain an id, so this check can add entries to the
                            // cache.
                            uint cfgFileId = 0;
                            if (task.Type == EcTaskList.EType.ECopySlave)
                            {
                                byte[] cfgFile = (byte[])arguments[5];
                                // no need to add an ecccache_file for unknown slaves
                                // a generated unknown slave is used inside
                                if (cfgFile != null && cfgFile.Length != 0)
                                {
                                    cfgFileId = device.EccCache.Add(cfgFile);
                                }
                            }
                            else
                            {
                                cfgFileId = (uint)arguments[5];
                            }

                            if (cfgFileId != 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Runs the per-device cleanup on every device, even after one reports a change, and
        /// reports whether any cache lost an entry.
        /// </summary>
        public static bool CleanupEccCache(EcConfiguration cfg)
        {
            var modified = false;
            foreach (var device in cfg.Devices)
            {
                if (CleanupEccCache(device))
                    modified = true;
            }
            return modified;
        }

        /// <summary>
        /// Keeps only cache entries referenced by id from a cache-based copy task; old-style copy
        /// tasks and id 0 are not counted. Tasks referring to ids 2 and 2 with entries {1, 2, 3}
        /// leave only entry 2.
        /// </summary>
        internal static bool CleanupEccCache(EcDevice device)
        {
            if (device.EccCache.Entries.Count == 0)
                return false;

            var usedConfigCache = new List<uint>();

            foreach (var task in device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.ECopySlaveWithEccCache).ToList())
            {
                object[] arguments = device.TaskList.Get(task);
                if (arguments.Length < 6)
                    continue;

                var configFileId = (uint)arguments[5];
                if (configFileId == 0)
                    continue;

                // The All check keeps the collected ids unique.
                if (usedConfigCache.All(c => c != configFileId))
                {
                    usedConfigCache.Add(configFileId);
                }
            }

            var modified = false;
            foreach (var entry in device.EccCache.Entries.ToList())
            {
                if (usedConfigCache.All(c => c != entry.ConfigId))
                {
                    device.EccCache.Remove(entry.ConfigId);
                    modified = true;
                }
            }
            return modified;
        }

        /// <summary>
        /// A device is counted when its LastCleanupIndex is non-zero and differs from its task
        /// count, and, if it has remove or copy tasks, equals the position of the last one. When
        /// every device is counted and force is false, nothing happens; otherwise indexes are
        /// refreshed, cleanup runs with a backup, and on success the indexes are refreshed again.
        /// </summary>
        public static void CleanupDevicesWithCache(EcConfiguration cfg, bool force = false)
        {
            if (!ContainsConfigLegacySlaves(cfg, false))
                return;

            int devicesToCleanup = 0;
            foreach (var device in cfg.Devices)
            {
                var index = device.LastCleanupIndex;
                if (index == 0 || index == device.TaskList.Items.Count)
                    continue;

                var copySlaveTasks = device.TaskList.Items.Where(t =>
                    t.Type == EcTaskList.EType.ERemoveSlave ||
                    t.Type == EcTaskList.EType.ECopySlave ||
                    t.Type == EcTaskList.EType.ECopySlaveWithEccCache).ToList();

                if (copySlaveTasks.Count > 0)
                {
                    if (index != device.TaskList.Items.IndexOf(copySlaveTasks[copySlaveTasks.Count - 1]))
                        continue;
                }
                devicesToCleanup++;
            }

            if (!force && (devicesToCleanup == cfg.Devices.Count))
                return;

            // Need to update cleanup index, because devices can manipulated after the last cleanup
            // and these changes should not be removed by CleanupDevices()
            UpdateLastCleanupIndex(cfg);
            if (!CleanupDevices(cfg))
            {
                return;
            }

            // Update indexes to avoid cleanups of configs which are already cleaned up and no changes are applied
            UpdateLastCleanupIndex(cfg);
        }

        /// <summary>
        /// Stores, per device, the list position of the last remove-slave or copy-slave task, or 0
        /// when there is none; for tasks [add, copy, edit, remove, edit] the index is 3.
        /// </summary>
        private static void UpdateLastCleanupIndex(EcConfiguration cfg)
        {
            foreach (var device in cfg.Devices)
            {
                int index = 0;
                // Find last CopySlaveTask
                var copySlaveTasks = device.TaskList.Items.Where(t =>
                    t.Type == EcTaskList.EType.ERemoveSlave ||
                    t.Type == EcTaskList.EType.ECopySlave ||
                    t.Type == EcTaskList.EType.ECopySlaveWithEccCache).ToList();
                if (copySlaveTasks.Count > 0)
                {
                    index = device.TaskList.Items.IndexOf(copySlaveTasks[copySlaveTasks.Count - 1]);
                }
                device.LastCleanupIndex = index;
            }
        }

        /// <summary>
        /// Wraps CleanupDevicesWithoutBackup with a full save taken after dependencies are updated;
        /// a failing save returns false before any change, and a failed cleanup loads the saved
        /// bytes back. eniFileName is passed through for diagnostic files.
        /// </summary>
        public static bool CleanupDevices(EcConfiguration cfg, string eniFileName = null)
        {
            // Create backup with complete information to be able to restore if something failed
            cfg.UpdateDeviceDependencies(cfg.Devices, false);
            byte[] configBuffer;

            using (var ms = new MemoryStream())
            {
                if (!cfg.SaveToStream(ms, true, true))
                {
                    return false;
                }
                configBuffer = ms.ToArray();
            }

            // Cleanup Slaves with accurate validation
            if (CleanupDevicesWithoutBackup(cfg, eniFileName))
                return true;

            // Checks failed so reload config and do NOT apply changes
            using (var ms = new MemoryStream(configBuffer))
            {
                cfg.Load(ms, "", out _, false, true);
            }

            return false;
        }

        /// <summary>
        /// Rewrites one device's task list so it no longer depends on the EccCache. Tasks of
        /// removed slaves are dropped, and each copy-slave task that created a slave becomes a
        /// copy-Esi task plus the copied slave's own tasks aimed at the new id. Slave-to-slave
        /// links are rebuilt between copied slaves. The new list is assigned only at the end;
        /// returns false when nothing changed or a cached configuration or slave cannot be found.
        /// </summary>
        private static bool CleanupDevice(EcDevice device)
        {
            EcTaskList.EcDeviceTask deviceDef = device.TreeCache.BuildTree();
            List<EcTaskList.EcTask> oldTasks = device.TaskList.Items.ToList();

            bool modified = false;
            // Remove tasks for removed slaves

            // Create an optimized list of tasks to ignore when removed slaves are found
            List<EcTaskList.EcTask> ignoreSlaveRemovedTasks = new List<EcTaskList.EcTask>();
            foreach (EcTaskList.EcSlaveTask slaveDef in deviceDef.Slaves)
            {
                if (slaveDef.Removed)
                {
                    // The >= and != pair selects types after EChangeSlaveAddress in enum order,
                    // also leaving out EChangeParentLink and ERemoveSlave, so those tasks of
                    // removed slaves stay in the list.
                    foreach (EcTaskList.EcTask task in slaveDef.Tasks)
                    {
                        // Ignore tasks which are not part of the generation config
                        // but accurate need to ignore because Esi is used
                        if (task.Type >= EcTaskList.EType.EChangeSlaveAddress &&
                            task.Type != EcTaskList.EType.EChangeSlaveAddress &&
                            task.Type != EcTaskList.EType.EChangeParentLink &&
                            task.Type != EcTaskList.EType.ERemoveSlave)
                        {
                            ignoreSlaveRemovedTasks.Add(task);
                        }
                    }
                }
            }
            // Remove all tasks for slaves which do not exist anymore
            if (ignoreSlaveRemovedTasks.Count > 0)
            {
                List<EcTaskList.EcTask> tmpNewTasks = new List<EcTaskList.EcTask>();
                foreach (EcTaskList.EcTask task in oldTasks)
                {
                    // Tasks are matched by reference, so only the exact objects collected above
                    // are dropped.
                    if (ignoreSlaveRemovedTasks.Any(t => t == task))
                        continue;

                    tmpNewTasks.Add(task);
                }
                oldTasks = tmpNewTasks;
                modified = true;
            }

            // No CopySlave task so do not convert and do not cleanup unused files
            // Try to remove them if needed...
            if (!modified && device.EccCache.Entries.Count == 0)
            {
                return false;
            }

            List<CopyLink> copyLinkAddList = new List<CopyLink>();

            // Candidates come from the device's current task list, while replacements are applied
            // to oldTasks, which may already lack tasks of removed slaves.
            var copySlaveTasks = device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.ECopySlave || t.Type == EcTaskList.EType.ECopySlaveWithEccCache).ToList();
            foreach (EcTaskList.EcTask task in copySlaveTasks)
            {
                // The id from GetSlaveId is looked up as the new unique id (argument 2) of a copy
                // task; the first such task with a resolvable non-zero cache id counts as the one
                // that created the slave.
                uint oldParentId = device.TaskList.GetSlaveId(task);
                EcTaskList.EcTask copyTask = null;
                EcSlave oldSlave = null;
                var connection = unchecked((EcEniEngine.EcEniSlave.SlavePort.PortName)uint.MaxValue);
                List<EcDeviceCfgSlaveToSlave.CopyLink> linkList = new List<EcDeviceCfgSlaveToSlave.CopyLink>();

                // Find the copy task which created this slave
                foreach (EcTaskList.EcTask searchTask in device.TaskList.Items)
                {
                    if ((searchTask.Type != EcTaskList.EType.ECopySlave) && (searchTask.Type != EcTaskList.EType.ECopySlaveWithEccCache))
                        continue;

                    // Get task arguments
                    object[] arguments = device.TaskList.Get(searchTask);
                    if (arguments.Length < 6)
                        continue;

                    uint oldSlaveId = (uint)arguments[1];
                    uint newUniqueId = (uint)arguments[2];
                    int devIndex = (int)arguments[4];
                    // A seventh argument, when present, is the port connection; otherwise the
                    // all-ones value cast to PortName is used.
                    connection = unchecked((EcEniEngine.EcEniSlave.SlavePort.PortName)(arguments.Length < 7 ? uint.MaxValue : (uint)arguments[6]));

                    if (oldParentId != newUniqueId)
                        continue;

                    uint cfgFileId = 0;
                    if (searchTask.Type == EcTaskList.EType.ECopySlave)
                    {
                        byte[] cfgFile = (byte[])arguments[5];
                        // no need to add an ecccache_file for unknown slaves
                        // a generated unknown slave is used inside
                        if (cfgFile != null && cfgFile.Length != 0)
                        {
                            cfgFileId = device.EccCache.Add(cfgFile);
                        }
                    }
                    else
                    {
                        cfgFileId = (uint)arguments[5];
                    }

                    if (cfgFileId == 0)
                        continue;

                    // A cache id that cannot be loaded, or a cached configuration without the old
                    // slave at the recorded device index, aborts the whole device with false
                    // before anything is assigned.
                    EcConfiguration tmpConfig = device.EccCache.Get(cfgFileId);
                    if (tmpConfig == null)
                    {
                        return false;
                    }

                    oldSlave = tmpConfig.Devices[devIndex].Slaves.FirstOrDefault(slave2 => slave2.UniqueSlaveId == oldSlaveId);
                    if (oldSlave == null)
                    {
                        return false;
                    }

                    // Remember link information
                    foreach (EcDeviceCfgSlaveToSlave.CopyLink link in tmpConfig.Devices[devIndex].SlaveToSlaveData.CopyLinks)
                    {
                        // Links are collected where the old slave's physical address is the link
                        // source.
                        if (link.Src.PhysAddress == oldSlave.Address)
                        {
                            linkList.Add(link);
                        }
                    }

                    copyTask = searchTask;
                    break;
                }

                if (copyTask == null)
                    continue;

                // Replace ECopySlave command here
                List<EcTaskList.EcTask> tmpNewTasks = new List<EcTaskList.EcTask>();
                // Rebuilds oldTasks, putting a copy-Esi task in place of the creating copy task,
                // followed by the copied slave's tasks and, for the head of a single group, a
                // group-add task; a matching task with fewer than six arguments is dropped.
                foreach (EcTaskList.EcTask newtask in oldTasks)
                {
                    if (copyTask != newtask)
                    {
                        tmpNewTasks.Add(newtask);
                        continue;
                    }

                    object[] ecTaskArgs2 = device.TaskList.Get(newtask);
                    if (ecTaskArgs2.Length < 6)
                    {
                        continue;
                    }

                    uint parentUniqueId = (uint)ecTaskArgs2[0];
                    uint portNr = (uint)ecTaskArgs2[2];
                    bool insertSlave = (bool)ecTaskArgs2[3];

                    // The old slave's Esi data goes into the device's Esi file cache; a positive
                    // unique id selects the by-id task, which also records that id, otherwise the
                    // slave is referenced by vendor, product and revision only.
                    EcEniSlave esiSlaveCopy = EcDevice.CopyEsiSlaveIntoCache(device.EniFile, oldSlave);
                    if (esiSlaveCopy.UniqueId > 0)
                    {
                        tmpNewTasks.Add(
                            EcTaskList.Create(
                                EcTaskList.EType.ECopyEsiSlaveById,
                                parentUniqueId,
                                portNr,
                                insertSlave,
                                esiSlaveCopy.VendorId,
                                esiSlaveCopy.ProductCode,
                                esiSlaveCopy.RevisionNo,
                                esiSlaveCopy.UniqueId,
                                (uint)connection
                            )
                        );
                    }
                    else
                    {
                        tmpNewTasks.Add(
                            EcTaskList.Create(
                                EcTaskList.EType.ECopyEsiSlave,
                                parentUniqueId,
                                portNr,
                                insertSlave,
                                esiSlaveCopy.VendorId,
                                esiSlaveCopy.ProductCode,
                                esiSlaveCopy.RevisionNo,
                                (uint)connection
                            )
                        );
                    }

                    if (CollectTasks(device, task, out _, out uint slaveToCopyNewSlaveId, out _, out EcSlave slaveToCopy,
                        out var slaveTasks))
                    {
                        // Group members are carried over only when they head a single group; other
                        // members get neither links nor tasks here.
                        if (slaveToCopy.EniSlave.IsMemberOfGroup() == false || slaveToCopy.EniSlave.IsHeadOfSingleGroup())
                        {
                            // store link for later use
                            foreach (EcDeviceCfgSlaveToSlave.CopyLink link in linkList)
                            {
                                CopyLink copyLink = new CopyLink();
                                copyLink.NewSlaveId = slaveToCopyNewSlaveId;
                                copyLink.Slave = slaveToCopy;
                                copyLink.Link = link;
                                copyLinkAddList.Add(copyLink);
                            }

                            // add additional slave tasks with new unique slave id
                            uint newSlaveId = slaveToCopyNewSlaveId;
                            // Each collected task is re-created with its first argument set to the
                            // new slave id and all other arguments kept.
                            foreach (EcTaskList.EcTask otherTask in slaveTasks)
                            {
                                object[] otherArgs2 = device.TaskList.Get(otherTask);
                                otherArgs2[0] = newSlaveId;

                                EcTaskList.EcTask newTask = new EcTaskList.EcTask();
                                newTask.Type = otherTask.Type;
                                device.TaskList.Set(newTask, otherArgs2);

                                tmpNewTasks.Add(newTask);
                            }

                            if (slaveToCopy.EniSlave.IsHeadOfSingleGroup())
                            {
                                EcEniDevice.GroupMember eniGroup = slaveToCopy.EniSlave.GetGroupMemberData();
                                if (eniGroup != null)
                                {
                                    EcDeviceCfgGroups.Group grp = EcDeviceCfgGroups.ConvertEniGroup(slaveToCopy.Device, eniGroup);
                                    // The group is converted from the cached Eni group and its
                                    // first member replaced by the new slave id.
                                    grp.Members[0] = newSlaveId;
                                    tmpNewTasks.Add(EcTaskList.Create(EcTaskList.EType.EGroupAdd, grp));
                                }
                            }
                        }
                    }
                }

                oldTasks = tmpNewTasks;
                modified = true;
            }

            if (!modified)
                return false;

            if (copyLinkAddList.Count > 0)
            {
                foreach (var link in copyLinkAddList)
                {
                    // A link's destination is the collected entry on the same device whose slave
                    // address equals the link's destination address; links without such a partner
                    // are dropped. Offsets, size and read-only flag come from the cached link.
                    CopyLink newLink = copyLinkAddList.FirstOrDefault(c => c.Slave.Device == link.Slave.Device && c.Slave.Address == link.Link.Dst.PhysAddress);
                    if (newLink != null)
                    {
                        uint srcSlaveId = link.NewSlaveId;
                        uint dstSlaveId = newLink.NewSlaveId;
                        uint srcOffset = link.Link.Src.BitOffset;
                        uint dstOffset = link.Link.Dst.BitOffset;
                        uint size = link.Link.BitSize;
                        bool isReadOnly = link.Link.IsReadOnly;

                        oldTasks.Add(EcTaskList.Create(EcTaskList.EType.EApplySlaveLink3, srcSlaveId, dstSlaveId, srcOffset, dstOffset, size, isReadOnly));
                    }
                }
            }

            device.TaskList.Items = oldTasks;
            // After the list is replaced, cache entries no cache-based copy task references are
            // removed.
            CleanupEccCache(device);
            return true;
        }

        /// <summary>
        /// Resolves a copy task to the slave it copied from the cached configuration and gathers
        /// that slave's tasks from the cached device's task tree. Returns false when arguments are
        /// short, the cache id is 0 or unknown, the slave is missing or it is marked removed.
        /// Parent id, new id and insert flag are set as soon as the arguments are read, even if
        /// false follows.
        /// </summary>
        private static bool CollectTasks(EcDevice device, EcTaskList.EcTask copyTask, out uint slaveToCopyParentId, out uint slaveToCopyNewSlaveId, out bool slaveToCopyInsert, out EcSlave slaveToCopy, out List<EcTaskList.EcTask> slaveTasks)
        {
            slaveToCopyParentId = 0;
            slaveToCopyNewSlaveId = 0;
            slaveToCopyInsert = false;
            slaveToCopy = null;
            slaveTasks = null;

            object[] arguments = device.TaskList.Get(copyTask);
            if (arguments.Length < 6)
                return false;

            uint parentId = (uint)arguments[0];
            uint slaveId = (uint)arguments[1];
            uint newSlaveId = (uint)arguments[2];
            bool insert = (bool)arguments[3];
            int deviceIndex = (int)arguments[4];
            uint cfgFileId = 0;

            slaveToCopyParentId = parentId;
            slaveToCopyNewSlaveId = newSlaveId;
            slaveToCopyInsert = insert;

            if (copyTask.Type == EcTaskList.EType.ECopySlave)
            {
                byte[] cfgFile = (byte[])arguments[5];
                // no need to add an ecccache_file for unknown slaves
                // a generated unknown slave is used inside
                if (cfgFile != null && cfgFile.Length != 0)
                {
                    cfgFileId = device.EccCache.Add(cfgFile);
                }
            }
            else
            {
                cfgFileId = (uint)arguments[5];
            }

            if (cfgFileId == 0)
                return false;

            EcConfiguration cfg = device.EccCache.Get(cfgFileId);
            if (cfg == null)
            {
                return false;
            }

            EcSlave tmpSlave = cfg.Devices[deviceIndex].Slaves.FirstOrDefault(slave2 => slave2.UniqueSlaveId == slaveId);
            if (tmpSlave == null)
            {
                return false;
            }

            foreach (EcTaskList.EcSlaveTask slaveTask in cfg.Devices[deviceIndex].TreeCache.BuildTree().Slaves)
            {
                if ((!slaveTask.Removed) && (slaveTask.UniqueId == tmpSlave.UniqueSlaveId))
                {
                    slaveToCopy = tmpSlave;
                    slaveTasks = new List<EcTaskList.EcTask>();
                    // Same type filter as the removed-slave filter in CleanupDevice, except that
                    // ERemoveSlave is not excluded here.
                    foreach (EcTaskList.EcTask task in slaveTask.Tasks)
                    {
                        // Ignore tasks which are not part of the generation config
                        // but accurate need to ignore because Esi is used
                        if (task.Type >= EcTaskList.EType.EChangeSlaveAddress &&
                            task.Type != EcTaskList.EType.EChangeSlaveAddress &&
                            task.Type != EcTaskList.EType.EChangeParentLink)
                        {
                            slaveTasks.Add(task);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts a device's XML Emi cache to the compressed binary form: the Emi element is read
        /// from the stored node, EmiCache is cleared, and the serialised Emi is GZip-compressed
        /// into EmiCache2. A device without an XML cache is left as it is.
        /// </summary>
        public static void UpgradeEmiCache(EcConfiguration.Device device)
        {
            if (device.EmiCache == null)
                return;
            EcEmi newEmi = new EcEmi();
            using (XmlNodeReader nodeReader = new XmlNodeReader(device.EmiCache))
            {
                nodeReader.MoveToContent();
                var emiNavig = new XPathDocument(nodeReader).CreateNavigator().SelectSingleNode("Emi");
                newEmi.DeserializeFromXml(emiNavig);
            }
            device.EmiCache = null;
            var ms = new MemoryStream();
            // The GZip stream is disposed before ToArray so its final block reaches the memory
            // stream; reading the array earlier would give incomplete data.
            using (var gzip = new GZipStream(ms, CompressionMode.Compress))
            {
                newEmi.Save(gzip);
            }
            device.EmiCache2 = ms.ToArray();
        }

        // Restores addresses, names, sync managers and pdo entry data of the old slaves in the new slaves
        public static bool CheckSlavesForMissingConfigChanges(List<SlaveData> oldSlaveDataList, List<NewConfigSlaveData> slaveDataList)
        {
            // Both lists are sorted in place by unique id, so the caller's lists change order.
            // Returns false without changes when counts differ or any position pairs different
            // ids; otherwise returns whether an address, name, sync manager, comment or custom
            // variable name was copied back from an old snapshot to its new slave.
            bool modified = false;
            if (oldSlaveDataList.Count != slaveDataList.Count)
                return false;

            oldSlaveDataList.Sort(SlaveData.Comparison);
            slaveDataList.Sort(NewConfigSlaveData.Comparison);

            if (oldSlaveDataList.Where((t, i) => slaveDataList[i].Equals(t)).Count() != slaveDataList.Count)
                return false;

            for (int i = 0; i < slaveDataList.Count; ++i)
            {
                var oldData = oldSlaveDataList[i];
                var newData = slaveDataList[i];
                if (oldData.UniqueSlaveId != newData.UniqueSlaveId)
                    continue;

                if (oldData.Address != newData.Address)
                {
                    newData.Slave.Address = oldData.Address;
                    modified = true;
                }

                if (!oldData.Name.Equals(newData.Name))
                {
                    newData.Slave.Name = oldData.Name;
                    modified = true;
                }

                if (oldData.Pdos.Count != newData.Pdos.Count)
                    continue;

                // Pdos are paired by position; the first differing pdo index ends the walk for
                // that slave, while a different entry count only skips that pdo's entries.
                for (int j = 0; j < newData.Pdos.Count; ++j)
                {
                    var newPdo = newData.Pdos[j];
                    var oldPdo = oldData.Pdos[j];
                    if (newPdo.Index != oldPdo.Index)
                        break;

                    if (newPdo.Sm != oldPdo.Sm)
                    {
                        newPdo.Sm = oldPdo.Sm;
                        newData.Slave.PdosData.Write(newPdo, null, null, false);
                        modified = true;
                    }

                    if (oldPdo.PdoEntries.Count != newPdo.PdoEntries.Count)
                        continue;

                    bool entriesModified = false;
                    for (int a = 0; a < newPdo.PdoEntries.Count; ++a)
                    {
                        var newEntry = newPdo.PdoEntries[a];
                        var oldEntry = oldPdo.PdoEntries[a];
                        if (newEntry.Index != oldEntry.Index)
                            break;

                        // An entry with the same index but a different subindex is skipped rather
                        // than ending the walk.
                        if (!SlaveData.EqualsUint(newEntry.Subindex, oldEntry.Subindex))
                            continue;

                        if (!SlaveData.EqualsStr(newEntry.Comment, oldEntry.Comment))
                        {
                            newEntry.Comment = oldEntry.Comment;
                            entriesModified = true;
                        }
                        if (!SlaveData.EqualsStr(newEntry.CustomProcessVariableName, oldEntry.CustomProcessVariableName))
                        {
                            newEntry.CustomProcessVariableName = oldEntry.CustomProcessVariableName;
                            entriesModified = true;
                        }
                    }

                    // Entries are written once per pdo, after all of its entries have been
                    // compared.
                    if (entriesModified)
                    {
                        newData.Slave.PdosData.Write(newPdo, null, newPdo.PdoEntries, true);
                        modified = true;
                    }
                }
            }
            return modified;
        }

        /// <summary>
        /// Loads an older configuration into a temporary app instance, adjusts each device for a
        /// few legacy cases, and rebuilds devices and slaves in newAppInstance. When enabled, it
        /// compares the Eni of old and new device. Devices already in newAppInstance are cleared
        /// first. A failed load, cancel, failed baseline Eni or mismatch returns null, and a
        /// mismatch also clears the new devices again.
        /// </summary>
        public static List<EcCore.EcDevice> UpgradeToV15(EcCore.EcAppInstance newAppInstance, Stream inStream, bool isCompressed, string configName)
        {
            using (var appInstance = new EcAppInstance(null, null))
            {
                if (!appInstance.Configuration.Load(inStream, configName, false))
                    return null;

                using (EcProgressBar progressBar = EcProgressBar.Create(appInstance.Configuration.Devices.Count))
                {
                    // Update returning false is treated as cancel.
                    if (!progressBar.Update())
                        return null;

                    // Once a device disables the comparison it stays disabled for all later
                    // devices.
                    bool skipEniCompare = false;
                    newAppInstance.Configuration.Devices.Clear();
                    foreach (EcDevice device in appInstance.Configuration.Devices)
                    {
                        // Invisible slaves need unique addresses
                        var invisibleSlaves = device.Slaves.Where(s => s.SettingsData.Settings.Invisible).ToList();
                        var addresses = invisibleSlaves.Select(s => s.Address).ToList();
                        var distinctAddresses = addresses.Distinct().ToList();
                        // Only when invisible slaves share an address are all of them renumbered
                        // upward from 0x10000 in list order, so three such slaves get 0x10000,
                        // 0x10001 and 0x10002.
                        if (addresses.Count != distinctAddresses.Count)
                        {
                            uint address = 0x10000;
                            foreach (EcSlave invisibleSlave in invisibleSlaves)
                            {
                                invisibleSlave.Address = address++;
                            }
                            device.UpdateDependencies(false);
                        }

                        if (EcEniEngineDefaults.EnableXmlSlaveSupport)
                        {
                            bool xmlSlaveModified = false;
                            foreach (EcSlave xmlSlave in device.Slaves)
                            {
                                // Slaves with xml slave values where entry (1, 0) is unset get it
                                // written as "1"; dependencies are updated once per device
                                // afterwards.
                                if (xmlSlave.EniSlave != null &&
                                    xmlSlave.EniSlave.XmlSlaveData != null &&
                                    xmlSlave.EniSlave.XmlSlaveData.Values.Count != 0 &&
                                    !xmlSlave.EniSlave.XmlSlaveData.IsValueSet(1, 0))
                                {
                                    xmlSlave.EniSlave.XmlSlaveData.Write(1, 0, "1", false);
                                    xmlSlaveModified = true;
                                }
                            }
                            if (xmlSlaveModified)
                            {
                                device.UpdateDependencies(false);
                            }
                        }

                        foreach (EcSlave pdoSlave in device.Slaves)
                        {
                            foreach (var pdo in pdoSlave.EniSlave.PdosData.Pdos)
                            {
                                // The sync manager used by each pdo is enabled before the slave's
                                // device dependencies are verified.
                                pdoSlave.EniSlave.PdosData.EnableUsedSyncManager(pdo);
                            }
                            pdoSlave.EniSlave.Device.VerifyUpdateDependencies(false);
                        }

                        if (device.GroupsData.Groups.Count > 0)
                        {
                            // Groups receive MsuIds counting up from 10 in group order, and a name
                            // from HcGroupName or "Group n" with n the list position when that
                            // name is empty; the Eni group at the same position is updated.
                            ushort msuId = 10;
                            foreach (var group in device.GroupsData.Groups)
                            {
                                EcEniDevice.GroupMember eniGroup = device.EniDevice.Groups[device.GroupsData.Groups.IndexOf(group)];
                                eniGroup.MsuId = msuId++;
                                if (string.IsNullOrEmpty(group.HcGroupName))
                                {
                                    eniGroup.Name = string.Format("Group {0}", device.GroupsData.Groups.IndexOf(group));
                                }
                                else
                                {
                                    eniGroup.Name = group.HcGroupName;
                                }
                                device.EniDevice.GroupUpdate(eniGroup, false);
                            }
                        }

                        if (device.SettingsData.Settings.CyclicTasks.Count > 1)
                        {
                            var uniqueCyclicTasks = new List<EcDeviceCfgSettings.CyclicTask>();
                            foreach (var cyclicTask in device.SettingsData.Settings.CyclicTasks)
                            {
                                // Only the first task per TaskId counts; a repeat disables the
                                // comparison but leaves the cyclic tasks as they are.
                                if (!uniqueCyclicTasks.Any(t => t.TaskId.Equals(cyclicTask.TaskId)))
                                {
                                    uniqueCyclicTasks.Add(cyclicTask);
                                }
                            }
                            // Duplicated task ids change the generated Eni, so it can't be compared
                            if (uniqueCyclicTasks.Count != device.SettingsData.Settings.CyclicTasks.Count)
                            {
                                skipEniCompare = true;
                            }
                        }

                        // Create Eni of the old configuration
                        byte[] bufferOldEni = null;
                        if (EcCore.EcDefaultSettings.CompareEniOnProjectUpgrade)
                        {
                            using (var ms = new MemoryStream())
                            {
                                // IsFinalRebuild is set only for generating the baseline Eni and
                                // reset right after, also when generation fails.
                                device.EniDevice.IsFinalRebuild = true;
                                bool generated = device.GenerateEni(ms);
                                device.EniDevice.IsFinalRebuild = false;
                                if (!generated)
                                {
                                    return null;
                                }
                                bufferOldEni = ms.ToArray();
                            }
                        }

                        var newEmi = new EcCore.EcEmi();
                        // The Emi is duplicated by saving it and loading the bytes into a new
                        // object, so the new device does not share the old Emi instance.
                        using (var ms = new MemoryStream())
                        {
                            device.Emi.Save(ms);
                            ms.Position = 0;
                            newEmi.Load(ms);
                        }

                        EcCore.EcDevice newDevice = newAppInstance.Configuration.CreateDevice(newEmi);
                        newAppInstance.Configuration.Devices.Add(newDevice);
                        CopyCustomProperties(device.CustomProperties, newDevice.CustomProperties);

                        // Members of disabled slaves are included so they also get new slaves and
                        // can be referenced by the disabled-slave tree below.
                        var allSlaves = new List<EcSlave>();
                        allSlaves.AddRange(device.Slaves);
                        foreach (EcDevice.DisabledSlave disabledSlave in device.DisabledSlaves)
                        {
                            allSlaves.AddRange(disabledSlave.Members);
                        }

                        var slaves = new Dictionary<EcSlave, EcCore.EcSlave>();
                        foreach (EcSlave oldSlave in allSlaves)
                        {
                            // Each new slave gets the old slave's Esi data in its own Esi file
                            // cache, then name, address, custom properties and Eni slave settings;
                            // the old-to-new map drives every later lookup.
                            EcCore.EcSlave newSlave = newDevice.CreateSlave(oldSlave.VendorId, oldSlave.ProductCode, oldSlave.RevisionNo);
                            newSlave.EniFile.HideErrors = true;
                            EcEniSlave esiSlave = CopyEsiSlaveIntoCache(newSlave.EniFile, oldSlave.EniSlave);
                            newSlave.UpdateEniSlave(esiSlave.Copy());
                            CopySlaveToV15(oldSlave, newSlave);
                            slaves.Add(oldSlave, newSlave);
                            newSlave.UpdateSlaveDependencies(false);
                            newSlave.EniFile.HideErrors = false;
                            newDevice.Children.Add(newSlave);
                        }

                        var oldDisabledSlaves = new List<EcCore.EcDevice.OldDisabledSlave>();
                        if (device.DisabledSlaves.Count > 0)
                        {
                            foreach (EcDevice.DisabledSlave disabledSlave in device.DisabledSlaves)
                            {
                                var members = new List<EcCore.EcSlave>();
                                foreach (EcSlave member in disabledSlave.Members)
                                {
                                    members.Add(slaves.FirstOrDefault(s => s.Key == member).Value);
                                }

                                var oldDisabledSlave = new EcCore.EcDevice.OldDisabledSlave { Members = members };
                                // Each slave the disabled head would remove becomes a tree entry:
                                // slaves under the root attach to the master, others to their
                                // parent's new slave with the port that connects them. Parent and
                                // source are looked up by address.
                                foreach (EcEniSlave slaveToDisable in disabledSlave.Head.EniSlave.GetSlaveToRemove().ToList())
                                {
                                    var treeEntry = new EcTree.Entry();
                                    if (slaveToDisable.Parent == null || slaveToDisable.Parent.IsRootSlave)
                                    {
                                        treeEntry.Type = EcTree.EntryType.EMaster;
                                        treeEntry.Dst = newDevice;
                                    }
                                    else
                                    {
                                        treeEntry.Type = EcTree.EntryType.ESlave;
                                        treeEntry.Dst = slaves.FirstOrDefault(s => s.Key.Address == slaveToDisable.Parent.Address).Value;
                                        EcEniSlave.SlavePort port = slaveToDisable.Parent.Ports.FirstOrDefault(p => p.ConnectedSlave == slaveToDisable);
                                        if (port != null)
                                        {
                                            treeEntry.TypeDataAsUint = EcTree.PortNameToPort(EcEniSlave.SlavePort.GetPortShortName(port.Name));
                                        }
                                    }
                                    treeEntry.Src = slaves.FirstOrDefault(s => s.Key.Address == slaveToDisable.Address).Value;
                                    oldDisabledSlave.Tree.Entries.Add(treeEntry);
                                }
                                oldDisabledSlaves.Add(oldDisabledSlave);
                            }
                        }

                        // Errors of the new app instance stay hidden until the new Eni has been
                        // generated.
                        newDevice.AppInstance.HideErrors = true;
                        CopyDeviceToV15(device, slaves, newDevice);

                        // Convert the device tree
                        EcDevice.DeviceTree deviceTree = EcDevice.DeviceTree.FromEcDevice(device);
                        var tree = new EcTree();
                        // Old tree entries reference slaves by address; master and EHcSlave
                        // entries hang below the new device, others below the new slave of their
                        // parent, and entries whose slave or parent address is unknown are
                        // skipped.
                        foreach (EcDevice.DeviceTree.Entry entry in deviceTree.Entries)
                        {
                            EcTreeDevice parent;
                            if (entry.Type == EcDevice.DeviceTree.EntryType.EMaster)
                            {
                                parent = newDevice;
                            }
                            else if (entry.Type == EcDevice.DeviceTree.EntryType.EHcSlave)
                            {
                                parent = newDevice;
                            }
                            else
                            {
                                EcSlave parentSlave = device.Slaves.FirstOrDefault(s => s.Address == entry.ParentSlave);
                                if (parentSlave == null)
                                    continue;
                                parent = slaves[parentSlave];
                            }

                            EcSlave entrySlave = device.Slaves.FirstOrDefault(s => s.Address == entry.Slave);
                            if (entrySlave == null)
                                continue;

                            var newEntry = new EcTree.Entry { Dst = parent, Src = slaves[entrySlave] };
                            if (entry.Type == EcDevice.DeviceTree.EntryType.EMaster)
                            {
                                newEntry.Type = EcTree.EntryType.EMaster;
                                newEntry.TypeDataAsUint = EcTree.PortNameToPort(entry.ParentPort);
                            }
                            else if (entry.Type == EcDevice.DeviceTree.EntryType.EHcSlave)
                            {
                                newEntry.Type = EcTree.EntryType.EHcSlave;
                                newEntry.TypeDataAsUint = entry.HcGroup;
                                uint previousPortAddress;
                                EcEniSlave.SlavePort.PortName previousPortName;
                                // An EHcSlave entry whose previous port resolves to a new slave
                                // gets three values: the hc group, that slave's unique id and the
                                // port name as a number.
                                if (entrySlave.EniSlave.GetPreviousPortFromConfigSettings(out previousPortAddress, out previousPortName))
                                {
                                    EcCore.EcSlave previousSlave = newDevice.Slaves.FirstOrDefault(s => s.Address == previousPortAddress);
                                    if (previousSlave != null)
                                    {
                                        newEntry.TypeDataAsUintArray = new uint[] { newEntry.TypeDataAsUint, previousSlave.UniqueId, (uint)previousPortName };
                                    }
                                }
                            }
                            else
                            {
                                newEntry.Type = EcTree.EntryType.ESlave;
                                newEntry.TypeDataAsUint = EcTree.PortNameToPort(entry.ParentPort);
                            }
                            tree.Add(newEntry);
                        }

                        // Unique ids in each new slave's Esi cache are set to 0 and the modules
                        // cache is repacked before the device dependencies are rebuilt.
                        foreach (EcCore.EcSlave newSlave in newDevice.Slaves)
                        {
                            foreach (EcEniSlave cachedSlave in newSlave.EniFile.EsiSlaveCache.Get())
                            {
                                if (cachedSlave.UniqueId != 0)
                                {
                                    cachedSlave.UniqueId = 0;
                                }
                            }
                        }
                        foreach (EcCore.EcSlave newSlave in newDevice.Slaves)
                        {
                            newSlave.EniFile.EsiSlaveCache.RepackModulesCache();
                        }

                        newDevice.Tree = tree;
                        newDevice.ConvertDisabledSlaves(oldDisabledSlaves);
                        // The rebuild follows assigning the tree and converting disabled slaves,
                        // so it sees both.
                        newDevice.UpdateDependencies(true);

                        // Create Eni of the new configuration
                        byte[] bufferNewEni = null;
                        using (var ms = new MemoryStream())
                        {
                            if (newDevice.GenerateEni(ms))
                            {
                                bufferNewEni = ms.ToArray();
                            }
                        }
                        newDevice.AppInstance.HideErrors = false;

                        // Compared line by line after dropping lines that start with the listed
                        // prefixes, so data type, group name, comment and default size lines
                        // cannot cause a mismatch; a new Eni that failed to generate skips the
                        // comparison.
                        if (bufferOldEni != null && bufferNewEni != null && !skipEniCompare && EcCore.EcDefaultSettings.CompareEniOnProjectUpgrade)
                        {
                            string[] ignore = { "<DataType>", "<DataType DScale=", "<GroupName>", "<!--", "<DefaultSize" };
                            var oldValidator = new EniValidator(bufferOldEni, ignore);
                            var newValidator = new EniValidator(bufferNewEni, ignore);
                            // On a mismatch the warning text is logged, every device added so far
                            // is removed from newAppInstance and null is returned.
                            if (!newValidator.IsSimilar(oldValidator))
                            {
                                LogManager.GlobalLogger.LogWarn(EcLanguageManager.Instance.GetText(29176));
                                newAppInstance.Configuration.Devices.Clear();
                                return null;
                            }
                        }
                    }
                }
                return newAppInstance.Configuration.Devices;
            }
        }

        // These functions are to backup Esi slaves into the cache

        internal static EcEniSlave CopyEsiSlaveIntoCache(EcEniFile eniFile, EcEniSlave copySlave)
        {
            // Finds Esi data in the app-wide cache, by unique id when the slave has one and
            // otherwise by vendor, product and revision. A found entry whose identity differs
            // raises an assertion and is replaced by a copy of the slave without group settings
            // and copy links. With nothing found the Eni file is searched, and the slave's own
            // copy is the last resort.
            EcEniSlave esiSlave;
            if (copySlave.UniqueId > 0)
            {
                esiSlave = copySlave.Device.AppInstance.EsiSlaveCache.FindEsiSlaveById(copySlave.UniqueId, true);
            }
            else
            {
                esiSlave = copySlave.Device.AppInstance.EsiSlaveCache.FindEsiSlaveOnly(copySlave.VendorId,
                    copySlave.ProductCode, copySlave.RevisionNo, true);
            }

            if (esiSlave != null)
            {
                if ((copySlave.VendorId != esiSlave.VendorId) ||
                    (copySlave.ProductCode != esiSlave.ProductCode) ||
                    (copySlave.RevisionNo != esiSlave.RevisionNo))
                {
                    InternalError.ShowAssertion("ESI cache contains invalid slave: " + copySlave.Name);
                    esiSlave = copySlave.Copy();
                    esiSlave.ResetGroupSettings();
                    esiSlave.ResetCopyLinks();
                }
            }
            if (esiSlave == null)
            {
                esiSlave = eniFile.FindEsiSlaveOnly(copySlave.VendorId, copySlave.ProductCode, copySlave.RevisionNo, true);
                if (esiSlave == null)
                {
                    esiSlave = copySlave.Copy();
                    esiSlave.ResetGroupSettings();
                    esiSlave.ResetCopyLinks();
                }
            }
            if (esiSlave.UniqueId == 0)
            {
                eniFile.EsiSlaveCache.FindEsiSlaveOnly(copySlave.VendorId, copySlave.ProductCode, copySlave.RevisionNo, true);
            }
            // The source app instance's modules cache is copied into the Eni file before the
            // content lookup.
            eniFile.CopyModulesCache(copySlave.Device.AppInstance);

            // Now we have a valid unique ID to use
            EcEniSlave result = eniFile.EsiSlaveCache.FindEsiSlaveByContent(esiSlave);
            // Without an entry of the same content, the Eni file's cache is emptied and the slave
            // added under the next free id, so this entry takes the place of all earlier ones.
            if (result == null)
            {
                // Remove cached slaves of the configuration
                while (eniFile.EsiSlaveCache.Count > 0)
                    eniFile.EsiSlaveCache.Remove(eniFile.EsiSlaveCache.Get(0));

                // Add Esi-File to ID cache
                UInt32 newUniqueId = eniFile.EsiSlaveCache.NextUniqueId;
                EcEniDevice origDevice = esiSlave.Device;
                // The slave belongs to the Eni file's device only while it is copied and is moved
                // back right after, so the copy is tied to the target device while the source
                // keeps its own.
                EcEniDevice.ChangeSlaveDevice(esiSlave, eniFile.Device);
                EcEniSlave copyOfSlave = esiSlave.Copy();
                EcEniDevice.ChangeSlaveDevice(esiSlave, origDevice);
                copyOfSlave.ResetCopyLinks();
                result = eniFile.EsiSlaveCache.Add(newUniqueId, copyOfSlave);
            }
            return result;
        }

        /// <summary>
        /// Copies device-level data into the new device: settings, trace variables, groups and
        /// slave-to-slave copy links. Slave references go through the old-to-new slave map, groups
        /// by unique slave id and links by physical address.
        /// </summary>
        private static void CopyDeviceToV15(EcDevice device, Dictionary<EcSlave, EcCore.EcSlave> slaves, EcCore.EcDevice newDevice)
        {
            // EcDevice
            newDevice.Name = device.Name;

            // EcDeviceCfgSettings
            var settingsDevice = device.SettingsData.Settings;
            var settingsDeviceNew = newDevice.SettingsData.Settings;
            settingsDeviceNew.SelectedNetworkAdapter = settingsDevice.SelectedNetworkAdapter;
            settingsDeviceNew.EoeUseEndPointDriver = settingsDevice.EoeUseEndPointDriver;
            settingsDeviceNew.EoeConnectionName = settingsDevice.EoeConnectionName;
            settingsDeviceNew.CycleTimeUs = settingsDevice.CycleTimeUs;
            // The old mode is cast by number to both the pre-V28 mode and the current mode enum,
            // so both enums must keep the old numbering.
            settingsDeviceNew.ModeUntilV28 = (EcCore.EcDeviceCfgSettings.MasterModeUntilV28)settingsDevice.Mode;
            settingsDeviceNew.Mode = (EcCore.EcDeviceCfgSettings.MasterMode)settingsDevice.Mode;
            settingsDeviceNew.InitCmdsRetries = settingsDevice.InitCmdsRetries;
            settingsDeviceNew.LocalEniFile = settingsDevice.LocalEniFile;
            settingsDeviceNew.DcMode = (EcCore.EcDeviceCfgSettings.SettingsDcMode)settingsDevice.DcMode;
            settingsDeviceNew.ContinuousRunTimeMeasuring = settingsDevice.ContinuousRunTimeMeasuring;
            settingsDeviceNew.SyncWindowMonitoring = settingsDevice.SyncWindowMonitoring;
            settingsDeviceNew.SystemTime64Bit = settingsDevice.SystemTime64Bit;
            settingsDeviceNew.ExternalSyncSlaveAddress = settingsDevice.ExternalSyncSlaveAddress;
            settingsDeviceNew.SourceMacAddress = settingsDevice.SourceMacAddress;

            // Lists are cleared first so entries already in the new device do not remain beside
            // the copied ones.
            settingsDeviceNew.MasterProperties.Clear();
            foreach (var property in settingsDevice.MasterProperties)
            {
                settingsDeviceNew.MasterProperties.Add(new EcCore.EcDeviceCfgSettings.MasterProperty()
                {
                    Name = property.Name,
                    Value = property.Value
                });
            }

            settingsDeviceNew.CyclicTasks.Clear();
            foreach (var task in settingsDevice.CyclicTasks)
            {
                settingsDeviceNew.CyclicTasks.Add(new EcCore.EcDeviceCfgSettings.CyclicTask()
                {
                    Comment = task.Comment,
                    CycleTime = task.CycleTime,
                    TaskId = task.TaskId
                });
            }
            // The settings are written back once, after all fields and lists are filled.
            newDevice.SettingsData.Write(settingsDeviceNew, false);

            // EcDeviceCfgTraceData
            if (device.TraceData.Variables.Count > 0)
            {
                foreach (var v in device.TraceData.Variables)
                {
                    // Trace variables get their list position as BitOffset and IsInput false; the
                    // third variable gets BitOffset 2.
                    var tracevar = new EcCore.EcDeviceCfgTraceData.Variable()
                    {
                        Name = v.Name,
                        BitOffset = (uint)device.TraceData.Variables.IndexOf(v),
                        BitSize = v.BitSize,
                        DataType = v.DataType,
                        IsInput = false
                    };
                    newDevice.TraceData.Variables.Add(tracevar);
                }
            }

            // EcDeviceCfgGroups
            foreach (var group in device.GroupsData.Groups)
            {
                // Every member id must belong to a slave in the map, since the matched new slave's
                // UniqueId is read directly.
                var newGroup = new EcCore.EcDeviceCfgGroups.Group()
                {
                    Members = group.Members.Select(member => slaves.FirstOrDefault(s => s.Key.UniqueSlaveId == member).Value.UniqueId).ToList(),
                    PinGroup = group.PinGroup,
                    PdiInOffset = group.PdiInOffset,
                    PdiOutOffset = group.PdiOutOffset,
                    HcIdentificationValue = group.HcIdentificationValue,
                    HcGroupName = group.HcGroupName
                };

                // Name and MsuId come from the Eni group at the same position, which UpgradeToV15
                // set just before.
                var eniGroup = device.EniDevice.Groups[device.GroupsData.Groups.IndexOf(group)];
                newGroup.Name = eniGroup.Name;
                newGroup.MsuId = eniGroup.MsuId;

                newDevice.GroupsData.Add(newGroup, true);
            }

            // EcDeviceSlaveToSlave
            foreach (var link in device.SlaveToSlaveData.CopyLinks)
            {
                // Both link ends are resolved by physical address to new slaves; offsets, pdo
                // index, size and read-only flag are copied as they are.
                var copyLink = new EcCore.EcDeviceCfgSlaveToSlave.CopyLink()
                {
                    Src = new EcCore.EcDeviceCfgSlaveToSlave.CopyLinkEntry()
                    {
                        UniqueId = slaves.FirstOrDefault(s => s.Key.Address == link.Src.PhysAddress).Value.UniqueId,
                        BitOffset = link.Src.BitOffset,
                        PdoIndex = link.Src.PdoIndex
                    },
                    Dst = new EcCore.EcDeviceCfgSlaveToSlave.CopyLinkEntry()
                    {
                        UniqueId = slaves.FirstOrDefault(s => s.Key.Address == link.Dst.PhysAddress).Value.UniqueId,
                        BitOffset = link.Dst.BitOffset,
                        PdoIndex = link.Dst.PdoIndex
                    },
                    BitSize = link.BitSize,
                    IsReadOnly = link.IsReadOnly
                };
                newDevice.SlaveToSlaveData.CopyLinks.Add(copyLink);
            }
        }

        private static void CopySlaveToV15(EcSlave slave, EcCore.EcSlave newSlave)
        {
            // EcSlave
            newSlave.Name = slave.Name;
            // Name and address are set before the Eni slave import.
            newSlave.Address = slave.Address;
            CopyCustomProperties(slave.CustomProperties, newSlave.CustomProperties);

            // Import new eni config
            EcEniImport.ImportEniSlave(slave.EniSlave, newSlave);
        }

        /// <summary>
        /// The old and new property lists use KeyValue types from different namespaces, so each
        /// pair is re-created as the EcCore type with the same key and value.
        /// </summary>
        private static void CopyCustomProperties(EcCustomPropertyList customProperties, EcCore.EcCustomPropertyList newCustomProperties)
        {
            var list = new List<EcConfiguration.KeyValue<string, string>>();
            customProperties.SerializeToXml(list);

            // Create new list of deriven classes
            var newList = new List<EcCore.EcConfiguration.KeyValue<string, string>>();
            foreach (var item in list)
            {
                newList.Add(new EcCore.EcConfiguration.KeyValue<string, string>(item.Key, item.Value));
            }

            newCustomProperties.DeserializeXml(newList);
        }

        /// <summary>
        /// Holds the kept lines of an Eni buffer for a line-wise comparison.
        /// </summary>
        private class EniValidator
        {
            private readonly string[] _lines;

            public EniValidator(byte[] buffer, string[] ignore = null)
            {
                _lines = ReadAllNotIgnoredLines(buffer, ignore);
            }

            /// <summary>
            /// Decodes UTF-8, splits on '\n' and strips a trailing '\r', so LF and CRLF files
            /// compare equal; a line whose trimmed text starts with an ignore prefix is dropped, so
            /// "  &lt;DataType&gt;INT&lt;/DataType&gt;" is skipped. A null or empty buffer gives no
            /// lines.
            /// </summary>
            private static string[] ReadAllNotIgnoredLines(byte[] buffer, string[] ignore)
            {
                List<string> list = new List<string>();
                if (buffer != null && buffer.Length>0)
                {
                    var lines = System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Length).Split('\n');
                    foreach (var line in lines)
                    {
                        if (ignore == null || ignore.Any(i => line.Trim().StartsWith(i)) == false)
                        {
                            list.Add(line.TrimEnd('\r'));
                        }
                    }
                }
                return list.ToArray();
            }

            /// <summary>
            /// Similar means the same number of kept lines and each pair equal by ordinal
            /// comparison; reordered lines count as different.
            /// </summary>
            public bool IsSimilar(EniValidator e)
            {
                var a = _lines;
                var b = e._lines;
                if (a.Length != b.Length)
                {
                    return false;
                }
                for (int i = 0; i < a.Length; i++)
                {
                    var lineA = a[i];
                    var lineB = b[i];
                    if (!lineA.Equals(lineB))
                    {
                        return false;
                    }
                }
                return true;
            }

            public void WriteToFile(string path)
            {
                File.WriteAllLines(path, _lines);
            }
        }

        /// <summary>
        /// Collects what the old loader reports through callbacks: one HlpDevice per Eni device,
        /// created when that device's settings are deserialised, with HlpSlave entries added later.
        /// The settings callback must run before the UI callbacks of the same device, which look
        /// the entry up with the indexer.
        /// </summary>
        private class EcConfigurationV1Helper : EcConfigurationV1.IHelper
        {            public readonly Dictionary<EcEniDevice, HlpDevice> Devices;

            public EcConfigurationV1Helper()
            {
                Devices = new Dictionary<EcEniDevice, HlpDevice>();
            }

            public void OnDeviceLoadUiConfiguration(EcSerializationInfo serInfo, XPathNavigator uiNode, EcEniDevice device)
            {
                // Throws KeyNotFoundException when no settings callback registered this device.
                HlpDevice hlpd = Devices[device];
                XPathNavigator emiNode = uiNode.SelectSingleNode("Emi");
                if (emiNode != null)
                {
                    hlpd.Emi.DeserializeFromXml(emiNode);
                }

                XPathNavigator customPropNode = uiNode.SelectSingleNode("CustomProperties");
                if (customPropNode != null)
                {
                    XPathNodeIterator nodeIt = customPropNode.Select("Property");
                    EcCustomPropertyList list = new EcCustomPropertyList();
                    // Custom properties are parsed into a temporary list and serialised into the
                    // helper's key/value list, which LoadV1 later deserialises onto the device.
                    OnDeserializeCustomProperties(list, serInfo, nodeIt);
                    list.SerializeToXml(hlpd.CustomProperties);
                }

                XPathNavigator eoeProps = uiNode.SelectSingleNode("EoeEndPoint");
                if (eoeProps != null)
                {
                    // GetAttribute returns an empty string for a missing attribute, so absent
                    // attributes leave the existing values in place.
                    string val = eoeProps.GetAttribute("Enable", "");
                    if (val != string.Empty)
                    {
                        hlpd.EoeUseEndPointDriver = EcXmlUtility.ParseBoolean(serInfo, val);
                    }

                    string adapter = eoeProps.GetAttribute("Name", "");
                    if (adapter != string.Empty)
                    {
                        hlpd.EoeConnectionName = adapter;
                    }
                }
            }

            /// <summary>
            /// Values are stored as text under the keys LoadV1 reads, numbers through ParseUint and
            /// ToString. A missing CycleTimeUs or MasterMode is reported and this method goes on,
            /// leaving the key absent or Mode as EUnknown. Devices.Add throws if the same device is
            /// deserialised twice.
            /// </summary>
            public void OnDeserializeConfigDevice(EcSerializationInfo serInfo, XPathNavigator settingsNode, EcEniDevice device)
            {
                HlpDevice newSettings = new HlpDevice();
                newSettings.Emi = new EcEmi();
                XPathNavigator node = settingsNode.SelectSingleNode("CycleTimeUs");
                if (node != null)
                {
                    newSettings.Settings.Add("CycleTimeUs", EcXmlUtility.ParseUint(serInfo, node).ToString());
                }
                else
                {
                    EcXmlUtility.ReportEsiError(serInfo, settingsNode,
                        "Expected tag Device/Engine/Settings/CycleTimeUs");
                }
                node = settingsNode.SelectSingleNode("InitCmdsRetries");
                if (node != null)
                {
                    newSettings.Settings.Add("InitCmdsRetries", EcXmlUtility.ParseUint(serInfo, node).ToString());
                }
                node = settingsNode.SelectSingleNode("LocalEniFile");
                if (node != null)
                {
                    newSettings.LocalEniFile = node.Value;
                }
                node = settingsNode.SelectSingleNode("MasterMode");
                if (node != null)
                {
                    // Parsed as a number and cast, so 1 becomes ERemote and 2 ELocal.
                    newSettings.Mode = (EMasterMode)(int)EcXmlUtility.ParseUint(serInfo, node);
                }
                else
                {
                    EcXmlUtility.ReportEsiError(serInfo, settingsNode,
                        "Expected tag Device/Engine/Settings/MasterMode");
                }
                node = settingsNode.SelectSingleNode("Dc");
                if (node != null)
                {
                    OnDeserializeConfigDeviceDcSettings(newSettings, node);
                }
                Devices.Add(device, newSettings);
            }
            
            private static void OnDeserializeCustomProperties(EcCustomPropertyList customPropertyList,
                EcSerializationInfo serInfo, XPathNodeIterator nodeIt)
            {
                if (InternalError.AssertArgument(serInfo != null, "DeserializeXml: serInfo is null"))
                    return;
                if (InternalError.AssertArgument(nodeIt != null, "DeserializeXml: nodeIt is null"))
                    return;

                // The target list is cleared first; entries without a Key are reported and
                // skipped, and a missing Value gives an empty string.
                customPropertyList.Clear();
                while (nodeIt.MoveNext())
                {
                    if (nodeIt.Current != null)
                    {
                        string key = nodeIt.Current.GetAttribute("Key", "");
                        if (key == string.Empty)
                        {
                            EcXmlUtility.ReportEsiError(serInfo, nodeIt.Current, "Expected attribute Device/Slave/Engine/Settings/CustomProperties/Property@Key");
                        }      
                        else
                        {
                            string val = nodeIt.Current.GetAttribute("Value", "");  
                            customPropertyList.Add(key, val);
                        }
                    }
                }
            }

            private static void OnDeserializeXmlSlaveData(Dictionary<string, string> values, EcSerializationInfo serInfo,
                XPathNodeIterator nodeIt)
            {
                if (InternalError.AssertArgument(serInfo != null, "DeserializeXml: serInfo is null"))
                    return;
                if (InternalError.AssertArgument(nodeIt != null, "DeserializeXml: nodeIt is null"))
                    return;

                // Values go into a dictionary here, so a repeated Key throws from Dictionary.Add.
                values.Clear();
                while (nodeIt.MoveNext())
                {
                    if (nodeIt.Current != null)
                    {
                        string key = nodeIt.Current.GetAttribute("Key", "");
                        if (key == string.Empty)
                        {
                            EcXmlUtility.ReportEsiError(serInfo, nodeIt.Current, "Expected attribute Device/Slave/Engine/Settings/XmlSlaveData/Entry@Key");
                        }
                        else
                        {
                            string val = nodeIt.Current.GetAttribute("Value", "");
                            values.Add(key, val);
                        }
                    }
                }
            }

            /// <summary>
            /// Every Dc attribute is stored, an empty string for a missing one, so all five keys
            /// exist once a Dc node is present; LoadV1 matches the mode text against three names.
            /// </summary>
            private void OnDeserializeConfigDeviceDcSettings(HlpDevice cfgDevice, XPathNavigator dcSettingsNode)
            {
                string val = dcSettingsNode.GetAttribute("Mode", "");
                cfgDevice.Settings.Add("Dc.DcMode", val);
                val = dcSettingsNode.GetAttribute("ContinuousRunTimeMeasuring", "");
                cfgDevice.Settings.Add("Dc.ContinuousRunTimeMeasuring", val);
                val = dcSettingsNode.GetAttribute("SyncWindowMonitoring", "");
                cfgDevice.Settings.Add("Dc.SyncWindowMonitoring", val);
                val = dcSettingsNode.GetAttribute("SystemTime64Bit", "");
                cfgDevice.Settings.Add("Dc.SystemTime64Bit", val);
                val = dcSettingsNode.GetAttribute("DcSupported", "");
                cfgDevice.Settings.Add("Dc.DcSupported", val);
            }

            public void OnSlaveLoadUiConfiguration(EcSerializationInfo serInfo, XPathNavigator uiNode, EcEniSlave slave)
            {
                if (InternalError.AssertArgument(uiNode != null, null))
                    return;

                HlpSlave slvCfg = new HlpSlave();
                // The Eni slave's address is recorded so LoadV1 can pair this entry with a built
                // slave.
                slvCfg.Address = slave.Address;

                XPathNavigator customPropNode = uiNode.SelectSingleNode("CustomProperties");
                if (customPropNode != null)
                {
                    XPathNodeIterator nodeIt = customPropNode.Select("Property");
                    EcCustomPropertyList list = new EcCustomPropertyList();
                    OnDeserializeCustomProperties(list, serInfo, nodeIt);
                    list.SerializeToXml(slvCfg.CustomProperties);
                }

                if (EcEniEngineDefaults.EnableXmlSlaveSupport)
                {
                    XPathNavigator xmlSlaveDataNode = uiNode.SelectSingleNode("XmlSlaveData");
                    if (xmlSlaveDataNode != null)
                    {
                        XPathNodeIterator nodeIt = xmlSlaveDataNode.Select("Entry");
                        OnDeserializeXmlSlaveData(slvCfg.XmlSlaveValues, serInfo, nodeIt);
                    }
                }
                // Added to the HlpDevice of the slave's Eni device, which the settings callback
                // must already have created.
                Devices[slave.Device].Slaves.Add(slvCfg);
            }

            /// <summary>
            /// Numbers match the stored MasterMode values; LoadV1 maps only ERemote and ELocal.
            /// </summary>
            public enum EMasterMode
            {
                EUnknown = 0,
                ERemote = 1,
                ELocal = 2,
                EOffline = 3
            }
            
            public class HlpSlave
            {
                public HlpSlave()
                {
                    CustomProperties = new List<KeyValuePair<string, string>>();
                    XmlSlaveValues = new Dictionary<string, string>();
                }

                public uint Address { get; set; }
                public List<KeyValuePair<string, string>> CustomProperties { get; private set; }
                public Dictionary<string, string> XmlSlaveValues { get; private set; }
            }
            
            public class HlpDevice
            {
                public HlpDevice()
                {
                    Emi = new EcEmi();
                    CustomProperties = new List<KeyValuePair<string, string>>();
                    Settings = new Dictionary<string, string>();
                    Slaves = new List<HlpSlave>();
                }

                public EcEmi Emi { get; set; }

                public List<KeyValuePair<string, string>> CustomProperties { get; private set; }

                public Dictionary<string, string> Settings { get; private set; }

                public bool EoeUseEndPointDriver { get; set; }

                public string EoeConnectionName { get; set; }

                public string LocalEniFile { get; set; }

                public EMasterMode Mode { get; set; }

                public List<HlpSlave> Slaves { get; private set; }
            }
        }

        /// <summary>
        /// Flag set for UpgradeToV9ByFlags; EDefault is the empty set and the two features combine
        /// as 3.
        /// </summary>
        [Flags]
        private enum EEUpgradeConfigToV9
        {
            EDefault = 0,
            ECopySubTreeForEk1122 = 1,
            EHideCoreErrors = 2
        }
    }
}
