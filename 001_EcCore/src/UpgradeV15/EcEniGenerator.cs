/*
 * Turns the device's recorded edit tasks into an ENI device model, and turns an ENI device back
 * into tasks. VerifyUpdateDependencies strips rebuild and pre-clear tasks. It then replays either
 * only the tasks added since its last run onto the existing _device.EniFile, or the whole list
 * onto a new EcEniFile, routing each task by type to the Handle* methods. Those methods share a
 * dictionary from task slave id to ENI slave, the station address counters and DisabledSlaves.
 * Saving EniSlaveIds and _oldTaskList at the end is what lets the next call take the incremental
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcEniEngine;
using EcResources.Logger;

namespace EcCore.UpgradeV15
{
    /// <summary>
    /// Keeps state between VerifyUpdateDependencies calls: the slave id mapping, the consumed
    /// tasks, the address counters and the disabled slaves. One instance therefore serves one
    /// EcDevice across repeated generations.
    /// </summary>
    internal class EcEniGenerator
    {
        /// <summary>
        /// Record of one EDisableSlave task. Head is the (task slave id, ENI slave) pair of the
        /// disabled slave, Children holds the other slaves taken out with it, and Group is the
        /// group headed by that slave, which EEnableSlave adds back.
        /// </summary>
        internal class DisabledSlave
        {
            public DisabledSlave()
            {
                // Created empty so the disable handler can add children without a null check.
                this.Children = new Dictionary<uint, EcEniSlave>();
            }

            /// <summary>
            /// Stays the default pair (key 0, null slave) until the disable handler finds the
            /// removed slave in the mapping.
            /// </summary>
            public KeyValuePair<uint, EcEniSlave> Head { get; set; }

            public Dictionary<uint, EcEniSlave> Children { get; private set; }

            /// <summary>
            /// Null when the disabled slave headed no group.
            /// </summary>
            public EcEniDevice.GroupMember Group { get; set; }

            /// <summary>
            /// Linear scan over all records, matching either the head key or any child key; an
            /// empty list gives false. Example: one record with head 5 and children 6 and 7 gives
            /// true for 7 and false for 8.
            /// </summary>
            public static bool IsSlaveDisabled(List<DisabledSlave> disabledSlaves, uint slaveId)
            {
                foreach (var ds in disabledSlaves)
                {
                    var head = ds.Head;
                    if (head.Key == slaveId)
                        return true;

                    foreach (var child in ds.Children)
                    {
                        if (child.Key == slaveId)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Snapshot-and-compare helper. Reset records each device slave and its MDP module idents
        /// before replay. Check then picks out ENI slaves that are new or whose module list
        /// changed, and has only those checked for duplicate variable names.
        /// </summary>
        private class DuplicateVariables
        {
            /// <summary>
            /// One snapshot row: a device slave's unique id and its module idents in slot order.
            /// </summary>
            private class Entry
            {
                public uint Slave { get; set; }

                public List<uint> MdpAssignments { get; set; }
            }

            /// <summary>
            /// Device whose slaves Reset copies into the snapshot.
            /// </summary>
            private readonly EcDevice _device = null;
            private readonly List<Entry> _slaves = new List<Entry>();
            /// <summary>
            /// Task types that can bring in slaves or change module sets. Check returns early
            /// unless the replayed batch contains at least one of them.
            /// </summary>
            private readonly List<EcTaskList.EType> _tasks = new List<EcTaskList.EType> { EcTaskList.EType.EAppendSlave, EcTaskList.EType.EInsertSlaveBefore, EcTaskList.EType.EAppendOnlineSlave, EcTaskList.EType.EAssignSlot, EcTaskList.EType.EResetEsiData };

            public DuplicateVariables(EcDevice device)
            {
                _device = device;
            }

            /// <summary>
            /// Rebuilds the snapshot from the current device slaves; a slave without MDP support
            /// gets an empty module list.
            /// </summary>
            public void Reset()
            {
                // Cleared first so repeated Reset calls do not pile up rows for the same slave.
                _slaves.Clear();

                foreach (var slave in _device.Slaves)
                {
                    var entry = new Entry() { Slave = slave.UniqueSlaveId, MdpAssignments = new List<uint>() };
                    // Module idents follow SlotModulePairs order, the same order CheckMdpModule
                    // walks by index.
                    if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp))
                    {
                        foreach (var module in slave.MdpData.SlotModulePairs)
                            entry.MdpAssignments.Add(module.ModuleEntry.ModuleIdent);
                    }
                    _slaves.Add(entry);
                }
            }

            /// <summary>
            /// Called once after replay with the replayed tasks and the final id-to-slave mapping.
            /// An EResetEsiData task empties the snapshot, so CheckSlave then reports every slave
            /// as new and all of them go through renaming.
            /// </summary>
            public void Check(List<EcTaskList.EcTask> tasks, Dictionary<uint, EcEniSlave> eniSlaves, EcEniFile eniFile)
            {
                // Example: a batch of only EEditPdo tasks matches none of the five types and
                // returns here.
                if (!tasks.Any(task => _tasks.Any(task2 => task.Type == task2)))
                    return;

                if (tasks.Any(task => task.Type == EcTaskList.EType.EResetEsiData))
                    _slaves.Clear();

                var renameSlaves = new List<EcEniSlave>();
                // A slave is collected if its id was not in the snapshot, or if it was but its
                // module list differs.
                foreach (var slave in eniSlaves)
                {
                    if (CheckSlave(slave.Key))
                        renameSlaves.Add(slave.Value);
                    else if (CheckMdpModule(slave.Key, slave.Value))
                        renameSlaves.Add(slave.Value);
                }

                // With nothing collected, no verification or renaming happens.
                if (renameSlaves.Count > 0)
                {
                    // Dependencies are refreshed with errors hidden first. The caller's HideErrors
                    // value is put back before the name check, so renaming runs under it.
                    var hErrors = eniFile.HideErrors;
                    eniFile.HideErrors = true;
                    eniFile.Device.VerifyUpdateDependencies(false);
                    eniFile.HideErrors = hErrors;
                    // Only the collected slaves are passed, and dependencies are updated once more
                    // after the renaming.
                    eniFile.Device.VerifyUniqueVariableNames(renameSlaves.ToArray(), false);
                    eniFile.Device.UpdateDependencies();
                }
            }

            /// <summary>
            /// True when the id is missing from the snapshot, meaning the slave was added after
            /// Reset. With an empty snapshot every id counts as new.
            /// </summary>
            private bool CheckSlave(uint slaveId)
            {
                foreach (var entry in _slaves)
                {
                    if (slaveId == entry.Slave)
                        return false;
                }

                return true;
            }

            /// <summary>
            /// For a slave present in the snapshot, compares module counts and then module idents
            /// position by position. Example: snapshot [10, 20] against ENI modules [10, 30]
            /// differs at index 1 and returns true; [10] alone returns true on the count. Unknown
            /// ids, non-MDP slaves and identical lists give false.
            /// </summary>
            private bool CheckMdpModule(uint slaveId, EcEniSlave eniSlave)
            {
                foreach (var entry in _slaves)
                {
                    if (slaveId == entry.Slave)
                    {
                        // break leaves the loop and falls through to the final false.
                        if (!eniSlave.IsSupported(EcEniSlave.EFeature.EMdp))
                            break;

                        if (eniSlave.MdpData.SlotModulePairs.Count != entry.MdpAssignments.Count)
                            return true;

                        for (var i = 0; i < eniSlave.MdpData.SlotModulePairs.Count; i++)
                        {
                            if (eniSlave.MdpData.SlotModulePairs[i].ModuleEntry.ModuleIdent != entry.MdpAssignments[i])
                                return true;
                        }

                        return false;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Maps each ENI slave to its task slave id. It is rewritten at the end of every
        /// VerifyUpdateDependencies call and inverted at the start of the next incremental one;
        /// while it is null, every call rebuilds from scratch.
        /// </summary>
        public Dictionary<EcEniSlave, uint> EniSlaveIds { get; set; }

        /// <summary>
        /// Cleared on a full rebuild but kept across incremental runs, so an EEnableSlave in a
        /// later batch can still find its record.
        /// </summary>
        public List<DisabledSlave> DisabledSlaves { get; private set; }

        /// <summary>
        /// Created empty in the constructor; each entry pairs a uint key with a list of string
        /// name/value pairs.
        /// </summary>
        public List<EcConfiguration.KeyValue<uint, List<EcConfiguration.KeyValue<string, string>>>> PendingCustomProperties { get; private set; }

        /// <summary>
        /// When true, per-task dependency checks are skipped unless an ERebuildEni task was found
        /// in the list.
        /// </summary>
        public bool LoadFromConfig { get; set; }

        /// <summary>
        /// Copy of the task list as of the last completed run; its count marks where the next
        /// incremental replay starts.
        /// </summary>
        internal EcTaskList OldTaskList
        {
            get { return _oldTaskList; }
        }

        /// <summary>
        /// Post-increment: each read returns the current value and then advances it. Example: after
        /// a reset to start address 1001, three appended slaves get 1001, 1002 and 1003.
        /// </summary>
        private uint NextStationAddress
        {
            get { return _stationAddress++; }
        }

        /// <summary>
        /// Separate counter for invisible slaves. It starts at 65536, one above the largest 16-bit
        /// value, so their addresses stay apart from the visible range.
        /// </summary>
        private uint NextStationAddressInvisible
        {
            get { return _stationAdressInvisible++; }
        }

        /// <summary>
        /// Set to SlaveStartAddress on a full rebuild, and recomputed by UpdateStationAddress after
        /// verifications and slave removals.
        /// </summary>
        private uint _stationAddress = 1;

        /// <summary>
        /// Only incremented in this code, so it keeps counting across runs.
        /// </summary>
        private uint _stationAdressInvisible = 65536;

        /// <summary>
        /// Owning device: the source of the task list, the EMI properties and the ECC cache, and
        /// the holder of the ENI file that is replaced at the end of each run.
        /// </summary>
        private readonly EcDevice _device;

        //Workaround: Check for duplicate variable names when adding a slave to report wrong variables on error
        private readonly DuplicateVariables _duplicateVariables;

        // Tasks already used for xml generation.
        private readonly EcTaskList _oldTaskList;

        /// <summary>
        /// Read from the EMI features group only when a new ENI file is set up. It selects how
        /// CreateDefaultSlaveName and HasDefaultSlaveName form default names.
        /// </summary>
        private bool _exportSlaveNamesWithType;

        /// <summary>
        /// All collections start empty and EniSlaveIds stays null, so the first
        /// VerifyUpdateDependencies call always takes the full rebuild path.
        /// </summary>
        public EcEniGenerator(EcDevice device)
        {
            _device = device;
            _duplicateVariables = new DuplicateVariables(device);

            PendingCustomProperties = new List<EcConfiguration.KeyValue<uint, List<EcConfiguration.KeyValue<string, string>>>>();

            // Tasks already used for xml generation.
            _oldTaskList = new EcTaskList();

            DisabledSlaves = new List<DisabledSlave>();
        }

        /// <summary>
        /// Runs before each task: verifies the whole ENI device and recomputes the next station
        /// address. It skips this when there is no previous task or when the (previous, current)
        /// pair is one of the listed combinations. Example: five consecutive EAppendSlave tasks
        /// trigger no verification between them, only before the next task of another type.
        /// </summary>
        private void VerifyUpdateDependenciesForEni(EcEniFile eniFile, EcTaskList.EcTask lastTask, EcTaskList.EcTask task)
        {
            if (lastTask == null)
                return;

            if (new[]
                {
                    new[] {EcTaskList.EType.EAppendSlave, EcTaskList.EType.EAppendSlave},
                    new[] {EcTaskList.EType.EAppendOnlineSlave, EcTaskList.EType.EAppendOnlineSlave},
                    new[] {EcTaskList.EType.EEditPdo, EcTaskList.EType.EEditPdo},
                    new[] {EcTaskList.EType.ECopySlaveWithEccCache, EcTaskList.EType.EChangeSlaveAddress},
                    new[] {EcTaskList.EType.EChangeSlaveName, EcTaskList.EType.ECopySlaveWithEccCache},
                    new[] {EcTaskList.EType.EChangeSlaveAddress, EcTaskList.EType.EChangeSlaveName},
                    new[] {EcTaskList.EType.EEditPdo, EcTaskList.EType.EChangeSlaveAddress},
                    new[] {EcTaskList.EType.EEditPdo, EcTaskList.EType.EChangeSlaveName},
                    new[] {EcTaskList.EType.EChangeSlaveName, EcTaskList.EType.EEditPdo},
                    new[] {EcTaskList.EType.EChangeMdpModuleName, EcTaskList.EType.EChangeMdpModuleName},
                }.Any(ignore => lastTask.Type == ignore[0] && task.Type == ignore[1]))
                return;

            // Consecutive slot assignments skip the check when their param[1] values differ;
            // HandleMdpTask reads param[1] as the slot index. Two assignments to the same slot
            // index are verified in between.
            if (lastTask.Type == EcTaskList.EType.EAssignSlot && task.Type == EcTaskList.EType.EAssignSlot)
            {
                var lastParams = _device.TaskList.Get(lastTask);
                var taskParams = _device.TaskList.Get(task);
                if ((uint)lastParams[1] != (uint)taskParams[1])
                    return;
            }

            // The counter is recomputed from the verified device, so the next appended slave gets
            // an address after the highest one in use.
            eniFile.Device.VerifyUpdateDependencies(false);

            UpdateStationAddress(eniFile.Device);
        }

        /// <summary>
        /// Sets _stationAddress for the next visible slave. An empty device gets the start address;
        /// otherwise it is one above the highest address among slaves that are neither root nor
        /// invisible. Example: visible slaves at 1001, 1002 and 1005 plus an invisible one at 65536
        /// give 1006.
        /// </summary>
        private void UpdateStationAddress(EcEniDevice device)
        {
            // Update station address
            if (device.Slaves.Count == 0)
            {
                _stationAddress = _device.Emi.MasterGrp["SlaveStartAddress"].GetAsUint32(EcEmiProperty.EObject.EValue);
            }
            else // 0 not taken into account
            {
                uint highestStationAddress = 0;
                foreach (var eniSlave in device.Slaves)
                {
                    if (eniSlave.IsRootSlave || eniSlave.SettingsData.Settings.Invisible)
                        continue;

                    if (eniSlave.Address > highestStationAddress)
                        highestStationAddress = eniSlave.Address;
                }
                _stationAddress = highestStationAddress + 1;
            }

            // Find lowest free number
            var startAddress = _device.Emi.MasterGrp["SlaveStartAddress"].GetAsUint32(EcEmiProperty.EObject.EValue);
            var maxSlaveCount = _device.Emi.MasterGrp["MaxSlaveCount"].GetAsUint32(EcEmiProperty.EObject.EValue);
            // When a maximum count is set and the candidate lies outside the window from start to
            // start+max-1, the lowest unused address in the window is taken instead. If the window
            // is full, the candidate stays. Example: start 1001, max 3, candidate 1006: 1007 >
            // 1004, so 1001 to 1003 are scanned and the first free one is chosen.
            if (maxSlaveCount > 0 && _stationAddress + 1 > startAddress + maxSlaveCount)
            {
                for (var i = startAddress; i < startAddress + maxSlaveCount; i++)
                {
                    // This test covers every slave, including the invisible and root ones skipped
                    // above.
                    if (!device.Slaves.Any(slave => slave.Address == i))
                    {
                        _stationAddress = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Entry point of generation; force goes to the final device verification and to
        /// UpdateChangeList. An exception thrown while handling a single task is logged and does
        /// not stop the run, and the method's only return gives true.
        /// </summary>
        public bool VerifyUpdateDependencies(bool force)
        {
            EcEniFile eniFile = null;
            var eniSlaves = new Dictionary<uint, EcEniSlave>();
            EcTaskList.EcTask lastTask = null;

            // Tasks already used for xml generation.
            var lastTaskIndex = _device.TaskList.Items.FindIndex(t => t.Type == EcTaskList.EType.ERebuildEni);

            // Ignore all existing rebuild tasks.
            if (lastTaskIndex != -1)
            {
                // The device's task list is replaced by a copy without any ERebuildEni task, so
                // later indices refer to the filtered list.
                _device.TaskList.Items =
                    _device.TaskList.Items.Where(task => task.Type != EcTaskList.EType.ERebuildEni).ToList();
            }

            // Tasks already used for xml generation (last EClearSlaves task)
            var lastClearSlavesTaskIndex = _device.TaskList.Items.FindIndex(t => t.Type == EcTaskList.EType.EClearSlaves);

            // EDeviceTreeRebuild
            if (lastClearSlavesTaskIndex != -1)
            {
                // Keeps only EEditDeviceSettings tasks from before the clear, plus everything
                // after it; the clear task itself is dropped. Example: [EAppendSlave,
                // EEditDeviceSettings, EClearSlaves, EAppendSlave] becomes [EEditDeviceSettings,
                // EAppendSlave].
                var lastItems = new List<EcTaskList.EcTask>();
                for (var i = 0; i < lastClearSlavesTaskIndex; i++)
                {
                    var task = _device.TaskList.Items[i];
                    if (task.Type == EcTaskList.EType.EEditDeviceSettings)
                        lastItems.Add(task);
                }
                for (var i = lastClearSlavesTaskIndex + 1; i < _device.TaskList.Items.Count; i++)
                    lastItems.Add(_device.TaskList.Items[i]);

                // Writing the list back to the device means a later call no longer finds this
                // EClearSlaves task.
                _device.TaskList.Items = lastItems;
            }

            // Items
            var items = _device.TaskList.Items;

            // Incremental path: a previous run left a mapping and a consumed task list, and
            // neither a rebuild nor a clear task was found. Only tasks past the old count are
            // replayed onto the current ENI file. Example: 40 consumed tasks and 43 in the list
            // replay tasks 40, 41 and 42.
            if (EniSlaveIds != null && lastTaskIndex == -1 && lastClearSlavesTaskIndex == -1 && _oldTaskList.Items.Count != 0)
            {
                // Build converted file
                foreach (var item in EniSlaveIds)
                    eniSlaves.Add(item.Value, item.Key);

                // If the list did not grow, items stays empty and only the final checks run.
                items = new List<EcTaskList.EcTask>();
                if (_device.TaskList.Items.Count > _oldTaskList.Items.Count)
                {
                    for (var i = _oldTaskList.Items.Count; i < _device.TaskList.Items.Count; i++)
                        items.Add(_device.TaskList.Items[i]);
                }

                //new version of eni needs an ESI Slave Cache
                eniFile = _device.EniFile;

                // Starting from the last consumed task lets the pair rules in
                // VerifyUpdateDependenciesForEni span the boundary between runs.
                lastTask = _oldTaskList.Items[_oldTaskList.Items.Count - 1];
            }
            else
            {
                // Full rebuild: since the whole list is replayed, addresses restart at
                // SlaveStartAddress and disabled-slave records are dropped.
                _stationAddress = _device.Emi.MasterGrp["SlaveStartAddress"].GetAsUint32(EcEmiProperty.EObject.EValue);
                DisabledSlaves.Clear();
            }

            // A new ENI file is set up from the current one: language, device name, ESI slave
            // cache, root port physics, dependency mode, modules cache and EMI defaults. Errors
            // stay hidden during replay until HideErrors is reset after the loop.
            if (eniFile == null)
            {
                eniFile = new EcEniFile(_device.AppInstance)
                        {
                            LanguageTag = _device.EniFile.LanguageTag,
                            HideErrors = true,
                            Device =
                            {
                                Name = _device.Name
                            }
                        };
                eniFile.EsiSlaveCache.Set(_device.EniFile.EsiSlaveCache.Get());

                eniFile.Device.RootSlave.ParsePortPhysics(_device.EniDevice.RootSlave.PortPhysics);
                eniFile.Device.UpdateDependencyMode = _device.EniDevice.UpdateDependencyMode;

                eniFile.CopyModulesCache(_device.EniFile);

                // Called only for freshly built files, so an incremental run keeps the EMI
                // defaults from the last rebuild.
                SetDeviceEmiDefaults(eniFile.Device);
            }

            // Snapshot taken before replay, so DuplicateVariables can tell which slaves the batch
            // adds or changes.
            _duplicateVariables.Reset();

            // Process new tasks
            foreach (var task in items)
            {
                // OPs
                if (lastTaskIndex != -1 || !this.LoadFromConfig)
                    VerifyUpdateDependenciesForEni(eniFile, lastTask, task);

                // Each task runs in its own try. A failure is logged and the loop moves on, and
                // lastTask still advances to the failed task.
                try
                {
                    #region Device Tree Changes

                    // Relies on enum order: every type from EAppendSlave up to, but not including,
                    // EEditSlaveSettings counts as a device-level task.
                    if (task.Type >= EcTaskList.EType.EAppendSlave &&
                        task.Type < EcTaskList.EType.EEditSlaveSettings)
                    {
                        HandleDeviceTreeTask(task, eniFile, eniSlaves);
                    }

                    #endregion Device Tree Changes

                    #region Device Settings

                    // The same range goes to the group, device settings and trace handlers; each
                    // ignores types it does not handle.
                    if (task.Type >= EcTaskList.EType.EAppendSlave && task.Type < EcTaskList.EType.EEditSlaveSettings)
                    {
                        HandleGroupSettingsTask(task, eniSlaves, eniFile.Device);
                        HandleDeviceSettingsTask(task, eniFile.Device, eniSlaves);
                        HandleTraceVariables(task, eniFile);
                    }

                    #endregion Device Settings

                    #region Slave Settings

                    // Slave-level tasks carry their slave id in param[0]; a zero id, or one not in
                    // the mapping, skips the task.
                    if (task.Type >= EcTaskList.EType.EEditSlaveSettings)
                    {
                        var slaveId = (uint)_device.TaskList.Get(task)[0];
                        if (slaveId > 0 && eniSlaves.ContainsKey(slaveId))
                        {
                            var eniSlave = eniSlaves[slaveId];

                            // All handlers are called in turn, and each acts only on its own task
                            // types. The CoE, SoE, AoE, DC and MDP handlers also return early when
                            // the slave lacks the feature.
                            HandleCoeInitCmdTask(task, eniSlave);
                            HandleSoeInitCmdTask(task, eniSlave);
                            HandleAoeInitCmdTask(task, eniSlave);
                            HandlePdoTask(task, eniSlave);
                            HandleDcTask(task, eniSlave);
                            HandleSlaveSettingsTask(task, eniSlave);
                            HandleMdpTask(task, eniSlave, eniFile);
                            HandleXmlSlaveTask(task, eniSlave);

                            // Removal also drops the slave from the mapping and recomputes the
                            // address counter, so a removed highest address is handed out again.
                            if (task.Type == EcTaskList.EType.ERemoveSlave)
                            {
                                _device.AdjustUniqueSlaveId(slaveId);
                                eniSlave.Device.RemoveSlave(eniSlave, false);
                                eniSlaves.Remove(slaveId);
                                UpdateStationAddress(eniFile.Device);
                            }
                        }
                    }

                    #endregion Slave Settings
                }
                catch (Exception ex)
                {
                    EcResources.Logger.LogManager.GlobalLogger.LogException("EcEniGenerator.VerifyUpdateDependencies", ex);
                }

                // Set even after a failure, so the next pair check compares against this task.
                lastTask = task;
            }

            // Only the replayed tasks are checked, and only when auto-renaming of duplicate
            // variables is enabled engine-wide.
            if (EcEniEngineDefaults.EnableAutoRenamingDuplicateVariables)
                _duplicateVariables.Check(items, eniSlaves, eniFile);

            // On the incremental path eniFile already is _device.EniFile. On a rebuild, this
            // carries over the device's HideErrors value before the final verification.
            eniFile.HideErrors = _device.EniFile.HideErrors;

            eniFile.Device.VerifyUpdateDependencies(force);

            // Update change logs
            UpdateChangeList(force, lastClearSlavesTaskIndex != -1);

            #region Propagate eniFile

            // Set computed eniFile
            _device.EniFile = eniFile;

            // Inverts the id-to-slave mapping into the public form that the next incremental run
            // reads back.
            EniSlaveIds = new Dictionary<EcEniSlave, uint>();
            foreach (var item in eniSlaves)
                EniSlaveIds.Add(item.Value, item.Key);
            #endregion

            return true;
        }

        /// <summary>
        /// Copies EMI master and feature values into the new device's settings. Each value is
        /// applied only when its string is non-empty, so missing entries keep the settings'
        /// defaults. DC support always follows the visibility of the EMI DC group, and
        /// SettingsUpdate applies the result.
        /// </summary>
        private void SetDeviceEmiDefaults(EcEniDevice eniDevice)
        {
            // Byte align
            if (!string.IsNullOrEmpty(_device.Emi.MasterGrp["ByteAlignProcessImage"].Value))
            {
                eniDevice.SettingsData.ByteAlignProcessImage = _device.Emi.MasterGrp["ByteAlignProcessImage"].GetAsBoolean(EcEmiProperty.EObject.EValue);
            }

            // Process Image Layout
            if (!string.IsNullOrEmpty(_device.Emi.MasterGrp["ProcessImageWithHeaders"].Value))
            {
                // The uint property value is cast straight to the layout enum, so EMI numbers must
                // match its member values.
                eniDevice.SettingsData.ProcessImageLayout = (EcEniDevice.SettingsProcessImageLayout)_device.Emi.MasterGrp["ProcessImageWithHeaders"].GetAsUint32(EcEmiProperty.EObject.EValue);
            }

            // CyclicFrameMode
            if (!string.IsNullOrEmpty(_device.Emi.MasterGrp["CyclicFrameLayout"].Value))
            {
                eniDevice.SettingsData.CyclicFrameLayout = (EcEniDevice.SettingsCyclicFrameLayoutMode)_device.Emi.MasterGrp["CyclicFrameLayout"].GetAsUint32(EcEmiProperty.EObject.EValue);
            }

            // WordAlignEthercatDatagrams
            if (!string.IsNullOrEmpty(_device.Emi.MasterGrp["WordAlignEthercatDatagrams"].Value))
            {
                eniDevice.SettingsData.WordAlignEthercatDatagrams = _device.Emi.MasterGrp["WordAlignEthercatDatagrams"].GetAsBoolean(EcEmiProperty.EObject.EValue);
            }

            // ExportSlaveNameWithType
            if (!string.IsNullOrEmpty(_device.Emi.FeaturesGrp["ExportSlaveNameWithType"].Value))
            {
                // This value outlives the file: it also drives default slave names in later
                // incremental runs.
                _exportSlaveNamesWithType = _device.Emi.FeaturesGrp["ExportSlaveNameWithType"].GetAsBoolean(EcEmiProperty.EObject.EValue);
            }

            // DcSupported
            eniDevice.SettingsData.DcSupported = _device.Emi.DcGrp.Visible;
            eniDevice.SettingsUpdate(eniDevice.SettingsData, false);
        }

        /// <summary>
        /// Looks up an ESI description in three steps: real ESI only, then a fake ESI slave, then
        /// the general lookup. A slave whose ESI info is invalid gets a fixed port physics string
        /// and an assertion naming its vendor id, product code and revision in hex.
        /// </summary>
        private static EcEniSlave FindEsiSlave(EcEniFile eniFile, uint vendorId, uint productCode, uint revisionNo)
        {
            var eniSlave = eniFile.FindEsiSlaveOnly(vendorId, productCode, revisionNo);
            if (eniSlave == null)
            {
                eniSlave = eniFile.FindFakeEsiSlave(vendorId, productCode, revisionNo);
                if (eniSlave == null)
                {
                    // not ready before eni is loaded. esi slaves shall be available in esi cache. this can be a problem for "virtual esi slaves"
                    eniSlave = eniFile.FindEsiSlave(vendorId, productCode, revisionNo, false);
                    if (!eniSlave.IsEsiInfoValid)
                    {
                        eniSlave.ParsePortPhysics("YY");
                        InternalError.ShowAssertion(String.Format("ESI not found (VendorId: 0x{0:x}, ProductCode: 0x{1:x}, RevisionNo: 0x{2:x}). Please add ESI file!", eniSlave.VendorId, eniSlave.ProductCode, eniSlave.RevisionNo));
                    }
                }
            }
            return eniSlave;
        }
        
        /// <summary>
        /// Handles device tree tasks, one region per task type. A return inside a region leaves the
        /// whole method, which only affects that task, since each task has one type. Unknown parent
        /// ids throw from the dictionary indexer, and VerifyUpdateDependencies logs that.
        /// </summary>
        private void HandleDeviceTreeTask(EcTaskList.EcTask task, EcEniFile eniFile, Dictionary<uint, EcEniSlave> eniSlaves)
        {
            var eniDevice = eniFile.Device;

            #region Append Slave

            // Parameters: [parent id, port name, new slave id, vendor id, product code, revision];
            // fewer than six end the task. Only EInsertAfterSlave inserts; the other two types
            // append.
            if (task.Type == EcTaskList.EType.EAppendSlave || task.Type == EcTaskList.EType.EInsertAfterSlave || task.Type == EcTaskList.EType.EAppendOnlineSlave)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 6)
                    return;

                var parentId = (uint)param[0];
                var portName = (EcEniSlave.SlavePort.PortName)(uint)param[1];
                var slaveId = (uint)param[2];
                var vendorId = (uint)param[3];
                var productCode = (uint)param[4];
                var revisionNo = (uint)param[5];

                // The previous HideErrors value is kept only for online appends. The lookup then
                // runs with errors hidden, and the restore below runs only for those appends.
                var hErrors = (bool?)null;
                if (task.Type == EcTaskList.EType.EAppendOnlineSlave)
                {
                    // Show errors eg about invisible slaves
                    hErrors = eniFile.HideErrors;
                    eniFile.HideErrors = true;
                }

                var eniSlave = FindEsiSlave(eniFile, vendorId, productCode, revisionNo);

                if (hErrors != null)
                {
                    eniFile.HideErrors = (bool)hErrors;
                }

                // Address, name and registration under slaveId all happen inside
                // AppendOrInsertSlave.
                AppendOrInsertSlave(eniSlaves, eniSlave, parentId, portName, slaveId, task.Type == EcTaskList.EType.EInsertAfterSlave, true);
            }

            #endregion

            #region Append Slave By Id

            // Same layout plus an ESI cache id at index 6. The cached entry is used when present;
            // otherwise the type lookup runs.
            if (task.Type == EcTaskList.EType.EAppendSlaveById || task.Type == EcTaskList.EType.EInsertAfterSlaveById)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 7)
                    return;

                var parentId = (uint)param[0];
                var portName = (EcEniSlave.SlavePort.PortName)(uint)param[1];
                var slaveId = (uint)param[2];
                var vendorId = (uint)param[3];
                var productCode = (uint)param[4];
                var revisionNo = (uint)param[5];
                var esiSlaveId = (uint)param[6];

                var eniSlave = eniFile.EsiSlaveCache.FindEsiSlaveById(esiSlaveId);
                if (eniSlave == null)
                {
                    // not ready before eni is loaded. esi slaves shall be available in esi cache. this can be a problem for "virtual esi slaves"
                    eniSlave = FindEsiSlave(eniFile, vendorId, productCode, revisionNo);
                }

                AppendOrInsertSlave(eniSlaves, eniSlave, parentId, portName, slaveId, task.Type == EcTaskList.EType.EInsertAfterSlaveById, true);
            }

            #endregion

            #region Append Sub Slave

            // Parameters: [parent id, connection id as int, new slave id, vendor id, product code,
            // revision]. The ESI lookup here goes straight to FindEsiSlave without the fallbacks,
            // and the slave gets a visible address whatever its settings.
            if (task.Type == EcTaskList.EType.EAppendSubSlave)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 6)
                    return;

                var parentId = (uint)param[0];
                var connId = (int)param[1];
                var slaveId = (uint)param[2];
                var vendorId = (uint)param[3];
                var productCode = (uint)param[4];
                var revisionNo = (uint)param[5];

                var parentSlave = eniSlaves[parentId];
                var eniSlave = eniFile.FindEsiSlave(vendorId, productCode, revisionNo);

                // Antecipate access
                eniSlaves.Add(slaveId, eniSlave);

                // The slave is registered before being attached, and its address comes from the
                // visible counter.
                eniSlave.Address = NextStationAddress;
                eniSlave.Name = EcSlave.CreateDefaultSlaveName(eniSlave, _exportSlaveNamesWithType);
                eniFile.Device.AppendSubSlave(parentSlave, eniSlave, connId);
            }

            #endregion

            #region Append Sub Slave By Id

            // Like EAppendSubSlave, but the slave comes from the ESI cache id at index 6, with no
            // fallback lookup.
            if (task.Type == EcTaskList.EType.EAppendSubSlaveById)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 7)
                    return;

                var parentId = (uint)param[0];
                var connId = (int)param[1];
                var slaveId = (uint)param[2];
                var vendorId = (uint)param[3];
                var productCode = (uint)param[4];
                var revisionNo = (uint)param[5];
                var esiSlaveId = (uint)param[6];

                var eniSlave = eniFile.EsiSlaveCache.FindEsiSlaveById(esiSlaveId);
                var parentSlave = eniSlaves[parentId];

                // Antecipate access
                eniSlaves.Add(slaveId, eniSlave);

                eniSlave.Address = NextStationAddress;
                eniSlave.Name = EcSlave.CreateDefaultSlaveName(eniSlave, _exportSlaveNamesWithType);
                eniFile.Device.AppendSubSlave(parentSlave, eniSlave, connId);
            }

            #endregion

            #region Insert Slave

            // Parameters: [parent id, new slave id, vendor id, product code, revision]. The new
            // slave gets an address and name and is registered; InsertSlaveBefore then puts it in
            // front of the slave with the parent id.
            if (task.Type == EcTaskList.EType.EInsertSlaveBefore)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 5)
                    return;

                var parentId = (uint)param[0];
                var slaveId = (uint)param[1];
                var vendorId = (uint)param[2];
                var productCode = (uint)param[3];
                var revisionNo = (uint)param[4];

                var eniSlave = eniFile.FindEsiSlave(vendorId, productCode, revisionNo);

                eniSlave.Address = NextStationAddress;
                eniSlave.Name = EcSlave.CreateDefaultSlaveName(eniSlave, _exportSlaveNamesWithType);

                // Antecipate access
                eniSlaves.Add(slaveId, eniSlave);

                var parentSlave = eniSlaves[parentId];
                // The indexer throws for an unknown id, so this check only catches a null stored
                // in the mapping. The new slave stays registered either way.
                if (parentSlave == null)
                    return;

                parentSlave.InsertSlaveBefore(eniSlave, false);
            }

            #endregion

            #region Insert Slave By Id

            // Same as EInsertSlaveBefore with an ESI cache id at index 5, falling back to the type
            // lookup.
            if (task.Type == EcTaskList.EType.EInsertSlaveBeforeById)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 6)
                    return;

                var parentId = (uint)param[0];
                var slaveId = (uint)param[1];
                var vendorId = (uint)param[2];
                var productCode = (uint)param[3];
                var revisionNo = (uint)param[4];
                var esiSlaveId = (uint)param[5];

                var eniSlave = eniFile.EsiSlaveCache.FindEsiSlaveById(esiSlaveId);
                if (eniSlave == null)
                {
                    // not ready before eni is loaded. esi slaves shall be available in esi cache. this can be a problem for "virtual esi slaves"
                    eniSlave = FindEsiSlave(eniFile, vendorId, productCode, revisionNo);
                }

                eniSlave.Address = NextStationAddress;
                eniSlave.Name = EcSlave.CreateDefaultSlaveName(eniSlave, _exportSlaveNamesWithType);

                // Antecipate access
                eniSlaves.Add(slaveId, eniSlave);

                var parentSlave = eniSlaves[parentId];
                if (parentSlave == null)
                    return;

                parentSlave.InsertSlaveBefore(eniSlave, false);
            }

            #endregion

            #region Copy slave

            // Parameters: [parent id, source slave id, new slave id, append flag, device index,
            // XML bytes for ECopySlave or ECC cache id, optional port]. A missing port becomes
            // uint.MaxValue, which the (int) tests below read as -1, meaning no port given.
            if (task.Type == EcTaskList.EType.ECopySlave || task.Type == EcTaskList.EType.ECopySlaveWithEccCache)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 6)
                    return;

                var parentId = (uint)param[0];
                var slaveId = (uint)param[1];
                var newSlaveId = (uint)param[2];
                var appendSlave = (bool)param[3];
                var deviceIndex = (int)param[4];
                var port = param.Length < 7 ? uint.MaxValue : (uint)param[6];
                var connId = (EcEniSlave.SlavePort.PortName)port;
                var eccCacheId = 0U;

                // XML content is stored in the device's ECC cache to obtain an id. Null or empty
                // content leaves the id at 0, and the copy then comes from the current mapping.
                if (task.Type == EcTaskList.EType.ECopySlave)
                {
                    var xmlContent = (byte[])param[5];

                    if (xmlContent != null && xmlContent.Length > 0)
                        eccCacheId = _device.EccCache.Add(xmlContent);
                }
                else
                {
                    eccCacheId = (uint)param[5];
                }

                EcEniSlave slave;
                // With a cache id, the source is looked up in the cached instance by device index
                // and unique slave id; a missing instance or slave ends the task.
                if (eccCacheId != 0)
                {
                    var inst = _device.EccCache.Get(eccCacheId);
                    if (inst == null)
                        return;

                    var cfgSlave = inst.Devices[deviceIndex].Slaves.FirstOrDefault(slave2 => slave2.UniqueSlaveId == slaveId);
                    if (cfgSlave == null)
                        return;

                    eniFile.CopyModulesCache(cfgSlave.Device.EniFile);

                    // Get ENI slave => temporarily disconnect, if in same eni device, otherwise get copy
                    slave = cfgSlave.EniSlave;
                    EcEniDevice oldDevice = null;
                    // A slave from another device is moved onto the target ENI device only for the
                    // Copy call and then moved back, so the source device keeps its slave.
                    if (cfgSlave.Device != _device)
                    {
                        oldDevice = slave.Device;
                        EcEniDevice.ChangeSlaveDevice(slave, eniDevice); //Set to target device to get esi 
                    }

                    var temp = slave.Copy();

                    if (oldDevice != null)
                    {
                        EcEniDevice.ChangeSlaveDevice(slave, oldDevice);
                    }

                    slave = temp;
                }
                else
                {
                    // Without a cache id the source must be in the mapping; an unknown id throws
                    // from the indexer.
                    slave = eniSlaves[slaveId].Copy();
                }

                slave.AdjustGroupMemberCount();

                // Append mode: the copy gets a new address and name, is registered, and is then
                // placed relative to the parent slave. With no port given and
                // InsertSlaveBefore(slave, true) returning true, it is inserted before the parent.
                // Otherwise it goes after the parent on the given port or, when none was given, on
                // the first compatible port.
                if (appendSlave)
                {
                    slave.Address = NextStationAddress;
                    slave.Name = EcSlave.CreateDefaultSlaveName(slave, _exportSlaveNamesWithType);

                    // Antecipate access
                    eniSlaves.Add(newSlaveId, slave);

                    var parentSlave = eniSlaves[parentId];
                    if (parentSlave == null)
                        return;

                    if ((int)connId == -1 && parentSlave.InsertSlaveBefore(slave, true))
                    {
                        parentSlave.InsertSlaveBefore(slave, false);
                    }
                    else
                    {
                        if ((int)connId == -1)
                        {
                            var firstPort = EcEniDevice.GetFirstCompatiblePort(parentSlave, slave);
                            if (firstPort != null)
                                connId = firstPort.Name;
                        }
                        // If no compatible port is found, connId stays -1 for InsertAfterSlave.
                        parentSlave.InsertAfterSlave(slave, connId, false);
                    }
                }
                else
                {
                    // Non-append mode hands placement to AppendOrInsertSlave, which also assigns
                    // address and name and registers newSlaveId.
                    AppendOrInsertSlave(eniSlaves, slave, parentId, connId, newSlaveId);
                }
            }

            #endregion

            #region Copy ESI slave by type

            // Parameters: [parent id, new slave id, append flag, vendor id, product code,
            // revision, optional port]. The ESI slave is then placed as in the copy case.
            if (task.Type == EcTaskList.EType.ECopyEsiSlave)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 6)
                    return;

                var parentId = (uint)param[0];
                var slaveId = (uint)param[1];
                var appendSlave = (bool)param[2];
                var vendorId = (uint)param[3];
                var productCode = (uint)param[4];
                var revisionNo = (uint)param[5];
                var port = param.Length < 7 ? uint.MaxValue : (uint)param[6];
                var connId = (EcEniSlave.SlavePort.PortName)port;

                var eniSlave = FindEsiSlave(eniFile, vendorId, productCode, revisionNo);
                if (appendSlave)
                {
                    eniSlave.Address = NextStationAddress;
                    eniSlave.Name = EcSlave.CreateDefaultSlaveName(eniSlave, _exportSlaveNamesWithType);

                    // Antecipate access
                    eniSlaves.Add(slaveId, eniSlave);

                    var parentSlave = eniSlaves[parentId];
                    if (parentSlave == null)
                        return;

                    if ((int)connId == -1 && parentSlave.InsertSlaveBefore(eniSlave, true))
                    {
                        parentSlave.InsertSlaveBefore(eniSlave, false);
                    }
                    else
                    {
                        if ((int)connId == -1)
                        {
                            var firstPort = EcEniDevice.GetFirstCompatiblePort(parentSlave, eniSlave);
                            if (firstPort != null)
                                connId = firstPort.Name;
                        }
                        parentSlave.InsertAfterSlave(eniSlave, connId, false);
                    }
                }
                else
                {
                    AppendOrInsertSlave(eniSlaves, eniSlave, parentId, connId, slaveId);
                }
            }

            #endregion

            #region Copy ESI slave by type ById

            // Same as ECopyEsiSlave with the ESI cache id at index 6 and the optional port moved
            // to index 7.
            if (task.Type == EcTaskList.EType.ECopyEsiSlaveById)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 7)
                    return;

                var parentId = (uint)param[0];
                var slaveId = (uint)param[1];
                var appendSlave = (bool)param[2];
                var vendorId = (uint)param[3];
                var productCode = (uint)param[4];
                var revisionNo = (uint)param[5];
                var esiSlaveId = (uint)param[6];
                var port = param.Length < 8 ? uint.MaxValue : (uint)param[7];
                var connId = (EcEniSlave.SlavePort.PortName)port;

                var eniSlave = eniFile.EsiSlaveCache.FindEsiSlaveById(esiSlaveId);
                if (eniSlave == null)
                {
                    // not ready before eni is loaded. esi slaves shall be available in esi cache. this can be a problem for "virtual esi slaves"
                    eniSlave = FindEsiSlave(eniFile, vendorId, productCode, revisionNo);
                }

                if (appendSlave)
                {
                    eniSlave.Address = NextStationAddress;
                    eniSlave.Name = EcSlave.CreateDefaultSlaveName(eniSlave, _exportSlaveNamesWithType);

                    // Antecipate access
                    eniSlaves.Add(slaveId, eniSlave);

                    var parentSlave = eniSlaves[parentId];
                    if (parentSlave == null)
                        return;

                    if ((int)connId == -1 && parentSlave.InsertSlaveBefore(eniSlave, true))
                    {
                        parentSlave.InsertSlaveBefore(eniSlave, false);
                    }
                    else
                    {
                        if ((int)connId == -1)
                        {
                            var firstPort = EcEniDevice.GetFirstCompatiblePort(parentSlave, eniSlave);
                            if (firstPort != null)
                                connId = firstPort.Name;
                        }
                        parentSlave.InsertAfterSlave(eniSlave, connId, false);
                    }
                }
                else
                {
                    AppendOrInsertSlave(eniSlaves, eniSlave, parentId, connId, slaveId);
                }
            }

            #endregion Copy ESI slave by type ById

            #region Cut slave

            // Parameters: [slave id, parent id, architecture change flag].
            // CutUntilCompatibleOwnChild runs on the slave mapped to the parent id. The slave it
            // returns is placed relative to the slave mapped to param[0], without a new address or
            // registration.
            if (task.Type == EcTaskList.EType.ECutSlave)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 3)
                    return;

                var slaveId = (uint)param[0];
                var parentId = (uint)param[1];
                var architectureChange = (bool)param[2];

                // One casus is cutting from a parent and then copying it back into another slave. The interim slave then has
                // a null id and we need to add - as before - the missing portion only.

                var slave = eniSlaves[parentId].CutUntilCompatibleOwnChild();
                // With an architecture change, the cut slave goes in front of that slave.
                // Otherwise it is appended below it on the first compatible free port, or under
                // the root when param[0] is 0.
                if (architectureChange)
                {
                    var parentSlave = eniSlaves[slaveId];
                    if (parentSlave == null)
                        return;

                    parentSlave.InsertSlaveBefore(slave, false);

                }
                else
                {
                    // The unchecked cast of -1 is the no-port marker that AppendOrInsertSlave
                    // tests for.
                    const EcEniSlave.SlavePort.PortName connId = unchecked((EcEniSlave.SlavePort.PortName)(-1));
                    AppendOrInsertSlave(eniSlaves, slave, slaveId, connId, uint.MaxValue, false, false);
                }
            }

            #endregion

            #region Enable slave

            // Parameter: [slave id]; the slave is still in the mapping because disabling leaves it
            // there. Up to three searches choose a parent: a compatible parent from the old
            // parent, then the same search with true, then any compatible mapped slave. A parent
            // id of 0 attaches the slave to the root.
            if (task.Type == EcTaskList.EType.EEnableSlave)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 1)
                    return;

                var insertSlave = false;

                var slaveId = (uint)param[0];
                var slave = eniSlaves[slaveId];
                if (slave != null)
                {
                    var prevPresent = false;
                    var parentId = 0u;
                    var parentPortName = unchecked((EcEniSlave.SlavePort.PortName)(-1));

                    if (slave.Parent != null)
                    {
                        #region Search previous parent)

                        EcEniSlave oldParent;
                        if (EcEniDevice.FindCompatibleParentSlave(new List<EcEniSlave> { slave.Parent }, slave, false, out oldParent, out parentPortName))
                        {
                            // FirstOrDefault on a dictionary returns a pair with key 0 when no
                            // value matches, so parentId then stays 0.
                            var keyValue = eniSlaves.FirstOrDefault(e => e.Value == oldParent);
                            parentId = keyValue.Key;
                        }

                        #endregion Search previous parent)

                        // "Search previous parent (now disabled slave)"

                        if (EcEniDevice.FindCompatibleParentSlave(new List<EcEniSlave> { slave.Parent }, slave, true,
                            out oldParent, out parentPortName))
                        {
                            var keyValue = eniSlaves.FirstOrDefault(e => e.Value == oldParent);
                            var oldParentSlaveId = keyValue.Key;
                            if (oldParentSlaveId != 0)
                            {
                                // The second search switches to insert mode only when its parent
                                // is mapped, non-zero and not itself disabled.
                                if (!DisabledSlave.IsSlaveDisabled(DisabledSlaves, oldParentSlaveId))
                                {
                                    parentId = oldParentSlaveId;
                                    insertSlave = true;
                                }
                            }
                        }

                        // Falls back to any compatible mapped slave only when no earlier search
                        // produced a parent id.
                        if (parentId == 0 && !prevPresent)
                        {
                            #region Search first compatible parent

                            EcEniSlave compatibleSlave;
                            if (EcEniDevice.FindCompatibleParentSlave(eniSlaves.Select(s => s.Value), slave, false, out compatibleSlave, out parentPortName))
                            {
                                var keyValue = eniSlaves.FirstOrDefault(e => e.Value == compatibleSlave);
                                parentId = keyValue.Key;
                            }

                            #endregion Search first compatible parent
                        }
                    }

                    // Reattached without a new address and without registering again.
                    // parentPortName holds whatever the last search call returned through its out
                    // parameter.
                    AppendOrInsertSlave(eniSlaves, slave, parentId, parentPortName, uint.MaxValue, insertSlave, false);

                    // Remove slave from list in case it was disabled
                    var item = DisabledSlaves.FirstOrDefault(s => s.Head.Key == slaveId);
                    if (item != null)
                    {
                        DisabledSlaves.Remove(item);
                        if (item.Group != null)
                            eniDevice.GroupAdd(item.Group, false);
                    }
                }
            }

            #endregion Enable slave

            #region Disable slave

            // Parameter: [slave id]. GetSlaveToRemove lists the slave first, then the slaves
            // removed with it; each is matched to its task id through the mapping. The slave is
            // then removed from the ENI device but left in the mapping for a later EEnableSlave.
            if (task.Type == EcTaskList.EType.EDisableSlave)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 1)
                    return;

                var slaveId = (uint)param[0];
                var slave = eniSlaves[slaveId];

                var ds = new DisabledSlave();

                var slaveToRemove = slave.GetSlaveToRemove().ToList();

                foreach (var sr in slaveToRemove)
                {
                    foreach (var es in eniSlaves)
                    {
                        if (es.Value == sr)
                        {
                            // Head is chosen by comparing with the first list element, not by loop
                            // position, and every other matched slave becomes a child.
                            if (sr == slaveToRemove[0])
                                ds.Head = es;
                            else
                                ds.Children.Add(es.Key, es.Value);
                        }
                    }
                }

                // The group headed by the disabled slave is remembered; if none matches, Group
                // stays null.
                foreach (var group in eniFile.Device.Groups)
                {
                    var headSlave = group.HeadSlave;
                    if (headSlave == ds.Head.Value)
                    {
                        ds.Group = group;
                        break;
                    }
                }

                DisabledSlaves.Add(ds);

                slave.ParentLinks.Clear();
                slave.Device.RemoveSlave(slave, false);
            }

            #endregion Disable slave

            #region Reset eni slave

            // Parameter: [remove cache flag]. With the flag set, the modules cache is cleared
            // first. Every mapped slave then reloads its ESI defaults and data, and dependencies
            // are updated once at the end.
            if (task.Type == EcTaskList.EType.EResetEsiData)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 1)
                    return;

                var removeCache = (bool)param[0];
                if (removeCache)
                    eniFile.ClearModulesCache();

                foreach (var es in eniSlaves)
                {
                    es.Value.ReloadEsiDefaults();
                    eniFile.EsiSlaveCache.ReloadEsiData(es.Value);
                }

                eniFile.Device.UpdateDependencies();
            }

            #endregion

            #region Rebuild eni device from tree

            // Parameter: [device tree]. Each config tree entry is copied into an ENI tree, with
            // its entry type cast by numeric value, and the device is rebuilt from that tree.
            if (task.Type == EcTaskList.EType.ERebuildTree)
            {
                var param = _device.TaskList.Get(task);
                if (param.Length < 1)
                    return;

                var cfgTree = (EcDevice.DeviceTree)param[0];
                var tree = new EcEniDevice.EniDeviceTree();
                foreach (var entry in cfgTree.Entries)
                {
                    tree.Add(entry.Slave, entry.ParentSlave, entry.ParentPort, (EcEniDevice.EniDeviceTree.EntryType)entry.Type);
                }

                eniFile.Device.RebuildTree(tree);
            }

            #endregion
        }

        /// <summary>
        /// Gives an ENI slave an address and name, registers it and attaches it to a parent. An
        /// invisible slave takes the invisible counter and a name built from its type; others take
        /// the visible counter and the default name. slaveId uint.MaxValue skips registration, and
        /// genAddress false keeps the current address and name.
        /// </summary>
        private void AppendOrInsertSlave(Dictionary<uint, EcEniSlave> eniSlaves, EcEniSlave eniSlave, uint parentId, EcEniSlave.SlavePort.PortName parentPortName, uint slaveId = uint.MaxValue, bool insert = false, bool genAddress = true)
        {
            if (genAddress)
            {
                if (eniSlave.SettingsData.Settings.Invisible)
                {
                    eniSlave.Address = NextStationAddressInvisible;
                    eniSlave.Name = string.Format("Slave [{0}]", eniSlave.Type);
                }
                else
                {
                    eniSlave.Address = NextStationAddress;
                    eniSlave.Name = EcSlave.CreateDefaultSlaveName(eniSlave, _exportSlaveNamesWithType);
                }
            }

            if (slaveId != uint.MaxValue)
            {
                eniSlaves.Add(slaveId, eniSlave);
            }

            // First test if we are attaching a slave to the root.
            if (parentId == 0)
            {
                // Parent id 0 means the root. Insert mode places the slave after the root on the
                // given port; otherwise AddSlave picks a free root port.
                if (insert)
                {
                    eniSlave.Device.RootSlave.InsertAfterSlave(eniSlave, parentPortName, false);
                }
                else
                {
                    // add slave to free port of root slave
                    eniSlave.Device.AddSlave(eniSlave, false);
                }

                return;
            }

            #region Get parent slave

            // An unknown parent id throws here, and the slave is already registered if slaveId was
            // given.
            var parentSlave = eniSlaves[parentId];
            if (parentSlave == null)
                return;

            #endregion

            #region Get OUT port when undefined

            // -1 means no port given. Insert mode takes the first compatible port and append mode
            // the first compatible free one; if there is none, the slave stays unattached.
            if ((int)parentPortName == -1)
            {
                // Search for a free port of the correct type
                var port = insert
                               ? EcEniDevice.GetFirstCompatiblePort(parentSlave, eniSlave)
                               : EcEniDevice.GetFirstCompatibleAndFreePort(parentSlave, eniSlave);
                if (port == null)
                    return;

                parentPortName = port.Name;
            }

            #endregion

            #region Get IN port

            // Only append mode needs the parent's OUT port object; insert mode works with the port
            // name alone.
            EcEniSlave.SlavePort nextParentPort = null;

            // Find the IN port of the slave to append or insert
            if (!insert)
            {
                // Find the used out port
                nextParentPort = parentSlave.Ports.FirstOrDefault(p => p.Name == parentPortName);

                // The named port is rejected if it is missing, or if the slave has port physics
                // and the port's type differs from the slave's input port type. The first parent
                // output port matching the type of the slave's port A is then used. When either
                // slave is a fake ESI slave, the rejected port or null is kept instead.
                if (nextParentPort == null || (!string.IsNullOrEmpty(eniSlave.PortPhysics) &&
                    nextParentPort.Type != eniSlave.GetInputPortType()))
                {
                    var copySlavePort = eniSlave.Ports.FirstOrDefault(p => p.Name == EcEniSlave.SlavePort.PortName.EPortA);
                    if (copySlavePort == null)
                        return;

                    // Find first compatible OUT port
                    if (!parentSlave.IsFakeEsiSlave && !eniSlave.IsFakeEsiSlave)
                    {
                        // No matching output port leaves the slave unattached.
                        nextParentPort = parentSlave.Ports.FirstOrDefault(p => p.IsOutput && p.Type == copySlavePort.Type);
                        if (nextParentPort == null)
                            return;
                    }
                }
            }

            #endregion

            #region Append/insert

            // Insert mode places the slave after the parent on the port name; append mode attaches
            // it to the resolved OUT port of the parent.
            if (insert)
            {
                parentSlave.InsertAfterSlave(eniSlave, parentPortName, false);
            }
            else
            {
                eniSlave.Device.AddSlave(parentSlave, nextParentPort, eniSlave, false);
            }

            #endregion Append/insert
        }
        
        /// <summary>
        /// EEditDeviceSettings copies the scalar settings and replaces master properties and cyclic
        /// tasks wholesale before SettingsUpdate applies them. The link tasks share the layout
        /// [source id, destination id, source bit, destination bit, bit size].
        /// </summary>
        private void HandleDeviceSettingsTask(EcTaskList.EcTask task, EcEniDevice eniDevice, Dictionary<uint, EcEniSlave> eniSlaves)
        {
            #region Edit Device Settings

            if (task.Type == EcTaskList.EType.EEditDeviceSettings)
            {
                var param = _device.TaskList.Get(task);
                // Anything other than a settings object in param[0] ends the task.
                var settings = param[0] as EcDeviceCfgSettings.DeviceSettings;
                if (settings == null)
                    return;

                var eniSettings = eniDevice.SettingsData;

                eniSettings.CycleTimeUs = settings.CycleTimeUs;
                eniSettings.InitCmdsRetries = settings.InitCmdsRetries;
                eniSettings.LocalEniFile = settings.LocalEniFile;
                eniSettings.DcMode = (EcEniDevice.SettingsDcMode)settings.DcMode;
                eniSettings.ContinuousRunTimeMeasuring = settings.ContinuousRunTimeMeasuring;
                eniSettings.SyncWindowMonitoring = settings.SyncWindowMonitoring;
                eniSettings.SystemTime64Bit = settings.SystemTime64Bit;
                eniSettings.ExternalSyncSlaveAddress = settings.ExternalSyncSlaveAddress;
                eniSettings.SourceMacAddress = settings.SourceMacAddress;

                eniSettings.MasterProperties.Clear();
                foreach (var mp in settings.MasterProperties)
                    eniSettings.MasterProperties.Add(new EcEniDevice.Settings.MasterProperty
                    {
                        Name = mp.Name,
                        Value = mp.Value
                    });

                eniSettings.CyclicTasks.Clear();
                foreach (var task2 in settings.CyclicTasks)
                    eniSettings.CyclicTasks.Add(EcDeviceCfgSettings.ConvertCyclicTask(task2));
                
                eniDevice.SettingsUpdate(eniSettings, false);
            }

            #endregion Edit Device Settings 

            #region Apply slave to slave connection 

            // EApplySlaveLink and EApplySlaveLink2 are handled identically, with absolute offsets.
            if (task.Type == EcTaskList.EType.EApplySlaveLink)
            {
                var param = _device.TaskList.Get(task);
                var srcSlaveId = (uint)param[0];
                var dstSlaveId = (uint)param[1];
                var srcBitAddress = (uint)param[2];
                var dstBitAddress = (uint)param[3];
                var bitSize = (uint)param[4];

                eniDevice.SlaveToSlaveData.ApplyLinkWithAbsoluteOffsets(eniSlaves[srcSlaveId], eniSlaves[dstSlaveId],
                    srcBitAddress, dstBitAddress, bitSize, false);
            }

            #endregion

            #region Apply slave to slave connection 2

            if (task.Type == EcTaskList.EType.EApplySlaveLink2)
            {
                var param = _device.TaskList.Get(task);
                var slaveId = (uint)param[0];
                var dstSlaveId = (uint)param[1];
                var srcBitAddress = (uint)param[2];
                var dstBitAddress = (uint)param[3];
                var bitSize = (uint)param[4];

                eniDevice.SlaveToSlaveData.ApplyLinkWithAbsoluteOffsets(eniSlaves[slaveId], eniSlaves[dstSlaveId],
                  srcBitAddress, dstBitAddress, bitSize, false);
            }

            #endregion

            #region Apply slave to slave connection 3

            // Version 3 adds an input flag at index 5 and uses relative offsets.
            if (task.Type == EcTaskList.EType.EApplySlaveLink3)
            {
                var param = _device.TaskList.Get(task);
                var srcSlaveId = (uint)param[0];
                var dstSlaveId = (uint)param[1];
                var srcBitAddress = (uint)param[2];
                var dstBitAddress = (uint)param[3];
                var bitSize = (uint)param[4];
                var isInput = (bool)param[5];

                eniDevice.SlaveToSlaveData.ApplyLinkWithRelativeOffsets(eniSlaves[srcSlaveId], eniSlaves[dstSlaveId],
                    srcBitAddress, dstBitAddress, bitSize, isInput, false);
            }

            #endregion Apply slave to slave connection 3

            #region Clear slave to slave connection 3

            // Parameters: [source slave id, source bit offset]. The first link whose source
            // physical address equals the slave's current address and whose bit offset matches is
            // cleared; no match leaves the links as they are.
            if (task.Type == EcTaskList.EType.EClearSlaveLink3)
            {
                var param = _device.TaskList.Get(task);
                var srcSlaveId = (uint)param[0];
                var srcBitAddress = (uint)param[1];

                var copyLink = eniDevice.SlaveToSlaveData.CopyLinks.FirstOrDefault(c =>
                     c.Src.PhysAddress == eniSlaves[srcSlaveId].Address && c.Src.BitOffset == srcBitAddress);

                if (copyLink == null)
                    return;

                eniDevice.SlaveToSlaveData.ClearLink(copyLink);
            }

            #endregion Clear slave to slave connection 3
        }

        /// <summary>
        /// Group tasks carry a config group in param[0], whose first member id names the head
        /// slave, and the ENI group is found by that head. A head id missing from the mapping
        /// yields the default pair with a null value, which ends the task.
        /// </summary>
        private void HandleGroupSettingsTask(EcTaskList.EcTask task, Dictionary<uint, EcEniSlave> eniSlaves, EcEniDevice eniDevice)
        {
            #region Add

            if (task.Type == EcTaskList.EType.EGroupAdd)
            {
                var param = _device.TaskList.Get(task);
                var groupCfg = param[0] as EcDeviceCfgGroups.Group;
                if (groupCfg == null)
                    return;

                var headSlave = eniSlaves.FirstOrDefault(s => s.Key == groupCfg.Members[0]).Value;
                if (headSlave == null)
                    return;

                // Separate in/out offsets are used only when they differ, and PdiOffset takes the
                // input offset. Example: in 0x100 and out 0x200 set UseSeparateInOutOffset with
                // PdiOffset 0x100; equal offsets of 0x100 leave it false.
                var group = new EcEniDevice.GroupMember
                {
                    HeadSlave = headSlave,
                    GroupMemberCnt = (uint)groupCfg.Members.Count,
                    PinGroup = groupCfg.PinGroup,
                    UseSeparateInOutOffset = groupCfg.PdiInOffset != groupCfg.PdiOutOffset,
                    PdiOffset = groupCfg.PdiInOffset,
                    PdiInOffset = groupCfg.PdiInOffset,
                    PdiOutOffset = groupCfg.PdiOutOffset,
                    HcIdentificationValue = groupCfg.HcIdentificationValue,
                    Name = groupCfg.HcGroupName
                };

                eniDevice.GroupAdd(group, false);
            }

            #endregion

            #region Remove

            if (task.Type == EcTaskList.EType.EGroupRemove)
            {
                var param = _device.TaskList.Get(task);
                var groupCfg = param[0] as EcDeviceCfgGroups.Group;
                if (groupCfg == null)
                    return;

                var headSlave = eniSlaves.FirstOrDefault(s => s.Key == groupCfg.Members[0]).Value;
                if (headSlave == null)
                    return;

                var group = eniDevice.Groups.FirstOrDefault(g => g.HeadSlave == headSlave);
                if (group == null)
                    return;

                eniDevice.GroupRemove(group, false);
            }

            #endregion

            #region Edit

            // Edits the matched group in place with the same field rules as the add case, then
            // GroupUpdate applies it.
            if (task.Type == EcTaskList.EType.EGroupEdit)
            {
                var param = _device.TaskList.Get(task);
                var groupCfg = param[0] as EcDeviceCfgGroups.Group;
                if (groupCfg == null)
                    return;

                var headSlave = eniSlaves.FirstOrDefault(s => s.Key == groupCfg.Members[0]).Value;
                if (headSlave == null)
                    return;

                var group = eniDevice.Groups.FirstOrDefault(g => g.HeadSlave == headSlave);
                if (group == null)
                    return;

                group.GroupMemberCnt = (uint)groupCfg.Members.Count;
                group.PinGroup = groupCfg.PinGroup;
                group.UseSeparateInOutOffset = groupCfg.PdiInOffset != groupCfg.PdiOutOffset;
                group.PdiOffset = groupCfg.PdiInOffset;
                group.PdiInOffset = groupCfg.PdiInOffset;
                group.PdiOutOffset = groupCfg.PdiOutOffset;
                group.HcIdentificationValue = groupCfg.HcIdentificationValue;

                group.Name = groupCfg.HcGroupName;
                eniDevice.GroupUpdate(group, false);
            }
            #endregion

            #region Move HC group to end of predecessor

            // Parameters: [head slave id, link architecture change flag].
            if (task.Type == EcTaskList.EType.EGroupMoveHcToEnd)
            {
                var param = _device.TaskList.Get(task);
                var slaveId = (uint)param[0];
                var ischangeLinkArchitecture = (bool)param[1];
                var headSlave = eniSlaves[slaveId];
                if (headSlave == null)
                    return;

                headSlave.MoveHcGroupToEnd(ischangeLinkArchitecture);
            }

            #endregion

            #region Remove HC group

            // Parameter: [head slave id].
            if (task.Type == EcTaskList.EType.EGroupRemoveHc)
            {
                var param = _device.TaskList.Get(task);
                var slaveId = (uint)param[0];
                var headSlave = eniSlaves[slaveId];
                if (headSlave == null)
                    return;

                headSlave.RemoveHcGroup(false);
            }

            #endregion
        }

        /// <summary>
        /// Trace tasks carry a config variable in param[0]. The matching ENI variable is found by
        /// FindEniVariable and then located by list index; a missing variable or index ends the
        /// task.
        /// </summary>
        private void HandleTraceVariables(EcTaskList.EcTask task, EcEniFile eniFile)
        {
            #region Add trace variable

            if (task.Type == EcTaskList.EType.EAddTraceVariable)
            {
                var param = _device.TaskList.Get(task);
                var cfgVariable = param[0] as EcDeviceCfgTraceData.Variable;
                if (cfgVariable == null)
                    return;

                eniFile.Device.TraceData.AddVariable(EcDeviceCfgTraceData.CreateEniVariable(cfgVariable));
            }

            #endregion

            #region Remove trace variable

            if (task.Type == EcTaskList.EType.ERemoveTraceVariable)
            {
                var param = _device.TaskList.Get(task);
                var cfgVariable = param[0] as EcDeviceCfgTraceData.Variable;
                if (cfgVariable == null)
                    return;

                var eniVariable = EcDeviceCfgTraceData.FindEniVariable(eniFile.Device, cfgVariable);
                if (eniVariable == null)
                    return;

                var index = eniFile.Device.TraceData.Variables.IndexOf(eniVariable);
                if (index == -1)
                    return;

                eniFile.Device.TraceData.RemoveVariable(index);
            }

            #endregion

            #region Edit trace variable

            if (task.Type == EcTaskList.EType.EEditTraceVariable)
            {
                var param = _device.TaskList.Get(task);
                var cfgVariable = param[0] as EcDeviceCfgTraceData.Variable;
                if (cfgVariable == null)
                    return;

                var eniVariable = EcDeviceCfgTraceData.FindEniVariable(eniFile.Device, cfgVariable);
                if (eniVariable == null)
                    return;

                var index = eniFile.Device.TraceData.Variables.IndexOf(eniVariable);
                if (index == -1)
                    return;

                // Editing only passes the config variable's name on.
                eniFile.Device.TraceData.EditVariable(index, cfgVariable.Name);
            }

            #endregion

            #region Move trace variable

            if (task.Type == EcTaskList.EType.EMoveTraceVariable)
            {
                var param = _device.TaskList.Get(task);
                var cfgVariable = param[0] as EcDeviceCfgTraceData.Variable;
                // The move target index comes from param[1].
                var newIndex = (int)param[1];
                if (cfgVariable == null)
                    return;

                var eniVariable = EcDeviceCfgTraceData.FindEniVariable(eniFile.Device, cfgVariable);
                if (eniVariable == null)
                    return;

                var index = eniFile.Device.TraceData.Variables.IndexOf(eniVariable);
                if (index == -1)
                    return;

                eniFile.Device.TraceData.MoveVariable(index, newIndex, false);
            }

            #endregion
        }

        /// <summary>
        /// Parameters: [slave id, entry index, sub-entry position as int, value]. The entry is
        /// matched by its index and the sub-entry by list position.
        /// </summary>
        private void HandleXmlSlaveTask(EcTaskList.EcTask task, EcEniSlave eniSlave)
        {
            #region Write

            if (task.Type == EcTaskList.EType.EXmlSlaveWrite)
            {
                var param = _device.TaskList.Get(task);
                var entryIndex = (uint)param[1];
                var subEntryIndex = (int)param[2];
                var value = (string)param[3];

                var entry = eniSlave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == entryIndex);
                if (entry == null)
                    return;

                eniSlave.XmlSlaveData.Write(entry.SubEntries[subEntryIndex], value, false);
            }

            #endregion
        }

        /// <summary>
        /// Handles module assignment tasks, on MDP-capable slaves only; slot-based tasks carry the
        /// slot index in param[1].
        /// </summary>
        private void HandleMdpTask(EcTaskList.EcTask task, EcEniSlave eniSlave, EcEniFile eniFile)
        {
            if (!eniSlave.IsSupported(EcEniSlave.EFeature.EMdp))
                return;

            // Parameters: [slave id, slot index, module id]. When the assignment moves later
            // modules and the replacement list fills, the whole device is verified at once.
            if (task.Type == EcTaskList.EType.EAssignSlot)
            {
                var param = _device.TaskList.Get(task);
                var slotIndex = (uint)param[1];
                var moduleId = (uint)param[2];

                var slot = eniSlave.MdpData.FindSlot(slotIndex);
                var module = eniSlave.MdpData.FindModuleEntry(moduleId);

                if (slot == null || module == null)
                    return;

                var replacementList = new Dictionary<uint, uint>();
                eniSlave.MdpData.ApplySlotAndMoveSubsequentAssignments(slot, module, replacementList);
                if (replacementList.Count > 0)
                    eniFile.Device.VerifyUpdateDependencies(false);
            }
            else if (task.Type == EcTaskList.EType.EClearSlot)
            {
                var param = _device.TaskList.Get(task);
                var slotIndex = (uint)param[1];

                var slot = eniSlave.MdpData.FindSlot(slotIndex);
                if (slot == null)
                    return;

                var replacementList = new Dictionary<uint, uint>();
                // param[2] is the flag passed on to ClearSlot.
                eniSlave.MdpData.ClearSlot(slot, replacementList, (bool)param[2]);
            }
            else if (task.Type == EcTaskList.EType.EClearAllSlots)
            {
                // Every slot in the current pairs is cleared, each with its own replacement list.
                foreach (var pair in eniSlave.MdpData.SlotModulePairs)
                {
                    var replacementList = new Dictionary<uint, uint>();
                    eniSlave.MdpData.ClearSlot(pair.Slot, replacementList);
                }
            }
            else if (task.Type == EcTaskList.EType.EMoveModule)
            {
                // Parameters: [slave id, source slot, destination slot]; the copy task uses the
                // same layout.
                var param = _device.TaskList.Get(task);
                var srcSlot = eniSlave.MdpData.FindSlot((uint)param[1]);
                var dstSlot = eniSlave.MdpData.FindSlot((uint)param[2]);

                if (srcSlot == null || dstSlot == null)
                    return;

                eniSlave.MdpData.MoveModule(srcSlot, dstSlot);
            }
            else if (task.Type == EcTaskList.EType.ECopyModule)
            {
                var param = _device.TaskList.Get(task);
                var srcSlot = eniSlave.MdpData.FindSlot((uint)param[1]);
                var dstSlot = eniSlave.MdpData.FindSlot((uint)param[2]);

                if (srcSlot == null || dstSlot == null)
                    return;

                eniSlave.MdpData.CopyModule(srcSlot, dstSlot);
            }
            else if (task.Type == EcTaskList.EType.EEditMdpSettings)
            {
                // Only the download slot configuration is taken from the MDP settings in param[1].
                var param = _device.TaskList.Get(task);
                var settings = param[1] as EcSlaveCfgMdp.MdpSettings;
                if (settings == null)
                    return;

                eniSlave.MdpData.SetDownloadSlotConfiguration(settings.DownloadSlotCfg);
            }
            else if (task.Type == EcTaskList.EType.EChangeMdpModuleName)
            {
                // Parameters: [slave id, slot index, module name]; fewer than three end the task.
                var param = _device.TaskList.Get(task);
                if (param.Length < 3)
                    return;

                var slotIndex = (uint)param[1];
                var snapshotModuleName = (string)param[2];

                var slot = eniSlave.MdpData.FindSlot(slotIndex);
                if (slot == null)
                    return;

                eniSlave.MdpData.SetCustomModuleName(slot, snapshotModuleName);
            }
        }

        /// <summary>
        /// Only DC-capable slaves are handled. Settings with no op mode or an unnamed one are
        /// ignored; otherwise the converted op mode and the active flag are written into the
        /// slave's current DC settings.
        /// </summary>
        private void HandleDcTask(EcTaskList.EcTask task, EcEniSlave eniSlave)
        {
            if (!eniSlave.IsSupported(EcEniSlave.EFeature.EDc))
                return;

            if (task.Type == EcTaskList.EType.EEditDc)
            {
                var param = _device.TaskList.Get(task);
                var settings = param[1] as EcSlaveCfgDc.DcSettings;
                if (settings == null || settings.OpMode == null || settings.OpMode.Name == null)
                    return;              

                var dcSettings = eniSlave.DcData.Settings;
                dcSettings.OpMode = EcSlaveCfgDc.ConvertOpMode(settings.OpMode);
                dcSettings.DcActive = settings.DcActive;
                eniSlave.DcData.Write(dcSettings);
            }
        }

        /// <summary>
        /// Slave-level settings tasks, each with the slave id at index 0 and its data from index 1.
        /// The settings task copies every field into the slave's current settings object and writes
        /// it back.
        /// </summary>
        private void HandleSlaveSettingsTask(EcTaskList.EcTask task, EcEniSlave eniSlave)
        {
            if (task.Type == EcTaskList.EType.EEditSlaveSettings)
            {
                var param = _device.TaskList.Get(task);
                var settings = param[1] as EcSlaveCfgSettings.SlaveSettings;
                if (settings == null)
                    return;

                var eniSettings = eniSlave.SettingsData.Settings;

                eniSettings.CheckVendorId = settings.CheckVendorId;
                eniSettings.CheckProductCode = settings.CheckProductCode;
                // The revision check setting is cast to the ENI enum by value.
                eniSettings.CheckRevisionNo = (EcEniSlaveSettings.CheckType)settings.CheckRevisionNo;
                eniSettings.CheckSerialNo = settings.CheckSerialNo;
                eniSettings.UseLrdLwr = settings.UseLrdLwr;
                eniSettings.WatchdogMultiplier = settings.WatchdogMultiplier;
                eniSettings.PdiWatchdog = settings.PdiWatchdog;
                eniSettings.SmWatchdog = settings.SmWatchdog;
                eniSettings.MailboxPollingMode = settings.MailboxPollingMode;
                eniSettings.MailboxPollingPeriod = settings.MailboxPollingPeriod;
                eniSettings.MailBoxInputSize = settings.MailBoxInputSize;
                eniSettings.MailBoxOutputSize = settings.MailBoxOutputSize;
                eniSettings.MailboxAccessTimout = settings.MailboxAccessTimout;
                eniSettings.PreopTimeout = settings.PreopTimeout;
                eniSettings.SafeopOpTimeout = settings.SafeopOpTimeout;
                eniSettings.BackToInitTimeout = settings.BackToInitTimeout;
                eniSettings.BackToSafeopTimeout = settings.BackToSafeopTimeout;
                eniSettings.IdentificationAdo = settings.IdentificationAdo;
                eniSettings.IdentificationValue = settings.IdentificationValue;
                eniSettings.IdentificationActive = settings.IdentificationActive;
                eniSettings.Invisible = settings.Invisible;
                eniSettings.PotentialRefClock = settings.PotentialRefClock;
                eniSettings.ActivatedAsPotentialRefClock = settings.ActivatedAsPotentialRefClock;

                eniSlave.SettingsData.Write(eniSettings, false);
            }

            if (task.Type == EcTaskList.EType.EChangeParentLink)
            {
                var param = _device.TaskList.Get(task);
                // Parameters: [slave id, new parent id, port name as uint].
                var newParentId = (uint)param[1];
                var portPdoSection = (uint)param[2];
                eniSlave.OpChangeParentLink(newParentId, (EcEniSlave.SlavePort.PortName)portPdoSection);
            }

            if (task.Type == EcTaskList.EType.EChangeSlaveName)
            {
                var param = _device.TaskList.Get(task);
                var name = param[1] as string;
                if (name == null)
                    return;

                eniSlave.Name = name;
            }

            if (task.Type == EcTaskList.EType.EChangeSlaveAddress)
            {
                var param = _device.TaskList.Get(task);
                // The name is tested before the address changes. A name equal to the default for
                // the old address is regenerated for the new one, and custom names are kept.
                var hasDefaultName = EcSlave.HasDefaultSlaveName(eniSlave, _exportSlaveNamesWithType);

                eniSlave.Address = (uint)param[1];

                // Adjust name in case it's default.
                if (hasDefaultName)
                    eniSlave.Name = EcSlave.CreateDefaultSlaveName(eniSlave, _exportSlaveNamesWithType);
            }

            if (task.Type == EcTaskList.EType.EUpdatePortPhysics)
            {
                var param = _device.TaskList.Get(task);
                var portPhysics = (string)param[1];

                // Port physics is only filled in when the slave has none yet.
                if (string.IsNullOrEmpty(eniSlave.PortPhysics))
                    eniSlave.ParsePortPhysics(portPhysics);
            }

            if (task.Type == EcTaskList.EType.EEditEoe)
            {
                var param = _device.TaskList.Get(task);
                var eoeSettings = param[1] as EcSlaveCfgEoe.EoeSettings;
                if (eoeSettings == null)
                    return;

                var eniSettings = eniSlave.EoeData.Settings;

                eniSettings.MacAddress = eoeSettings.MacAddress;
                eniSettings.UserdefinedMacAddress = eoeSettings.UserdefinedMacAddress;
                eniSettings.TimeStampSupported = eoeSettings.TimeStampSupported;
                eniSettings.VirtualSwitchPortEnabled = eoeSettings.VirtualSwitchPortEnabled;
                eniSettings.DnsName = eoeSettings.DnsName;
                eniSettings.IpAddressAssigned = eoeSettings.IpAddressAssigned;
                eniSettings.EoESetIpRequest = eoeSettings.EoESetIpRequest;
                // Empty address strings become null. A non-empty invalid one makes IPAddress.Parse
                // throw FormatException, which VerifyUpdateDependencies logs, and the EoE settings
                // are then not written.
                eniSettings.IpAddress = string.IsNullOrEmpty(eoeSettings.IpAddress) ? null : System.Net.IPAddress.Parse(eoeSettings.IpAddress);
                eniSettings.SubnetMask = string.IsNullOrEmpty(eoeSettings.SubnetMask) ? null : System.Net.IPAddress.Parse(eoeSettings.SubnetMask);
                eniSettings.DefaultGateway = string.IsNullOrEmpty(eoeSettings.DefaultGateway) ? null : System.Net.IPAddress.Parse(eoeSettings.DefaultGateway);
                eniSettings.DnsServerIpAddress = string.IsNullOrEmpty(eoeSettings.DnsServerIpAddress) ? null : System.Net.IPAddress.Parse(eoeSettings.DnsServerIpAddress);

                eniSlave.EoeData.Write(eniSettings);
            }

            if (task.Type == EcTaskList.EType.EEditAoe)
            {
                var param = _device.TaskList.Get(task);
                var aoeSettings = param[1] as EcSlaveCfgAoe.AoeSettings;
                if (aoeSettings == null)
                    return;

                var eniSettings = eniSlave.AoeData.Settings;

                // Only the net id and its user-defined flag are taken from the AoE settings.
                eniSettings.NetId = aoeSettings.NetId;
                eniSettings.UserdefinedNetId = aoeSettings.UserdefinedNetId;

                eniSlave.AoeData.Write(eniSettings);
            }
        }

        /// <summary>
        /// Parameters: [slave id, config init command, new index for moves]. Removal looks up the
        /// existing ENI command, while add, edit and move build a new one from the config command.
        /// For edit and move, the info object of the matching existing command is copied onto the
        /// new one.
        /// </summary>
        private void HandleCoeInitCmdTask(EcTaskList.EcTask task, EcEniSlave eniSlave)
        {
            if (!eniSlave.IsSupported(EcEniSlave.EFeature.ECoe))
                return;

            if (task.Type == EcTaskList.EType.EAddCoeInitCmd || task.Type == EcTaskList.EType.EEditCoeInitCmd ||
                task.Type == EcTaskList.EType.ERemoveCoeInitCmd || task.Type == EcTaskList.EType.EMoveCoeInitCmd)
            {
                var param = _device.TaskList.Get(task);
                var cfgCmd = param[1] as EcSlaveCfgCoe.InitCmd;
                if (cfgCmd == null)
                    return;

                // Get corresponding eni command
                var eniCmd = task.Type == EcTaskList.EType.ERemoveCoeInitCmd
                                 ? EcSlaveCfgCoe.FindEniInitCmd(eniSlave, cfgCmd)
                                 : EcSlaveCfgCoe.CreateEniInitCmd(cfgCmd);

                if (eniCmd == null)
                    return;

                if (task.Type == EcTaskList.EType.EEditCoeInitCmd || task.Type == EcTaskList.EType.EMoveCoeInitCmd)
                {
                    // Backup object from old settings
                    var original = EcSlaveCfgCoe.FindEniInitCmd(eniSlave, cfgCmd);
                    if (original != null)
                        eniCmd.InfoCommandObject = original.InfoCommandObject;
                }

                if (task.Type == EcTaskList.EType.EAddCoeInitCmd)
                    eniSlave.CoeData.AddInitCmd(eniCmd);

                if (task.Type == EcTaskList.EType.EEditCoeInitCmd)
                    eniSlave.CoeData.EditInitCmd(eniCmd);

                if (task.Type == EcTaskList.EType.ERemoveCoeInitCmd)
                    eniSlave.CoeData.RemoveInitCmd(eniCmd);

                if (task.Type == EcTaskList.EType.EMoveCoeInitCmd)
                    eniSlave.CoeData.MoveInitCmd(eniCmd, (int)param[2]);
            }
        }

        /// <summary>
        /// Same flow as the CoE handler, for SoE commands on SoE-capable slaves.
        /// </summary>
        private void HandleSoeInitCmdTask(EcTaskList.EcTask task, EcEniSlave eniSlave)
        {
            if (!eniSlave.IsSupported(EcEniSlave.EFeature.ESoe))
                return;

            if (task.Type == EcTaskList.EType.EAddSoeInitCmd || task.Type == EcTaskList.EType.EEditSoeInitCmd ||
                task.Type == EcTaskList.EType.ERemoveSoeInitCmd || task.Type == EcTaskList.EType.EMoveSoeInitCmd)
            {
                var param = _device.TaskList.Get(task);
                var cfgCmd = param[1] as EcSlaveCfgSoe.InitCmd;
                if (cfgCmd == null)
                    return;

                // Get corresponding eni command
                var eniCmd = task.Type == EcTaskList.EType.ERemoveSoeInitCmd
                                 ? EcSlaveCfgSoe.FindEniInitCmd(eniSlave, cfgCmd)
                                 : EcSlaveCfgSoe.CreateEniInitCmd(cfgCmd);

                if (eniCmd == null)
                    return;

                if (task.Type == EcTaskList.EType.EEditSoeInitCmd || task.Type == EcTaskList.EType.EMoveSoeInitCmd)
                {
                    // Backup object from old settings
                    var original = EcSlaveCfgSoe.FindEniInitCmd(eniSlave, cfgCmd);
                    if (original != null)
                        eniCmd.InfoCommandObject = original.InfoCommandObject;
                }

                if (task.Type == EcTaskList.EType.EAddSoeInitCmd)
                    eniSlave.SoeData.AddInitCmd(eniCmd);

                if (task.Type == EcTaskList.EType.EEditSoeInitCmd)
                    eniSlave.SoeData.EditInitCmd(eniCmd);

                if (task.Type == EcTaskList.EType.ERemoveSoeInitCmd)
                    eniSlave.SoeData.RemoveInitCmd(eniCmd);

                if (task.Type == EcTaskList.EType.EMoveSoeInitCmd)
                    eniSlave.SoeData.MoveInitCmd(eniCmd, (int)param[2]);
            }
        }

        /// <summary>
        /// Same flow again for AoE commands, carrying over InfoCommand instead.
        /// </summary>
        private void HandleAoeInitCmdTask(EcTaskList.EcTask task, EcEniSlave eniSlave)
        {
            if (!eniSlave.IsSupported(EcEniSlave.EFeature.EAoe))
                return;

            if (task.Type == EcTaskList.EType.EAddAoeInitCmd || task.Type == EcTaskList.EType.EEditAoeInitCmd ||
                task.Type == EcTaskList.EType.ERemoveAoeInitCmd || task.Type == EcTaskList.EType.EMoveAoeInitCmd)
            {
                var param = _device.TaskList.Get(task);
                var cfgCmd = param[1] as EcSlaveCfgAoe.InitCmd;
                if (cfgCmd == null)
                    return;

                // Get corresponding eni command
                var eniCmd = task.Type == EcTaskList.EType.ERemoveAoeInitCmd
                                 ? EcSlaveCfgAoe.FindEniInitCmd(eniSlave, cfgCmd)
                                 : EcSlaveCfgAoe.CreateEniInitCmd(cfgCmd);

                if (eniCmd == null)
                    return;

                if (task.Type == EcTaskList.EType.EEditAoeInitCmd || task.Type == EcTaskList.EType.EMoveAoeInitCmd)
                {
                    // Backup object from old settings
                    var original = EcSlaveCfgAoe.FindEniInitCmd(eniSlave, cfgCmd);
                    if (original != null)
                        eniCmd.InfoCommand = original.InfoCommand;
                }

                if (task.Type == EcTaskList.EType.EAddAoeInitCmd)
                    eniSlave.AoeData.AddInitCmd(eniCmd);

                if (task.Type == EcTaskList.EType.EEditAoeInitCmd)
                    eniSlave.AoeData.EditInitCmd(eniCmd);

                if (task.Type == EcTaskList.EType.ERemoveAoeInitCmd)
                    eniSlave.AoeData.RemoveInitCmd(eniCmd);

                if (task.Type == EcTaskList.EType.EMoveAoeInitCmd)
                    eniSlave.AoeData.MoveInitCmd(eniCmd, (int)param[2]);
            }
        }

        /// <summary>
        /// PDO and variable tasks, with the slave id at index 0 and no feature check. Add, edit and
        /// remove carry a config PDO at index 1 that is converted to an ENI PDO. Edit and remove
        /// first copy onto it the EcPdoObject of the existing PDO with the same index and
        /// direction.
        /// </summary>
        private void HandlePdoTask(EcTaskList.EcTask task, EcEniSlave eniSlave)
        {
            // Add / edit pdo
            if (task.Type == EcTaskList.EType.EAddPdo || task.Type == EcTaskList.EType.EEditPdo ||
                task.Type == EcTaskList.EType.ERemovePdo)
            {
                var param = _device.TaskList.Get(task);
                var cfgPdo = param[1] as EcSlaveCfgPdo.Pdo;
                if (cfgPdo == null) return;

                var eniPdo = EcSlaveCfgPdo.ConvertPdo(cfgPdo);

                if (task.Type != EcTaskList.EType.EAddPdo)
                {
                    // Get ecpdo object for edit / remove
                    var ecPdo = eniSlave.PdosData.FindPdo(cfgPdo.Index, cfgPdo.IsOutput);
                    if (ecPdo != null)
                        eniPdo.EcPdoObject = ecPdo.EcPdoObject;
                }

                if (task.Type == EcTaskList.EType.EAddPdo)
                    eniSlave.PdosData.Add(eniPdo, cfgPdo.Excluded, EcSlaveCfgPdo.ConvertPdoEntries(cfgPdo.PdoEntries), cfgPdo.IsOutput);

                if (task.Type == EcTaskList.EType.EEditPdo)
                    eniSlave.PdosData.Write(eniPdo, cfgPdo.Excluded, EcSlaveCfgPdo.ConvertPdoEntries(cfgPdo.PdoEntries));

                if (task.Type == EcTaskList.EType.ERemovePdo)
                    eniSlave.PdosData.Delete(eniPdo);
            }

            else if (task.Type == EcTaskList.EType.EClearPdos)
            {
                // remove if not EcPdo (user in/outs)
                foreach (var pdo in eniSlave.PdosData.Pdos)
                    eniSlave.PdosData.Delete(pdo);
            }

            // Full Pdo Assignment
            else if (task.Type == EcTaskList.EType.EChangePdoAssignment || task.Type == EcTaskList.EType.EMovePdo)
            {
                // Parameters: [slave id, PDO index, is output, assignment flag or new position].
                var param = _device.TaskList.Get(task);
                var index = (uint)param[1];
                var isOutput = (bool)param[2];

                var pdo = eniSlave.PdosData.FindPdo(index, isOutput);
                if (pdo == null)
                    return;

                if (task.Type == EcTaskList.EType.EChangePdoAssignment)
                {
                    eniSlave.PdosData.ChangeAssignment(pdo, (bool)param[3], false);
                }

                if (task.Type == EcTaskList.EType.EMovePdo)
                {
                    eniSlave.PdosData.MovePdo(pdo, (int)param[3], false);
                    return;
                }
            }

            // Edit sync unit
            else if (task.Type == EcTaskList.EType.EEditSyncUnit)
            {
                // Parameters: [slave id, sync unit position, config unit]. A position past the end
                // ends the task, and only the cyclic task index is copied.
                var param = _device.TaskList.Get(task);
                var index = (int)param[1];
                var cfgUnit = param[2] as EcSlaveCfgPdo.SyncUnit;
                if (cfgUnit == null || eniSlave.PdosData.SyncUnits.Count <= index)
                    return;

                var eniUnit = eniSlave.PdosData.SyncUnits[index];
                eniUnit.CyclicTaskIdx = cfgUnit.CyclicTaskIdx;
                eniSlave.PdosData.UpdateSyncUnit(eniUnit, false);
            }

            // Add variable
            else if (task.Type == EcTaskList.EType.EAddVariable)
            {
                // Parameters: [slave id, config PDO, entry string, name, start bit, bit size]. The
                // PDO is matched by direction and index, and the EMI master group decides whether
                // the complete variable name is editable.
                var param = _device.TaskList.Get(task);
                var cfgPdo = param[1] as EcSlaveCfgPdo.Pdo;
                if (cfgPdo == null) return;

                var cfgEntry = param[2] as string;
                if (cfgEntry == null) return;

                var name = param[3] as string;
                if (name == null)
                    return;

                var startBit = (uint)param[4];
                var bitSize = (uint)param[5];

                var eniPdo = eniSlave.PdosData.Pdos.FirstOrDefault(p => p.IsOutput == cfgPdo.IsOutput && p.Index == cfgPdo.Index);
                if (eniPdo == null)
                    return;

                var editCompleteName = _device.Emi.MasterGrp["EditCompleteVariableName"].GetAsBoolean(EcEmiProperty.EObject.EValue);
                eniSlave.VariablesData.AddVariable(eniPdo, cfgEntry, name, startBit, bitSize, editCompleteName);
            }

            // Add alias
            else if (task.Type == EcTaskList.EType.EAddAlias)
            {
                // Parameters: [slave id, XML slave id, entry index, sub-entry index, alias name,
                // variable name, selected bit, bit size, name-change check]; only a null variable
                // name ends the task.
                var param = _device.TaskList.Get(task);
                var xmlSlaveId = (uint)param[1];
                var entryIndex = (uint)param[2];
                var subEntryIndex = (uint)param[3];
                var aliasName = param[4] as string;
                var varName = param[5] as string;
                if (varName == null)
                    return;

                var checkNameChange = (bool)param[8];
                var selectedBit = (uint)param[6];
                var selectedBitSize = (uint)param[7];
                eniSlave.VariablesData.AddAlias(xmlSlaveId, entryIndex, subEntryIndex, aliasName, varName, selectedBit, selectedBitSize, checkNameChange);
            }

            // Add alias
            else if (task.Type == EcTaskList.EType.EAddAlias2)
            {
                // Parameters: [slave id, XML slave id, entry index, PDO index, fixed mode,
                // sub-entry index, alias name, variable name, selected bit].
                var param = _device.TaskList.Get(task);
                var xmlSlaveId = (uint)param[1];
                var entryIndex = (uint)param[2];
                var pdoIndex = (uint)param[3];
                var fixedMode = (bool)param[4];
                var subEntryIndex = (uint)param[5];
                var aliasName = param[6] as string;
                var varName = param[7] as string;
                if (varName == null)
                    return;

                var selectedBit = (uint)param[8];
                eniSlave.VariablesData.AddAlias2(xmlSlaveId, entryIndex, pdoIndex, fixedMode, subEntryIndex, aliasName, varName, selectedBit);
            }

            // Delete variable
            else if (task.Type == EcTaskList.EType.EDeleteVariable)
            {
                // The ENI entry is matched by index and subindex, inside the PDO matched by
                // direction and index.
                var param = _device.TaskList.Get(task);
                var cfgPdo = param[1] as EcSlaveCfgPdo.Pdo;
                if (cfgPdo == null) return;

                var cfgEntry = param[2] as EcSlaveCfgPdo.PdoEntry;
                if (cfgEntry == null) return;

                var eniPdo = eniSlave.PdosData.Pdos.FirstOrDefault(p => p.IsOutput == cfgPdo.IsOutput && p.Index == cfgPdo.Index);
                if (eniPdo == null) return;

                var eniEntry = eniPdo.PdoEntries.FirstOrDefault(e => e.Index == cfgEntry.Index && e.Subindex == cfgEntry.Subindex);
                if (eniEntry == null) return;

                eniSlave.VariablesData.DeleteVariable(eniPdo, eniEntry);
            }

            // Delete alias
            else if (task.Type == EcTaskList.EType.EDeleteAlias)
            {
                // Parameters: [slave id, alias name, number].
                var param = _device.TaskList.Get(task);
                var name = param[1] as string;
                var nr = (uint)param[2];
                eniSlave.VariablesData.DeleteAlias(name, nr);
            }

            // Delete alias
            else if (task.Type == EcTaskList.EType.EDeleteAlias2)
            {
                // Same addressing as EAddAlias2, without the names.
                var param = _device.TaskList.Get(task);
                var xmlSlaveId = (uint)param[1];
                var entryIndex = (uint)param[2];
                var pdoIndex = (uint)param[3];
                var fixedMode = (bool)param[4];
                var subEntryIndex = (uint)param[5];
                eniSlave.VariablesData.DeleteAlias2(xmlSlaveId, entryIndex, pdoIndex, fixedMode, subEntryIndex);
            }

            // Edit alias
            else if (task.Type == EcTaskList.EType.EEditAlias)
            {
                // Parameters: [slave id, alias name, index, new name].
                var param = _device.TaskList.Get(task);
                var name = param[1] as string;
                var index = (uint)param[2];
                var newName = param[3] as string;
                eniSlave.VariablesData.EditAlias(name, index, newName);
            }

            // Edit alias 2
            else if (task.Type == EcTaskList.EType.EEditAlias2)
            {
                // Same addressing as EAddAlias2, with the new name at index 6.
                var param = _device.TaskList.Get(task);
                var xmlSlaveId = (uint)param[1];
                var entryIndex = (uint)param[2];
                var pdoIndex = (uint)param[3];
                var fixedMode = (bool)param[4];
                var subEntryIndex = (uint)param[5];
                var newName = param[6] as string;
                eniSlave.VariablesData.EditAlias2(xmlSlaveId, entryIndex, pdoIndex, fixedMode, subEntryIndex, newName);
            }

            // Move variable
            else if (task.Type == EcTaskList.EType.EMoveVariable)
            {
                var param = _device.TaskList.Get(task);
                var cfgPdo = param[1] as EcSlaveCfgPdo.Pdo;
                if (cfgPdo == null) return;

                var cfgEntry = param[2] as EcSlaveCfgPdo.PdoEntry;
                if (cfgEntry == null) return;

                // Target position passed on to MoveVariable.
                var newIndex = (int)param[3];

                var eniPdo = eniSlave.PdosData.Pdos.FirstOrDefault(p => p.IsOutput == cfgPdo.IsOutput && p.Index == cfgPdo.Index);
                if (eniPdo == null) return;

                var eniEntry = eniPdo.PdoEntries.FirstOrDefault(e => e.Index == cfgEntry.Index && e.Subindex == cfgEntry.Subindex);
                if (eniEntry == null) return;

                eniSlave.VariablesData.MoveVariable(eniPdo, eniEntry, newIndex);
            }
        }

        /// <summary>
        /// Public entry: hides application errors during the import and restores the previous
        /// setting afterwards. fromV19 selects whether each ENI slave is first put into the ESI
        /// cache under a fresh id.
        /// </summary>
        public bool ImportEni(EcEniDevice eniDevice, bool fromV19 = true)
        {
            var old = _device.AppInstance.HideErrors;
            _device.AppInstance.HideErrors = true;
            var ret = ImportEni(_device, eniDevice, fromV19);
            _device.AppInstance.HideErrors = old;
            return ret;
        }

        /// <summary>
        /// Converts an ENI device into tasks on the device's task list, in phases: clear, device
        /// settings, tree, slave settings, groups, MDP, CoE, SoE, PDOs and slave-to-slave links.
        /// Dependencies are updated between phases, and later phases look up configured slaves in
        /// device.Slaves. A progress update returning false stops the import and returns false,
        /// leaving the tasks added so far in the list.
        /// </summary>
        private static bool ImportEni(EcDevice device, EcEniDevice eniDevice, bool fromV19)
        {
            using (var progressBar = EcProgressBar.Create(11))
            {
                // Verify eni file
                eniDevice.VerifyUpdateDependencies(true);

                #region Clear

                // Clear device completely
                device.TaskList.Add(EcTaskList.EType.EClearSlaves);

                #endregion

                #region Device Settings

                // MasterProperties are taken from the target device, not from the ENI, and a
                // missing reference clock becomes address 0.
                var cfgSettings = new EcDeviceCfgSettings.DeviceSettings
                {
                    CycleTimeUs = eniDevice.SettingsData.CycleTimeUs,
                    InitCmdsRetries = eniDevice.SettingsData.InitCmdsRetries,
                    LocalEniFile = eniDevice.SettingsData.LocalEniFile,

                    ReferenceClock = eniDevice.SettingsData.ReferenceClock != null ? eniDevice.SettingsData.ReferenceClock.Address : 0,

                    DcMode = (EcDeviceCfgSettings.SettingsDcMode)eniDevice.SettingsData.DcMode,
                    ContinuousRunTimeMeasuring = eniDevice.SettingsData.ContinuousRunTimeMeasuring,
                    SyncWindowMonitoring = eniDevice.SettingsData.SyncWindowMonitoring,
                    SystemTime64Bit = eniDevice.SettingsData.SystemTime64Bit,
                    ExternalSyncSlaveAddress = eniDevice.SettingsData.ExternalSyncSlaveAddress,

                    MasterProperties = device.SettingsData.Settings.MasterProperties
                };

                // The settings travel as a single-element object array, read back as param[0] by
                // the device settings handler.
                device.TaskList.Add(EcTaskList.EType.EEditDeviceSettings, new object[]
                {
                    cfgSettings
                });

                #endregion Device Settings

                #region Find highest slave address

                // Temporary addresses start above the highest ENI address, so they cannot clash
                // with ENI addresses before the slave settings phase sets the real ones. Example:
                // a highest ENI address of 5 gives the first imported slave address 6 and the name
                // Slave_0006.
                var highestAddress = 1u;
                foreach (var slave in eniDevice.Slaves)
                {
                    if (slave.Address >= highestAddress)
                        highestAddress = slave.Address;
                }

                #endregion

                #region Copy eni slaves to esi cache

                // Only when the ESI cache is empty: each ENI slave is copied without group
                // settings and copy links, renumbered from 1, and added when no matching ESI slave
                // is available.
                if (device.EniFile.EsiSlaveCache.Count == 0)
                {
                    var newAddress = 1u;
                    foreach (var slave in eniDevice.Slaves)
                    {
                        var temp = slave.Copy();
                        temp.ResetGroupSettings();
                        temp.ResetCopyLinks();
                        temp.Address = newAddress++;

                        if (!device.EniFile.IsEsiSlaveAvailable(temp))
                            device.EniFile.EsiSlaveCache.Add(temp);
                    }
                }

                // Each progress checkpoint can end the import this way.
                if (!progressBar.Update())
                    return false;
                #endregion

                #region Device tree

                var esiSlaveIds = new Dictionary<EcEniSlave, uint>();

                // For fromV19, the cache is cleared and every ENI slave copy gets its own cache
                // id, so tree tasks can use the ById variants.
                if (fromV19)
                {
                    device.EniFile.EsiSlaveCache.Clear(device.EniDevice);

                    foreach (var slave in eniDevice.Slaves)
                    {
                        var eniSlave = slave.Copy();
                        // remove all stuff dependent on conect state
                        eniSlave.ResetGroupSettings();
                        eniSlave.ResetCopyLinks();

                        // The id is read once per slave and stored both in the cache and in
                        // esiSlaveIds for the tree phase.
                        var esiId = device.EniFile.EsiSlaveCache.NextUniqueId;
                        device.EniFile.EsiSlaveCache.Add(esiId, eniSlave);
                        esiSlaveIds.Add(slave, esiId);
                    }
                }
                if (!progressBar.Update())
                    return false;
                // Add/update slaves
                var slavesWithMissingParents = new List<EcEniSlave>();
                var eniSlaves = new Dictionary<EcEniSlave, uint>();
                // Slaves directly under the root are appended with parent 0 and the fixed port
                // value 11u. The others go under their already mapped parent through
                // ImportEniAddSlave; those whose parent is not mapped yet are retried below.
                foreach (var slave in eniDevice.Slaves)
                {
                    // Get esi id if esi cache is computed (fromV19)
                    var esiSlaveId = esiSlaveIds.ContainsKey(slave) ? esiSlaveIds[slave] : 0;
                    if (slave.Parent != null && slave.Parent.IsRootSlave)
                    {
                        var uniqueId = device.NextUniqueSlaveId;
                        if (esiSlaveId > 0)
                            device.TaskList.Add(EcTaskList.EType.EAppendSlaveById, new object[]
                                               {
                                                   0u,
                                                   11u,
                                                   uniqueId,
                                                   slave.VendorId,
                                                   slave.ProductCode,
                                                   slave.RevisionNo,
                                                   esiSlaveId
                                               });
                        else
                            device.TaskList.Add(EcTaskList.EType.EAppendSlave, new object[]
                                               {
                                                   0u,
                                                   11u,
                                                   uniqueId,
                                                   slave.VendorId,
                                                   slave.ProductCode,
                                                   slave.RevisionNo,
                                               });
                        
                        
                        // Each new slave gets the next temporary address and a matching four-digit
                        // name.
                        highestAddress++;
                        device.TaskList.Add(EcTaskList.EType.EChangeSlaveAddress, new object[]{ uniqueId, highestAddress});
                        device.TaskList.Add(EcTaskList.EType.EChangeSlaveName, new object[] { uniqueId, string.Format("Slave_{0:D4}", highestAddress) });

                        eniSlaves.Add(slave, uniqueId);
                    }
                    else if (!ImportEniAddSlave(device, slave, eniSlaves, esiSlaveId, ref highestAddress))
                        slavesWithMissingParents.Add(slave);
                }

                device.UpdateDependencies(true);
                if (!progressBar.Update())
                    return false;
                // Add/update slaves with missing parents (we hope they are before in the list)
                if (slavesWithMissingParents.Count > 0)
                {
                    // Retries run without ESI cache ids. A slave still without a mapped parent
                    // goes under the first compatible configured slave, and one with no compatible
                    // parent stays unmapped.
                    foreach (var slave in slavesWithMissingParents)
                    {
                        if (ImportEniAddSlave(device, slave, eniSlaves, 0, ref highestAddress))
                        {
                            device.UpdateDependencies(false);
                            continue;
                        }

                        // Rebuilt for each failed retry from the current device.Slaves.
                        var eniSlaveIds = new Dictionary<EcEniSlave, uint>();
                        foreach (var cfgSlave in device.Slaves)
                            eniSlaveIds.Add(cfgSlave.EniSlave, cfgSlave.UniqueSlaveId);

                        EcEniSlave parentSlave;
                        EcEniSlave.SlavePort.PortName portName;
                        if (EcEniDevice.FindCompatibleParentSlave(eniSlaveIds.Select(s => s.Key), slave, false, out parentSlave, out portName))
                        {
                            var slaveId = device.NextUniqueSlaveId;
                            device.TaskList.Add(EcTaskList.EType.EAppendSlave, new object[]
	                        {
	                            eniSlaveIds[parentSlave],
	                            (uint)portName,
                                slaveId,
	                            slave.VendorId,
	                            slave.ProductCode,
	                            slave.RevisionNo,
	                        });

                            highestAddress++;
                            device.TaskList.Add(EcTaskList.EType.EChangeSlaveAddress, new object[] { slaveId, highestAddress });
                            device.TaskList.Add(EcTaskList.EType.EChangeSlaveName, new object[] { slaveId, string.Format("Slave_{0:D4}", highestAddress) });

                            eniSlaves.Add(slave, slaveId);
                        }
                        device.UpdateDependencies(false);
                    }
                }
                if (!progressBar.Update())
                    return false;
                #endregion Device tree
            
                #region Slave settings

                // Real names and addresses replace the temporary ones only where they differ. DC
                // settings are sent when both sides support DC, and slave settings are always
                // sent.
                foreach (var eniSlave in eniDevice.Slaves)
                {
                    var cfgSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == eniSlaves[eniSlave]);
                    if (cfgSlave == null)
                        continue;

                    #region Name

                    if (!eniSlave.Name.Equals(cfgSlave.Name))
                        device.TaskList.Add(EcTaskList.EType.EChangeSlaveName, new object[]
                        {
                               cfgSlave.UniqueSlaveId,
                               eniSlave.Name
                        });

                    #endregion

                    #region Address

                    if (eniSlave.Address != cfgSlave.Address)
                        device.TaskList.Add(EcTaskList.EType.EChangeSlaveAddress, new object[]
                        {
                               cfgSlave.UniqueSlaveId,
                               eniSlave.Address
                        });

                    #endregion

                    #region DC

                    if (eniSlave.IsSupported(EcEniSlave.EFeature.EDc) &&
                        cfgSlave.IsSupportedByEniSlave(EcEniSlave.EFeature.EDc))
                    {
                        device.TaskList.Add(EcTaskList.EType.EEditDc, new object[]
                        {
                               cfgSlave.UniqueSlaveId,
                               EcSlaveCfgDc.CreateSettings(eniSlave)
                        });
                    }

                    #endregion

                    #region SLAVE settings

                    device.TaskList.Add(EcTaskList.EType.EEditSlaveSettings, new object[]
                    {
                        cfgSlave.UniqueSlaveId,
                        EcSlaveCfgSettings.CreateSettings(eniSlave)
                    });

                    #endregion
                }

                #endregion

                device.UpdateDependencies(true);
                if (!progressBar.Update())
                    return false;
                #region Groups

                // Each ENI group becomes an EGroupAdd, with the head slave id first and then the
                // member ids. Groups with an HC identification value also get an EGroupEdit
                // carrying the value and name. They get a move-to-end task as well when the head
                // is not directly under the root and heads a floating HC group.
                foreach (var eniGroup in eniDevice.Groups)
                {
                    var cfgGroup = new EcDeviceCfgGroups.Group
                    {
                        PdiInOffset = eniGroup.PdiInOffset ?? 0,
                        PdiOutOffset = eniGroup.PdiOutOffset ?? 0,
                        PinGroup = eniGroup.PinGroup,
                    };

                    cfgGroup.Members.Add(eniSlaves[eniGroup.HeadSlave]);
                    foreach (var eniSlave in eniGroup.Slaves)
                        cfgGroup.Members.Add(eniSlaves[eniSlave]);

                    // The group object itself is the task parameter here, not an object array.
                    device.TaskList.Add(EcTaskList.EType.EGroupAdd, cfgGroup);

                    if (eniGroup.HcIdentificationValue.HasValue)
                    {
                        cfgGroup.HcIdentificationValue = eniGroup.HcIdentificationValue;
                        if (!string.IsNullOrEmpty(eniGroup.Name))
                            cfgGroup.HcGroupName = eniGroup.Name;
                        else
                            cfgGroup.HcGroupName = "";
                        device.TaskList.Add(EcTaskList.EType.EGroupEdit, cfgGroup);

                        if (eniGroup.HeadSlave.Parent != eniDevice.RootSlave && eniGroup.HeadSlave.IsHeadOfFloatingHcGroup())
                            device.TaskList.Add(EcTaskList.EType.EGroupMoveHcToEnd, new object[]{eniSlaves[eniGroup.HeadSlave], true});
                    }
                }
                
                device.UpdateDependencies(true);

                #endregion

                #region MDP

                if (!progressBar.Update())
                    return false;
                // MDP data is applied straight to the configured slave instead of through tasks.
                // Slot numbers are mapped to module idents first, then the download slot setting
                // is copied when it differs, then each slot's custom name is set.
                foreach (var eniSlave in eniDevice.Slaves)
                {
                    if (!eniSlave.IsSupported(EcEniSlave.EFeature.EMdp))
                        continue;

                    var cfgSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == eniSlaves[eniSlave]);
                    if (cfgSlave == null)
                        continue;

                    var mdpAssignments = new Dictionary<uint, uint>();
                    foreach (var slotModulePair in eniSlave.MdpData.SlotModulePairs)
                        mdpAssignments.Add(slotModulePair.Slot.Nr, slotModulePair.ModuleEntry.ModuleIdent);

                    cfgSlave.MdpData.AssignModuleEntries(mdpAssignments);

                    if (eniSlave.MdpData.DownloadSlotConfiguration != cfgSlave.MdpData.Settings.DownloadSlotCfg)
                    {
                        cfgSlave.MdpData.Settings.DownloadSlotCfg = eniSlave.MdpData.DownloadSlotConfiguration;
                        cfgSlave.MdpData.UpdateSettings();
                    }

                    // Set names
                    foreach (var slotModulePair in eniSlave.MdpData.SlotModulePairs)
                    {
                        // Names are matched to configured slots by slot number.
                        var match = cfgSlave.MdpData.SlotModulePairs.FirstOrDefault(p => p.Slot.Nr == slotModulePair.Slot.Nr);
                        if (match != null)
                            cfgSlave.MdpData.SetCustomModuleName(match.Slot, slotModulePair.Name, true);
                    }
                }

                device.UpdateDependencies(false);
                if (!progressBar.Update())
                    return false;
                #endregion

                #region CoE Init cmds

                // Non-fixed init commands are compared by index, subindex and command specifier.
                // Missing ones are added, extra configured ones removed, and matches with
                // different data edited.
                foreach (var eniSlave in eniDevice.Slaves)
                {
                    if (!eniSlave.IsSupported(EcEniSlave.EFeature.ECoe))
                        continue;

                    var cfgSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == eniSlaves[eniSlave]);
                    if (cfgSlave == null)
                        continue;

                    // Add
                    foreach (var eniInitCmd in eniSlave.CoeData.InitCmds)
                    {
                        if (!eniInitCmd.Fixed &&
                            cfgSlave.CoeData.InitCmds.FirstOrDefault(c => c.Index == eniInitCmd.Index &&
                                                                          c.SubIndex == eniInitCmd.SubIndex &&
                                                                          c.Ccs == eniInitCmd.Ccs) == null)
                            device.TaskList.Add(EcTaskList.EType.EAddCoeInitCmd, new object[]
                                                                                    {
                                                                                         cfgSlave.UniqueSlaveId,
                                                                                         EcSlaveCfgCoe.CreateEniInitCmd(eniInitCmd)
                            });
                    }

                    // Remove
                    foreach (var initCmd in cfgSlave.CoeData.InitCmds)
                    {
                        if (!initCmd.Fixed &&
                            eniSlave.CoeData.InitCmds.FirstOrDefault(c => c.Index == initCmd.Index &&
                                                                          c.SubIndex == initCmd.SubIndex &&
                                                                          c.Ccs == initCmd.Ccs) == null)
                            device.TaskList.Add(EcTaskList.EType.ERemoveCoeInitCmd, new object[]
                                                                                       {
                                                                                           cfgSlave.UniqueSlaveId,
                                                                                           initCmd
                            });
                    }

                    // Edit
                    foreach (var eniInitCmd in eniSlave.CoeData.InitCmds)
                    {
                        if (!eniInitCmd.Fixed)
                        {
                            var initCmd = cfgSlave.CoeData.InitCmds.FirstOrDefault(c => c.Index == eniInitCmd.Index &&
                                                                                        c.SubIndex == eniInitCmd.SubIndex &&
                                                                                        c.Ccs == eniInitCmd.Ccs);
                            // Different array references alone do not trigger an edit; it takes
                            // either side being null or the contents differing.
                            if (initCmd != null && eniInitCmd.Data != initCmd.Data)
                            {
                                if ((eniInitCmd.Data == null) || (initCmd.Data == null) ||
                                    !eniInitCmd.Data.SequenceEqual(initCmd.Data))
                                    device.TaskList.Add(EcTaskList.EType.EEditCoeInitCmd, new object[]
                                                                                             {
                                                                                                 cfgSlave.UniqueSlaveId,
                                                                                                 EcSlaveCfgCoe.CreateEniInitCmd(eniInitCmd)
                                    });
                            }
                        }
                    }
                }

                device.UpdateDependencies(false);
                if (!progressBar.Update())
                    return false;
                #endregion

                #region SoE Init cmds

                // Same comparison for SoE commands, keyed by IDN and channel.
                foreach (var eniSlave in eniDevice.Slaves)
                {
                    if (!eniSlave.IsSupported(EcEniSlave.EFeature.ESoe))
                        continue;

                    var cfgSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == eniSlaves[eniSlave]);
                    if (cfgSlave == null)
                        continue;

                    // Add
                    foreach (var eniInitCmd in eniSlave.SoeData.InitCmds)
                    {
                        if (!eniInitCmd.Fixed &&
                            cfgSlave.SoeData.InitCmds.FirstOrDefault(c => c.Idn == eniInitCmd.Idn &&
                                                                          c.Chn == eniInitCmd.Chn) == null)
                            device.TaskList.Add(EcTaskList.EType.EAddSoeInitCmd, new object[]
                                                                                    {
                                                                                         cfgSlave.UniqueSlaveId,
                                                                                         EcSlaveCfgSoe.CreateEniInitCmd(eniInitCmd)
                            });
                    }

                    // Remove
                    foreach (var initCmd in cfgSlave.SoeData.InitCmds)
                    {
                        if (!initCmd.Fixed &&
                            eniSlave.SoeData.InitCmds.FirstOrDefault(c => c.Idn == initCmd.Idn &&
                                                                          c.Chn == initCmd.Chn) == null)
                            device.TaskList.Add(EcTaskList.EType.ERemoveSoeInitCmd, new object[]
                                                                                       {
                                                                                           cfgSlave.UniqueSlaveId,
                                                                                           initCmd
                            });
                    }

                    // Edit
                    foreach (var eniInitCmd in eniSlave.SoeData.InitCmds)
                    {
                        if (!eniInitCmd.Fixed)
                        {
                            var initCmd = cfgSlave.SoeData.InitCmds.FirstOrDefault(c => c.Idn == eniInitCmd.Idn &&
                                                                                        c.Chn == eniInitCmd.Chn);
                            if (initCmd != null && eniInitCmd.Data != initCmd.Data)
                            {
                                if ((eniInitCmd.Data == null) || (initCmd.Data == null) ||
                                    !eniInitCmd.Data.SequenceEqual(initCmd.Data))
                                    device.TaskList.Add(EcTaskList.EType.EEditSoeInitCmd, new object[]
                                                                                             {
                                                                                                 cfgSlave.UniqueSlaveId,
                                                                                                 EcSlaveCfgSoe.CreateEniInitCmd(eniInitCmd)
                                    });
                            }
                        }
                    }
                }

                device.UpdateDependencies(false);
                #endregion

                #region PDOs

                if (!progressBar.Update())
                    return false;
                // PDOs are compared by index and direction. Additions skip fixed PDOs and imported
                // safety slaves, while removals apply to any configured PDO the ENI lacks, fixed
                // or not. Edits run for every PDO when complete variable names are editable,
                // otherwise only for non-fixed PDOs of non-safety slaves, and only when the sync
                // manager, name or entries differ.
                foreach (var eniSlave in eniDevice.Slaves)
                {
                    var cfgSlave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == eniSlaves[eniSlave]);
                    if (cfgSlave == null)
                        continue;

                    // Add
                    foreach (var eniPdo in eniSlave.PdosData.Pdos)
                    {
                        if (!eniSlave.IsImportedSafetySlave && !eniPdo.Fixed &&
                            cfgSlave.PdosData.Pdos.FirstOrDefault(p => p.Index == eniPdo.Index &&
                                                                       p.IsOutput == eniPdo.IsOutput) == null)
                            device.TaskList.Add(EcTaskList.EType.EAddPdo, new object[]
                                                                          {
                                                                              cfgSlave.UniqueSlaveId,
                                                                              EcSlaveCfgPdo.ConvertPdo(eniPdo)
                            });
                    }

                    // Remove
                    foreach (var pdo in cfgSlave.PdosData.Pdos)
                    {
                        if (eniSlave.PdosData.Pdos.FirstOrDefault(p => p.Index == pdo.Index &&
                                                                       p.IsOutput == pdo.IsOutput) == null)
                            device.TaskList.Add(EcTaskList.EType.ERemovePdo, new object[]
                                                                             {
                                                                                 cfgSlave.UniqueSlaveId,
                                                                                 pdo
                            });
                    }

                    // Edit
                    foreach (var eniPdo in eniSlave.PdosData.Pdos)
                    {
                        // Edit also fixed for inline editing.
                        if (device.Emi.MasterGrp["EditCompleteVariableName"].GetAsBoolean(EcEmiProperty.EObject.EValue) ||
                            (!eniSlave.IsImportedSafetySlave && !eniPdo.Fixed))
                        {
                            var pdo = cfgSlave.PdosData.Pdos.FirstOrDefault(p => p.Index == eniPdo.Index &&
                                                                                 p.IsOutput == eniPdo.IsOutput);
                            if (pdo != null)
                            {
                                if (eniPdo.Sm != pdo.Sm ||
                                    eniPdo.Name != pdo.Name ||
                                    PdoEntriesChanged(eniPdo.PdoEntries.ToList(), pdo.PdoEntries))
                                {
                                    device.TaskList.Add(EcTaskList.EType.EEditPdo, new object[]
                                                                                   {
                                                                                       cfgSlave.UniqueSlaveId,
                                                                                       EcSlaveCfgPdo.ConvertPdo(eniPdo)
                                    });
                                }
                            }
                        }
                    }
                }

                device.UpdateDependencies(false);
                if (!progressBar.Update())
                    return false;

                #endregion

                #region STS - slave to slave connections link from slave to slave 
                // See Eni-Import
                if (eniDevice.SlaveToSlaveData.CopyLinks.Count > 0)
                {
                    // Source links replace all configured ones. Each is matched on both sides by
                    // physical address and applied again with relative offsets; links whose slaves
                    // are not found on both sides are dropped.
                    device.SlaveToSlaveData.CopyLinks.Clear();
                    foreach (var copyLink in eniDevice.SlaveToSlaveData.CopyLinks)
                    {
                        var eniSlaveSrc = eniDevice.Slaves.FirstOrDefault(s => s.Address == copyLink.Src.PhysAddress);
                        var eniSlaveDst = eniDevice.Slaves.FirstOrDefault(s => s.Address == copyLink.Dst.PhysAddress);

                        if (eniSlaveSrc != null && eniSlaveDst != null)
                        {
                            var cfgSlaveSrc = device.Slaves.FirstOrDefault(s => s.Address == copyLink.Src.PhysAddress);
                            var cfgSlaveDst = device.Slaves.FirstOrDefault(s => s.Address == copyLink.Dst.PhysAddress);

                            if (cfgSlaveSrc != null && cfgSlaveDst != null)
                            {
                                device.SlaveToSlaveData.ApplyLinkWithRelativeOffsets(cfgSlaveSrc, cfgSlaveDst,
                                    copyLink.Src.BitOffset, copyLink.Dst.BitOffset, copyLink.BitSize, true, true);
                            }
                        }
                    }
                }

                #endregion

                if (!progressBar.Update())
                    return false;
                device.UpdateDependencies(true);
            }

            return true;
        }

        /// <summary>
        /// Attaches an imported slave under its parent. The slave connected to its port A is the
        /// parent, and the parent's port that points back at the slave gives the port name. Returns
        /// false without adding tasks if either link is missing or the parent has no id yet; on
        /// success it queues the append plus a temporary address and name, and records the mapping.
        /// </summary>
        private static bool ImportEniAddSlave(EcDevice device, EcEniSlave slave, Dictionary<EcEniSlave, uint> eniSlaves, uint esiSlaveId, ref uint highestAddress)
        {
            #region Get parent slave and port

            var parentPort = slave.Ports.FirstOrDefault(p => p.Name == EcEniSlave.SlavePort.PortName.EPortA);
            if (parentPort == null || parentPort.ConnectedSlave == null)
                return false;

            var parent = parentPort.ConnectedSlave;

            // This is the parent's port object; the append task needs its Name.
            var parentPortName = parent.Ports.FirstOrDefault(p => p.ConnectedSlave == slave);
            if (parentPortName == null)
                return false;

            if (!eniSlaves.ContainsKey(parent))
                return false;

            #endregion

            var parentId = eniSlaves[parent];
            var slaveId = device.NextUniqueSlaveId;
            if (esiSlaveId > 0)
                device.TaskList.Add(EcTaskList.EType.EAppendSlaveById, new object[]
                                    {
                                        parentId,
                                        (uint)parentPortName.Name,
                                        slaveId,
                                        slave.VendorId,
                                        slave.ProductCode,
                                        slave.RevisionNo,
                                        esiSlaveId
                                    });
            else
                device.TaskList.Add(EcTaskList.EType.EAppendSlave, new object[]
                                    {
                                        parentId,
                                        (uint)parentPortName.Name,
                                        slaveId,
                                        slave.VendorId,
                                        slave.ProductCode,
                                        slave.RevisionNo,
                                    });
            // highestAddress is shared by reference with the caller, so addresses keep rising
            // across calls.
            highestAddress++;
            device.TaskList.Add(EcTaskList.EType.EChangeSlaveAddress, new object[] { slaveId, highestAddress });
            device.TaskList.Add(EcTaskList.EType.EChangeSlaveName, new object[] { slaveId, string.Format("Slave_{0:D4}", highestAddress) });

            eniSlaves.Add(slave, slaveId);

            return true;
        }

        /// <summary>
        /// Compares entries by position: count, index, subindex, name and custom process variable
        /// name. The same entries in a different order count as changed. Example: two lists of
        /// three entries whose second names differ return true at index 1.
        /// </summary>
        private static bool PdoEntriesChanged(List<EcEniSlavePdo.PdoEntry> entries1, List<EcSlaveCfgPdo.PdoEntry> entries2)
        {
            var count = entries1.Count;
            if (count != entries2.Count)
                return true;

            for (var i = 0; i < count; i++)
            {
                if (entries1[i].Index != entries2[i].Index)
                    return true;

                if (entries1[i].Subindex != entries2[i].Subindex)
                    return true;

                if (entries1[i].Subindex != null && entries2[i].Subindex != null &&
                    entries1[i].Subindex.Value != entries2[i].Subindex.Value)
                    return true;

                if (entries1[i].Name != entries2[i].Name)
                    return true;

                if (entries1[i].Name != null && entries2[i].Name != null && !entries1[i].Name.Equals(entries2[i].Name))
                    return true;

                if (entries1[i].CustomProcessVariableName != entries2[i].CustomProcessVariableName)
                    return true;

                if (entries1[i].CustomProcessVariableName != null && entries2[i].CustomProcessVariableName != null && !entries1[i].CustomProcessVariableName.Equals(entries2[i].CustomProcessVariableName))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Ends with _oldTaskList holding all tasks currently in the device list, in order; its
        /// count is where the next incremental run starts replaying.
        /// </summary>
        private void UpdateChangeList(bool force, bool addClearSlaves)
        {
            var items = new List<EcTaskList.EcTask>();

            if (force)
                _oldTaskList.Items.Clear();

            // Get all new items until last point.
            if (_device.TaskList.Items.Count > _oldTaskList.Items.Count)
            {
                for (var i = _oldTaskList.Items.Count; i < _device.TaskList.Items.Count; i++)
                    items.Add(_device.TaskList.Items[i]);
            }

            _oldTaskList.Items.Clear();
            _oldTaskList.Items.AddRange(_device.TaskList.Items);
        }
    }
}
