/*
 * Wraps the Mdp slot and module data of one EcSlave, read from its ENI slave, in objects that link
 * back to this container. Create copies the modules, their entries and the slots once. Read then
 * rebuilds the slot-to-module pairs by looking up each ENI pair's slot number and module ident in
 * those copies, and takes over the download setting. Editing methods do not change these
 * collections: each adds a task for the slave to the device task list, then calls
 * UpdateDependencies unless a skip flag is set, so the local pairs change only when Read runs
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcEniEngine;
using EcMasterDotNet;
namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgMdp
    {
        #region Slot
        /// <summary>
        /// A slot copied from the ENI slot; EcSlot keeps the ENI object for queries that go back to
        /// the ENI layer.
        /// </summary>
        public class Slot
        {
            #region props
            internal EcSlaveCfgMdp Parent { get; set; }
            internal EcEniSlaveMdp.Slot EcSlot { get; set; }

            public uint Nr { get; set; }
            public string Name { get; set; }
            public byte[] ImageData { get; set; }

            /// <summary>
            /// Both properties work through Parent, so a Slot built without one reports no module;
            /// the lookup scans SlotModulePairs on every call, so the answer reflects the last
            /// Read.
            /// </summary>
            public bool IsModuleAssigned { get { return ModuleEntry != null; } }
            public ModuleEntry ModuleEntry
            {
                get
                {
                    if (Parent == null)
                    {
                        return null;
                    }
                    return Parent.GetAssignedModuleOfSlot(this);
                }
            }
            #endregion
        }
        #endregion Slot

        #region Module
        /// <summary>
        /// Groups the entries copied from one ENI module; Parent points to the owning container.
        /// </summary>
        public class Module
        {
            #region props
            internal EcSlaveCfgMdp Parent { get; set; }

            public string Name { get; set; }
            public byte[] ImageData { get; set; }
            public ReadOnlyCollection<ModuleEntry> ModuleEntries { get; set; }
            #endregion

            #region .ctor
            public Module()
            {
                ModuleEntries = new List<ModuleEntry>().AsReadOnly();
            }
            #endregion
        }
        #endregion Module

        #region ModuleEntry
        public class ModuleEntry
        {
            #region props
            /// <summary>
            /// Keeps the source ENI entry so that IsModuleAllowed and the PDO index list can be
            /// answered by the ENI layer.
            /// </summary>
            internal EcEniSlaveMdp.ModuleEntry EcModuleEntry { get; set; }
            internal Module Parent { get; set; }

            public string Name { get; set; }
            public uint ModuleIdent { get; set; }
            public string ModuleName { get; set; }
            public string ModuleType { get; set; }
            public string ModuleClass { get; set; }
            public string Description { get; set; }
            public byte[] ImageData { get; set; }
            #endregion
        }
        #endregion ModuleEntry

        #region SlotModule
        /// <summary>
        /// One slot-to-module assignment as rebuilt by Read; Slot and ModuleEntry are this
        /// container's own objects, not the ENI ones.
        /// </summary>
        public class SlotModule
        {
            #region props
            public string Name { get; set; }
            public Slot Slot { get; set; }
            public ModuleEntry ModuleEntry { get; set; }
            public List<uint> RelatedOdEntries { get; set; }
            #endregion
        }
        #endregion SlotModule

        #region MdpSettings
        public class MdpSettings
        {
            #region props
            public bool DownloadSlotCfg { get; set; }
            #endregion
        }
        #endregion MdpSettings

        #region props
        private readonly EcSlave _slave;
        public EcSlave Slave { get { return _slave; } }

        public ReadOnlyCollection<Slot> Slots { get; set; }
        public ReadOnlyCollection<Module> Modules { get; set; }
        public ReadOnlyCollection<SlotModule> SlotModulePairs { get; set; }
        public MdpSettings Settings { get; set; }
        #endregion

        #region .ctor
        /// <summary>
        /// Private, so instances come from Create; collections start empty and read-only, so a
        /// slave without Mdp support still gives empty lists instead of null.
        /// </summary>
        private EcSlaveCfgMdp(EcSlave slave)
        {
            _slave = slave;
            Slots = new List<Slot>().AsReadOnly();
            Modules = new List<Module>().AsReadOnly();
            SlotModulePairs = new List<SlotModule>().AsReadOnly();
            Settings = new MdpSettings();
        }
        #endregion

        #region funcs
        public static EcSlaveCfgMdp Create(EcSlave slave)
        {
            // When AssertArgument returns true for the null check, no container is built and the
            // caller gets null.
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlaveMdp: slave is null!"))
            {
                return null;
            }

            var mdpDatas = new EcSlaveCfgMdp(slave);

            // A slave without an ENI slave, or whose ENI slave lacks the Mdp feature, gets a
            // container with empty collections.
            if (slave.EniSlave == null || !slave.EniSlave.IsSupported(EcEniSlave.EFeature.EMdp))
            {
                return mdpDatas;
            }

            var mdpModules = new List<Module>();
            // Each copied entry gets Parent set to its new Module and keeps its ENI source;
            // SlotModulePairs stay empty until Read is called.
            foreach (var module in slave.EniSlave.MdpData.Modules)
            {
                var MdpModule = new Module
                {
                    Parent = mdpDatas,
                    ImageData = module.ImageData,

                    Name = module.Name,
                };

                var moduleEntries = new List<ModuleEntry>();
                foreach (var moduleEntry in module.ModuleEntries)
                {
                    var MdpModuleEntry = new ModuleEntry
                    {
                        Parent = MdpModule,
                        ImageData = moduleEntry.ImageData,

                        Name = moduleEntry.Name,
                        ModuleIdent = moduleEntry.ModuleIdent,
                        ModuleName = moduleEntry.ModuleName,
                        ModuleType = moduleEntry.ModuleType,
                        ModuleClass = moduleEntry.ModuleClass,
                        Description = moduleEntry.Description,

                        EcModuleEntry = moduleEntry,
                    };

                    moduleEntries.Add(MdpModuleEntry);
                }
                MdpModule.ModuleEntries = moduleEntries.AsReadOnly();

                mdpModules.Add(MdpModule);
            }
            mdpDatas.Modules = mdpModules.AsReadOnly();

            var mdpSlots = new List<Slot>();
            foreach (var slot in slave.EniSlave.MdpData.Slots)
            {
                var MdpSlot = new Slot
                {
                    Parent = mdpDatas,
                    ImageData = slot.ImageData,
                    Nr = slot.Nr,
                    Name = slot.Name,

                    EcSlot = slot,
                };

                mdpSlots.Add(MdpSlot);
            }
            mdpDatas.Slots = mdpSlots.AsReadOnly();

            return mdpDatas;
        }

        /// <summary>
        /// Reads from the ENI slave's Mdp data without checks, so it needs both present. A pair is
        /// dropped when its slot number matches no copied slot or its module ident matches no
        /// copied entry, so the result can hold fewer pairs than the ENI data.
        /// </summary>
        public void Read()
        {
            var newAssignedModulesList = new List<SlotModule>();
            foreach (var slotModulePair in _slave.EniSlave.MdpData.SlotModulePairs)
            {
                var slot = FindSlot(slotModulePair.Slot.Nr);
                if (slot == null)
                {
                    continue;
                }

                // Matching by ident returns the first entry with that ident across all modules, in
                // module order.
                var moduleEntry = FindModuleEntry(slotModulePair.ModuleEntry.ModuleIdent);

                if (moduleEntry != null)
                {
                    newAssignedModulesList.Add(new SlotModule
                                                   {
                                                       Slot = slot,
                                                       ModuleEntry = moduleEntry,
                                                       Name = slotModulePair.Name,
                                                       RelatedOdEntries = slotModulePair.RelatedOdEntries
                                                   });
                }
            }
            // The whole list is replaced, not merged, so pairs from an earlier Read are discarded.
            SlotModulePairs = newAssignedModulesList.AsReadOnly();
            Settings.DownloadSlotCfg = _slave.EniSlave.MdpData.DownloadSlotConfiguration;
        }

        public ModuleEntry FindModuleEntry(string moduleType)
        {
            // Compares ModuleType with an ordinal, case-sensitive string comparison and returns
            // the first hit, or null.
            return Modules.SelectMany(module => module.ModuleEntries).FirstOrDefault(moduleEntry => moduleEntry.ModuleType.Equals(moduleType));
        }

        public ModuleEntry FindModuleEntry(uint moduleIdent)
        {
            return Modules.SelectMany(module => module.ModuleEntries).FirstOrDefault(moduleEntry => moduleEntry.ModuleIdent == moduleIdent);
        }

        public Slot FindSlot(uint slotNr)
        {
            // Returns the first slot with that number, or null.
            return Slots.FirstOrDefault(slot => slot.Nr == slotNr);
        }

        /// <summary>
        /// Slot objects are compared by reference, so a slot from another container finds nothing;
        /// a slot with no pair gives null.
        /// </summary>
        public ModuleEntry GetAssignedModuleOfSlot(Slot slot)
        {
            return SlotModulePairs.Where(slotModulePair => slotModulePair.Slot == slot).Select(slotModulePair => slotModulePair.ModuleEntry).FirstOrDefault();
        }

        /// <summary>
        /// Uses the same reference match as GetAssignedModuleOfSlot but returns the pair's Name, or
        /// an empty string when the slot has no pair.
        /// </summary>
        public string GetCustomModuleNameOfSlot(Slot slot)
        {
            foreach (var slotModulePair in SlotModulePairs)
            {
                if (slotModulePair.Slot == slot)
                {
                    return slotModulePair.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the position within Slots, not the slot Nr, of the last slot with a module, or
        /// -1 if none has one; e.g. three slots with modules at positions 0 and 2 give 2.
        /// </summary>
        public int GetLastUsedSlotIdx()
        {
            var idx = 0;
            var lastUsedSlotIdx = -1;
            foreach (var slot in Slots)
            {
                if (slot.IsModuleAssigned)
                {
                    lastUsedSlotIdx = idx;
                }

                idx++;
            }
            return lastUsedSlotIdx;
        }

        /// <summary>
        /// Queues an assign task with the slot number and module ident instead of changing
        /// SlotModulePairs, and always returns true. A caller making several edits can pass
        /// skipUpdateDependencies and update once at the end, as AssignModuleEntries does.
        /// </summary>
        public bool ApplySlot(Slot slot, ModuleEntry moduleEntry, bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EAssignSlot, _slave.UniqueSlaveId, slot.Nr, moduleEntry.ModuleIdent);
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies(false);
            }
            return true;
        }

        public bool ClearSlot(Slot slot, bool moveSubsequentAssignments = false)
        {
            // Unlike ApplySlot, this always calls UpdateDependencies; moveSubsequentAssignments
            // goes into the task unchanged.
            _slave.Device.TaskList.Add(EcTaskList.EType.EClearSlot, _slave.UniqueSlaveId, slot.Nr, moveSubsequentAssignments);
            _slave.Device.UpdateDependencies(false);
            return true;
        }

        public bool ClearAllSlots(bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EClearAllSlots, _slave.UniqueSlaveId);
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies(false);
            }
            return true;
        }

        public bool MoveModule(Slot src, Slot dst)
        {
            // Move and copy queue the source and destination slot numbers and always update
            // dependencies.
            _slave.Device.TaskList.Add(EcTaskList.EType.EMoveModule, _slave.UniqueSlaveId, src.Nr, dst.Nr);
            _slave.Device.UpdateDependencies(false);
            return true;
        }

        public bool CopyModule(Slot src, Slot dst)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.ECopyModule, _slave.UniqueSlaveId, src.Nr, dst.Nr);
            _slave.Device.UpdateDependencies(false);
            return true;
        }

        public bool IsModuleAllowed(Slot slot, ModuleEntry moduleEntry)
        {
            // Delegates to the ENI layer, passing the ENI objects held in EcSlot and
            // EcModuleEntry.
            return _slave.EniSlave.MdpData.IsModuleAllowed(slot.EcSlot, moduleEntry.EcModuleEntry);
        }

        public void SetCustomModuleName(Slot slot, string name, bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EChangeMdpModuleName, _slave.UniqueSlaveId, slot.Nr, name);
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies(false);
            }
        }

        public bool UpdateSettings()
        {
            // Queues the Settings instance, so DownloadSlotCfg should be set on it before this
            // call.
            _slave.Device.TaskList.Add(EcTaskList.EType.EEditMdpSettings, _slave.UniqueSlaveId, Settings);
            _slave.Device.UpdateDependencies(false);
            return true;
        }

        public List<EcSlaveCfgVariables.Variable> GetProcessVariables(Slot slot, bool online)
        {
            if (EcResources.Logger.InternalError.AssertArgument(_slave != null, "GetProcessVariables: Slave is null"))
            {
                return null;
            }

            // An empty slot yields an empty list; null comes only from the AssertArgument guards.
            return slot.ModuleEntry == null ? 
                new List<EcSlaveCfgVariables.Variable>() : 
                GetProcessVariables(_slave, slot, slot.ModuleEntry, online);
        }

        private static List<EcSlaveCfgVariables.Variable> GetProcessVariables(EcSlave slave, Slot slot, ModuleEntry module, bool online)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "GetProcessVariables: slave is null!"))
            {
                return null;
            }
            if (EcResources.Logger.InternalError.AssertArgument(slot != null, "GetProcessVariables: slot is null!"))
            {
                return null;
            }
            if (EcResources.Logger.InternalError.AssertArgument(module != null, "GetProcessVariables: module is null!"))
            {
                return null;
            }

            var processVariablesSubset = new List<EcSlaveCfgVariables.Variable>();
            // The ENI layer derives the PDO indexes for this slot and module. A variable is kept
            // when its PdoIndex equals one of them, in the order of the slave's variable list.
            var pdoIndexList = EcEniSlaveMdp.CreatePdoIndexList(slot.EcSlot, module.EcModuleEntry);

            // Go through process variables and store those related to the specified slot into the processVariableSubset variable
            foreach (var processVar in slave.VariablesData.Variables)
            {
                foreach (var pdoIndex in pdoIndexList)
                {
                    if (processVar.PdoIndex == pdoIndex)
                    {
                        processVariablesSubset.Add(processVar);
                    }
                }
            }
            return processVariablesSubset;
        }

        private string GetDefaultModuleName(Slot slot, ModuleEntry moduleEntry)
        {
            // Returns null when the slave has no Name, or when the slot and module pair have no
            // process variables.
            if (String.IsNullOrEmpty(_slave.Name))
            {
                return null;
            }

            var variables = GetProcessVariables(_slave, slot, moduleEntry, true);
            if (variables == null || variables.Count == 0)
            {
                return null;
            }

            foreach (var variable in variables)
            {
                if (variable.Name != null && variable.Slave == _slave)
                {
                    // Only names of exactly four dot-separated parts count, and the second part
                    // becomes the module name; e.g. "a.b.c.d" gives "b". The first such variable
                    // of this slave wins.
                    var parts = variable.Name.Split('.');
                    if (parts.Length == 4)
                    {
                        return parts[1];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Keys are slot numbers and values are module idents.
        /// </summary>
        public void AssignModuleEntries(Dictionary<uint, uint> moduleAssignments)
        {
            // Clears without updating, so the clear and every assignment after it are settled by
            // the single update at the end.
            ClearAllSlots(true);
            foreach (var moduleAssignPair in moduleAssignments)
            {
                if (moduleAssignPair.Value == 0) // slave with module ident 0 has no module assigned -> skip it
                {
                    continue;
                }

                var slot = FindSlot(moduleAssignPair.Key);
                var module = FindModuleEntry(moduleAssignPair.Value);

                if (slot != null && module != null)
                {
                    // The default name is taken from the slave's current process variables before
                    // the assign task is queued.
                    var defaultModuleName = GetDefaultModuleName(slot, module);
                    var applySlotSucceeded = ApplySlot(slot, module, true);
                    if (applySlotSucceeded && defaultModuleName != null)
                    {
                        SetCustomModuleName(slot, defaultModuleName, true);
                    }
                }
                else
                {
                    // Reached when either the slot number or the module ident is not found; the
                    // notification carries the slave address and the ident.
                    _slave.Device.AppInstance.Notify(EcCoreCode.EErrNoEsiModuleFoundInCache, _slave.Address, moduleAssignPair.Value);
                }
            }

            // This final update goes through the ENI slave's device rather than _slave.Device, and
            // passes no argument.
            _slave.EniSlave.Device.UpdateDependencies();
        }

        /// <summary>
        /// Returns null if AssertArgument reports a null slot or module; otherwise the ENI layer
        /// builds the list from EcSlot and EcModuleEntry.
        /// </summary>
        public static List<uint> CreatePdoIndexList(Slot slot, ModuleEntry module)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slot != null, "EcSlaveCfgMdp.CreatePdoIndexList(): slot is null!"))
            {
                return null;
            }
            if (EcResources.Logger.InternalError.AssertArgument(module != null, "EcSlaveCfgMdp.CreatePdoIndexList(): module is null!"))
            {
                return null;
            }
            return EcEniSlaveMdp.CreatePdoIndexList(slot.EcSlot, module.EcModuleEntry);
        }
        #endregion
    }
}
