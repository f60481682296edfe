/*
 * Wraps a slave's ENI modular-device data in configuration-side objects. Create copies the
 * modules, module entries and slots from the slave's EcEniSlave.MdpData. Read pairs slots with
 * module entries by slot number and module ident. Writes go back through EcListHelper.Update, with
 * the nested Modifier translating items between the two representations. ApplySlot, ClearSlot,
 * MoveModule, CopyModule and UpdateSettings first change the ENI data, then post a device
 * notification and call UpdateSlaveDependencies. Slot.ModuleEntry is computed from
 * SlotModulePairs, so slot state is only as current as the last Read or WriteSlotModulePairs.
 * Create returns an empty object for a slave without ENI data or MDP support; the other members
 * still dereference _slave.EniSlave.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using EcEniEngine;
using EcResources;

namespace EcCore
{
    //------------------------------------------
    //------------------------------------------
    public class EcSlaveCfgMdp
    {
        /// <summary>
        /// Adapter that exposes a List&lt;SlotModule&gt; to EcListHelper. It keeps the passed list
        /// itself rather than a copy, so Clear, Add, AddRange and Remove change the caller's list
        /// directly, for example SlotModulePairs.
        /// </summary>
        public class ItemListSlotModule : EcListHelper.IItemList
        {
            private readonly List<SlotModule> _list;
            //------------------------------------------
            public ItemListSlotModule(List<SlotModule> list)
            {
                //------------------------------------------
                if (EcResources.Logger.InternalError.AssertListArgument(list, "EcSlaveCfgMdp.ItemListSlotModule: list is null!")) throw new ArgumentNullException("list");
                //------------------------------------------
                _list = list;
            }
            //------------------------------------------
            public EcListHelper.IItem Get(int idx)
            {
                // List indexing, so an idx outside 0..Size()-1 throws ArgumentOutOfRangeException.
                return _list[idx];
            }
            //------------------------------------------
            public int Size()
            {
                return _list.Count;
            }
            //------------------------------------------
            public void Clear()
            {
                _list.Clear();
            }
            //------------------------------------------
            public void Add(SlotModule slotModule)
            {
                _list.Add(slotModule);
            }
            //------------------------------------------
            public void AddRange(IEnumerable<SlotModule> slotModule)
            {
                _list.AddRange(slotModule);
            }
            //------------------------------------------
            public void Remove(SlotModule slotModule)
            {
                // List.Remove drops the first element equal to the argument; SlotModule does not
                // override Equals, so this matches by reference only.
                _list.Remove(slotModule);
            }
        }
        //------------------------------------------
        public class Modifier : EcListHelper.IItemListModifier
        {
            /// <summary>
            /// EcListHelper callbacks that convert between this class's SlotModule and
            /// EcEniSlaveMdp.SlotModule. The direction is chosen by the runtime types of the
            /// arguments. Slots are matched by Nr and module entries by ModuleIdent on the opposite
            /// side.
            /// </summary>
            private readonly EcSlave _slave;
            private readonly EcEniSlave _eniSlave;
            //------------------------------------------
            public Modifier(EcSlave slave, EcEniSlave eniSlave)
            {
                //------------------------------------------
                if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgMdp.Modifier: slave is null!")) throw new ArgumentNullException("slave");
                if (EcResources.Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgMdp.Modifier: eniSlave is null!")) throw new ArgumentNullException("eniSlave");
                //------------------------------------------
                _slave = slave;
                _eniSlave = eniSlave;
            }
            //------------------------------------------
            public bool AddListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
            {
                // Configuration item going to the ENI side: the assignment is applied to MdpData
                // and the items list is not used. Returns false when the slot number or module
                // ident is unknown in the ENI data.
                if (item is SlotModule)
                {
                    var slotModule = (item as SlotModule);
                    var eniSlot = _eniSlave.MdpData.FindSlot(slotModule.Slot.Nr);
                    var eniModuleEntry = _eniSlave.MdpData.FindModuleEntry(slotModule.ModuleEntry.ModuleIdent);
                    if (eniSlot == null || eniModuleEntry == null) return false;
                    return _eniSlave.MdpData.ApplySlot(eniSlot, eniModuleEntry, slotModule.Name);
                }
                // ENI item going to the configuration side: builds a new SlotModule that
                // references this object's own Slot and ModuleEntry instances, so reference
                // comparisons in GetAssignedModuleOfSlot work. RelatedOdEntries is assigned, so
                // both items share the same list.
                if (items is ItemListSlotModule && item is EcEniSlaveMdp.SlotModule)
                {
                    var list = items as ItemListSlotModule;
                    var slotModule = (item as EcEniSlaveMdp.SlotModule);
                    var slot = _slave.MdpData.FindSlot(slotModule.Slot.Nr);
                    if (slot == null) return false;
                    var moduleEntry = _slave.MdpData.FindModuleEntry(slotModule.ModuleEntry.ModuleIdent);
                    if (moduleEntry == null) return false;
                    list.Add(new SlotModule { Slot = slot, ModuleEntry = moduleEntry, Name = slotModule.Name, RelatedOdEntries = slotModule.RelatedOdEntries });
                    return true;
                }
                return false;
            }
            //------------------------------------------
            public bool EditListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
            {
                // Configuration-to-ENI edit writes only the custom name to the ENI slot. The
                // module entry lookup serves only as a check that the ident exists in the ENI
                // data, and dst itself is not modified.
                if (src is SlotModule && dst is EcEniSlaveMdp.SlotModule)
                {
                    var srcSlotModule = (src as SlotModule);
                    var dstSlot = _eniSlave.MdpData.FindSlot(srcSlotModule.Slot.Nr);
                    if (dstSlot == null) return false;
                    var dstModuleEntry = _eniSlave.MdpData.FindModuleEntry(srcSlotModule.ModuleEntry.ModuleIdent);
                    if (dstModuleEntry == null) return false;
                    _eniSlave.MdpData.SetCustomModuleName(dstSlot, srcSlotModule.Name);
                    return true;
                }
                // ENI-to-configuration edit repoints dst to this object's matching Slot and
                // ModuleEntry and copies the name; dst's RelatedOdEntries is left as it was.
                if (src is EcEniSlaveMdp.SlotModule && dst is SlotModule)
                {
                    var srcSlotModule = (src as EcEniSlaveMdp.SlotModule);
                    var dstSlotModule = (dst as SlotModule);
                    var slot = _slave.MdpData.FindSlot(srcSlotModule.Slot.Nr);
                    if (slot == null) return false;
                    var moduleEntry = _slave.MdpData.FindModuleEntry(srcSlotModule.ModuleEntry.ModuleIdent);
                    if (moduleEntry == null) return false;
                    dstSlotModule.Slot = slot;
                    dstSlotModule.ModuleEntry = moduleEntry;
                    dstSlotModule.Name = srcSlotModule.Name;
                    return true;
                }
                return false;
            }
            //------------------------------------------
            public bool RemoveListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
            {
                // Removal from an ENI list clears that slot in MdpData, passing null where a
                // moved-assignments dictionary could be given.
                if (items is EcEniSlaveMdp.ItemListSlotModule && item is EcEniSlaveMdp.SlotModule)
                {
                    var slotModule = (item as EcEniSlaveMdp.SlotModule);
                    return _eniSlave.MdpData.ClearSlot(slotModule.Slot, null);
                }
                // Removal from a configuration list only drops the item from the wrapped list; no
                // ENI data is touched.
                if (items is ItemListSlotModule && item is SlotModule)
                {
                    var list = items as ItemListSlotModule;
                    var slotModule = (item as SlotModule);
                    list.Remove(slotModule);
                    return true;
                }
                return false;
            }
            //------------------------------------------
            public bool EqualsListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
            {
                // Two items count as equal when EcListHelper.PropertiesEquals finds their
                // properties equal.
                return EcListHelper.PropertiesEquals(src, dst);
            }
            //------------------------------------------
            public bool UpdateListItems(EcListHelper.IItem[] src, EcListHelper.IItemList dst)
            {
                // A bulk update of an ENI list returns false here and leaves that list unchanged.
                if (dst is EcEniSlaveMdp.ItemListSlotModule) return false;
                // A configuration list is replaced wholesale by src. The `as` cast turns any
                // element that is not a SlotModule into a null entry.
                if (dst is ItemListSlotModule)
                {
                    var list = dst as ItemListSlotModule;
                    list.Clear();
                    list.AddRange(from initCmd in src
                                  select initCmd as SlotModule);
                    return true;
                }
                return false;
            }
        }
        //------------------------------------------
        public EcSlave Slave
        {
            get 
            {
                return _slave;
            }
        }
        //------------------------------------------
        public ReadOnlyCollection<Slot> Slots { get; set; }
        public ReadOnlyCollection<Module> Modules { get; set; }
        /// <summary>
        /// Replaced by reference in Read and WriteSlotModulePairs, so ItemListSlotModule wrappers
        /// made earlier keep pointing at the old list.
        /// </summary>
        public List<SlotModule> SlotModulePairs { get; set; }
        //------------------------------------------
        public MdpSettings Settings { get; set; }
        //------------------------------------------
        private readonly EcSlave _slave;
        /// <summary>
        /// Null when the slave has no EniSlave; it is handed to EcListHelper.Update as is.
        /// </summary>
        private readonly Modifier _modifier;
        //------------------------------------------
        private EcSlaveCfgMdp(EcSlave slave)
        {
            _slave = slave;
            _modifier = (_slave.EniSlave != null ? new Modifier(slave, _slave.EniSlave) : null);
            // Empty defaults let the Find methods, GetLastUsedSlotIdx and Slot.ModuleEntry run on
            // an object without MDP data.
            Slots = new List<Slot>().AsReadOnly();
            Modules = new List<Module>().AsReadOnly();
            SlotModulePairs = new List<SlotModule>();
            Settings = new MdpSettings();
        }
        //------------------------------------------
        public static EcSlaveCfgMdp Create(EcSlave slave)
        {
            //------------------------------------------
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlaveMdp: slave is null!")) return null;
            //------------------------------------------
            var slaveCfgMdp = new EcSlaveCfgMdp(slave);
            if (slave.EniSlave == null || !slave.EniSlave.IsSupported(EcEniSlave.EFeature.EMdp))
            {
                // if the slave configuration doesn't support the feature modular device,
                // there's nothing to do. In this case just return the empty object.
                return slaveCfgMdp;
            }
            // Create modules
            var modules = new List<Module>();
            // Identity projection over the ENI modules, so configuration modules keep the ENI
            // order. FindModuleEntry depends on that order when choosing the first match.
            var ecModules = from module in slave.EniSlave.MdpData.Modules
                            select module;
            foreach (var ecModule in ecModules)
            {
                // Parent links back to this object. Slot.ModuleEntry and MoveModule/CopyModule
                // navigate through these links.
                var module = new Module
                {
                    Parent = slaveCfgMdp,
                    ImageData = ecModule.ImageData,
                    Name = ecModule.Name
                };
                // Create module entries
                var moduleEntries = new List<ModuleEntry>();
                var ecModuleEntries = from moduleEntry in ecModule.ModuleEntries
                                      select moduleEntry;
                foreach (var ecModuleEntry in ecModuleEntries)
                {
                    // EcModuleEntry keeps the link to the ENI entry. IsModuleAllowed and the PDO
                    // index helpers pass it back to EcEniSlaveMdp.
                    var moduleEntry = new ModuleEntry
                    {
                        Parent = module,
                        ImageData = ecModuleEntry.ImageData,
                        Name = ecModuleEntry.Name,
                        ModuleIdent = ecModuleEntry.ModuleIdent,
                        ModuleName = ecModuleEntry.ModuleName,
                        ModuleType = ecModuleEntry.ModuleType,
                        ModuleClass = ecModuleEntry.ModuleClass,
                        Description = ecModuleEntry.Description,
                        EcModuleEntry = ecModuleEntry
                    };
                    moduleEntries.Add(moduleEntry);
                }
                module.ModuleEntries = moduleEntries.AsReadOnly();
                modules.Add(module);
            }
            slaveCfgMdp.Modules = modules.AsReadOnly();
            // Create slots
            var slots = new List<Slot>();
            var ecSlots = from slot in slave.EniSlave.MdpData.Slots
                          select slot;
            foreach (var ecSlot in ecSlots)
            {
                // EcSlot keeps the link to the ENI slot for IsModuleAllowed and
                // CreatePdoIndexList; Parent makes IsModuleAssigned work.
                var slot = new Slot
                {
                    Parent = slaveCfgMdp,
                    ImageData = ecSlot.ImageData,
                    Nr = ecSlot.Nr,
                    Name = ecSlot.Name,
                    EcSlot = ecSlot
                };
                slots.Add(slot);
            }
            slaveCfgMdp.Slots = slots.AsReadOnly();
            return slaveCfgMdp;
        }
        //------------------------------------------
        public void Read()
        {
            // Requires _slave.EniSlave to be set, since it is dereferenced below without a check.
            var slotModules = new List<SlotModule>();
            var ecSlotModulePairs = from slotModulePair in _slave.EniSlave.MdpData.SlotModulePairs
                                    select slotModulePair;
            foreach (var ecSlotModulePair in ecSlotModulePairs)
            {
                // ENI pairs whose slot number or module ident has no counterpart in Slots or
                // Modules are skipped silently.
                var slot = FindSlot(ecSlotModulePair.Slot.Nr);
                if (slot == null) continue;
                var module = FindModuleEntry(ecSlotModulePair.ModuleEntry.ModuleIdent);
                if (module == null) continue;
                slotModules.Add(new SlotModule { Slot = slot, ModuleEntry = module, Name = ecSlotModulePair.Name, RelatedOdEntries = ecSlotModulePair.RelatedOdEntries });
            }
            // The freshly built list replaces the previous one; any list handed in earlier through
            // WriteSlotModulePairs is dropped.
            SlotModulePairs = slotModules;
            Settings = CreateSettings(_slave.EniSlave);
            // Syncs with the ENI pair list as source and the new configuration list as
            // destination, using the Modifier's ENI-to-configuration branches.
            EcListHelper.Update(_modifier, new EcEniSlaveMdp.ItemListSlotModule(_slave.EniSlave.MdpData.SlotModulePairs), new EcSlaveCfgMdp.ItemListSlotModule(SlotModulePairs));
        }
        //------------------------------------------
        public static bool SettingsChanged(MdpSettings settings1, MdpSettings settings2)
        {
            // True when any property of the two settings objects differs according to
            // EcListHelper.PropertiesEquals.
            return !EcListHelper.PropertiesEquals(settings1, settings2);
        }
        //------------------------------------------
        public static MdpSettings CreateSettings(EcEniSlave eniSlave)
        {
            // Returns null after the internal-error log when eniSlave is null.
            if (EcResources.Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgMdp.CreateSettings(): eniSlave is null!")) return null;
            var settings = new MdpSettings();
            settings.DownloadSlotCfg = eniSlave.MdpData.DownloadSlotConfiguration;
            return settings;
        }
        //------------------------------------------
        public ModuleEntry FindModuleEntry(string moduleType)
        {
            // Walks module entries in module order and returns the first whose ModuleType matches
            // exactly, using case-sensitive ordinal string comparison; null if none matches.
            return (from module in Modules
                    from moduleEntry in module.ModuleEntries
                    select moduleEntry).FirstOrDefault(moduleEntry => moduleEntry.ModuleType.Equals(moduleType));
        }
        //------------------------------------------
        public ModuleEntry FindModuleEntry(uint moduleIdent)
        {
            // First entry in module order with the given ident, or null. If two entries share an
            // ident, only the first is ever found.
            return (from module in Modules
                    from moduleEntry in module.ModuleEntries
                    select moduleEntry).FirstOrDefault(moduleEntry => moduleEntry.ModuleIdent == moduleIdent);
        }
        //------------------------------------------
        public Slot FindSlot(uint slotNr)
        {
            // Linear search by slot number; returns null when no slot has that Nr.
            return Slots.FirstOrDefault(slot => slot.Nr == slotNr);
        }
        //------------------------------------------
        public ModuleEntry GetAssignedModuleOfSlot(Slot slot)
        {
            // Compares Slot references, so only Slot objects from this instance's Slots match.
            // When several pairs share a slot, the first one wins.
            return (from slotModulePair in SlotModulePairs
                    where slotModulePair.Slot == slot
                    select slotModulePair.ModuleEntry).FirstOrDefault();
        }
        //------------------------------------------
        public string GetCustomModuleNameOfSlot(Slot slot)
        {
            // Returns the name of the first pair for the slot, which may itself be null; returns
            // "" when the slot has no pair.
            foreach (var slotModulePair in SlotModulePairs)
            {
                if (slotModulePair.Slot != slot) continue;
                return slotModulePair.Name;
            }
            return "";
        }
        //------------------------------------------
        public int GetLastUsedSlotIdx()
        {
            // Returns the position in Slots of the last slot that has an assigned module, or -1
            // when none has. For example, four slots with modules on positions 0 and 2 give 2.
            // Each IsModuleAssigned call scans SlotModulePairs, so the cost is slots times pairs.
            int idx = 0;
            int lastUsedSlotIdx = -1;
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
        //------------------------------------------
        public bool ApplySlot(Slot slot, ModuleEntry moduleEntry, bool skipUpdateDependencies = false)
        {
            // Null name leaves the ENI custom name untouched.
            return ApplySlot(slot, moduleEntry, null, skipUpdateDependencies);
        }
        //------------------------------------------
        public bool ApplySlot(Slot slot, ModuleEntry moduleEntry, string name, bool skipUpdateDependencies = false)
        {
            // Null movedAssignments is replaced by a fresh dictionary in the full overload.
            return ApplySlot(slot, moduleEntry, name, null, skipUpdateDependencies);
        }
        //------------------------------------------
        public bool ApplySlot(Slot slot, ModuleEntry moduleEntry, string name, Dictionary<uint, uint> movedAssignments, bool skipUpdateDependencies = false)
        {
            // The slot and module entry are resolved in the ENI data by number and ident; the
            // method fails without changing anything if either is missing.
            var eniSlot = _slave.EniSlave.MdpData.FindSlot(slot.Nr);
            var eniModuleEntry = _slave.EniSlave.MdpData.FindModuleEntry(moduleEntry.ModuleIdent);
            if (eniSlot == null || eniModuleEntry == null) return false;
            // ApplySlotAndMoveSubsequentAssignments fills this dictionary. Its count then selects
            // the notification code below, and the dictionary is passed along in the payload.
            if (movedAssignments == null) movedAssignments = new Dictionary<uint, uint>();
            if (!_slave.EniSlave.MdpData.ApplySlotAndMoveSubsequentAssignments(eniSlot, eniModuleEntry, movedAssignments)) return false;
            // Runs only after a successful apply, so a failed apply never renames the slot.
            if (name != null) _slave.EniSlave.MdpData.SetCustomModuleName(eniSlot, name);
            // After changing the configuration using the MDP class, the update dependencies hasn't been called yet.
            //                 So call it here.
            _slave.EniSlave.Device.UpdateDependencyMode = EcEniDevice.EUpdateDependencyMode.ManualVerify;
            _slave.EniSlave.Device.VerifyUpdateDependencies();
            // Restores automatic dependency updates after the one-off manual verification.
            _slave.EniSlave.Device.UpdateDependencyMode = EcEniDevice.EUpdateDependencyMode.Auto;
            // Checks variable-name uniqueness across every slave of the device, not only this one.
            _slave.EniSlave.Device.VerifyUniqueVariableNames(_slave.EniSlave.Device.Slaves);
            // Trigger notification
            _slave.Device.Notifier.Add((movedAssignments.Count > 0 ? NotificationCode.EOnAssignAndMoveSlot : NotificationCode.EOnAssignSlot), new object[] { slot, _slave, movedAssignments });
            // Returns the result of UpdateSlaveDependencies, so false can be returned even though
            // the ENI data was already changed.
            return _slave.UpdateSlaveDependencies(skipUpdateDependencies);
        }
        //------------------------------------------
        public bool ClearSlot(Slot slot, bool moveSubsequentAssignments = false)
        {
            // Returns false without a notification when the slot number is unknown in the ENI data
            // or the ENI clear fails.
            var eniSlot = _slave.EniSlave.MdpData.FindSlot(slot.Nr);
            if (eniSlot == null) return false;
            var movedAssignments = new Dictionary<uint, uint>();
            if (!_slave.EniSlave.MdpData.ClearSlot(eniSlot, movedAssignments, moveSubsequentAssignments)) return false;
            // Trigger notification
            _slave.Device.Notifier.Add((movedAssignments.Count > 0 ? NotificationCode.EOnClearAndMoveSlot : NotificationCode.EOnClearSlot), new object[] { slot, _slave });
            return _slave.UpdateSlaveDependencies(false);
        }
        //------------------------------------------
        public bool ClearAllSlots(bool skipUpdateDependencies = false)
        {
            // Clears the current list in place, so any caller holding the same list sees it
            // emptied, then pushes the empty list to the ENI data.
            SlotModulePairs.Clear();
            return WriteSlotModulePairs(SlotModulePairs, skipUpdateDependencies);
        }
        //------------------------------------------
        public bool MoveModule(Slot src, Slot dst)
        {
            // The source slot is looked up in the ENI data of src's owner, which can be another
            // slave's configuration. The move itself is performed by this slave's MdpData.
            var eniSlotSrc = src.Parent.Slave.EniSlave.MdpData.FindSlot(src.Nr);
            var eniSlotDst = _slave.EniSlave.MdpData.FindSlot(dst.Nr);
            if (eniSlotSrc == null || eniSlotDst == null) return false;
            if (!_slave.EniSlave.MdpData.MoveModule(eniSlotSrc, eniSlotDst)) return false;
            _slave.Device.Notifier.Add(NotificationCode.EOnMoveModule, new List<Slot> { src, dst });
            // The result of UpdateSlaveDependencies is ignored; once the ENI move succeeds, the
            // method returns true.
            _slave.UpdateSlaveDependencies(false);
            // Records the command with the slave address and both slot numbers for test-script
            // replay; the lambda defers building the argument array.
            EcTestScriptManager.Rec(EcTestScriptManager.EcCmd.EMoveModule, () => new object[] { _slave.Address, src.Nr, dst.Nr });
            return true;
        }
        //------------------------------------------
        public bool CopyModule(Slot src, Slot dst)
        {
            // Same lookup rules as MoveModule: the source comes from src's owner, the target from
            // this slave.
            var eniSlotSrc = src.Parent.Slave.EniSlave.MdpData.FindSlot(src.Nr);
            var eniSlotDst = _slave.EniSlave.MdpData.FindSlot(dst.Nr);
            if (eniSlotSrc == null || eniSlotDst == null) return false;
            if (!_slave.EniSlave.MdpData.CopyModule(eniSlotSrc, eniSlotDst)) return false;
            _slave.Device.Notifier.Add(NotificationCode.EOnCopyModule, new List<Slot> { src, dst });
            _slave.UpdateSlaveDependencies(false);
            EcTestScriptManager.Rec(EcTestScriptManager.EcCmd.ECopyModule, () => new object[] { _slave.Address, src.Nr, dst.Nr });
            return true;
        }
        //------------------------------------------
        public bool IsModuleAllowed(Slot slot, ModuleEntry moduleEntry)
        {
            // Relies on the ENI links set by Create, so both arguments must come from this
            // object's Slots and Modules.
            return _slave.EniSlave.MdpData.IsModuleAllowed(slot.EcSlot, moduleEntry.EcModuleEntry);
        }
        //------------------------------------------
        public void SetCustomModuleName(Slot slot, string name, bool skipUpdateDependencies = false)
        {
            // No-op when the slot has no pair; otherwise the name is changed on the pair and the
            // whole list is written back to the ENI data.
            var slotModulePair = SlotModulePairs.FirstOrDefault(s => s.Slot == slot);
            if (slotModulePair == null) return;
            slotModulePair.Name = name;
            WriteSlotModulePairs(SlotModulePairs, skipUpdateDependencies);
        }
        //------------------------------------------
        public bool UpdateSettings()
        {
            // Pushes DownloadSlotCfg to the ENI data and raises an init-command-table
            // notification. Always returns true, whatever UpdateSlaveDependencies reports.
            _slave.EniSlave.MdpData.SetDownloadSlotConfiguration(Settings.DownloadSlotCfg);
            _slave.Device.Notifier.Add(NotificationCode.EOnInitCmdTabChanged, null);
            _slave.UpdateSlaveDependencies(false);
            return true;
        }
        //------------------------------------------
        public List<EcSlaveCfgVariables.Variable> GetProcessVariables(EcSlaveCfgMdp.Slot slot, bool online)
        {
            if (EcResources.Logger.InternalError.AssertArgument(_slave != null, "GetProcessVariables: Slave is null")) return null;
            // A slot without an assigned module yields an empty list rather than null.
            if (slot.ModuleEntry == null) return new List<EcSlaveCfgVariables.Variable>();
            return EcSlaveCfgMdp.GetProcessVariables(_slave, slot, slot.ModuleEntry, online);
        }
        //------------------------------------------
        static private List<EcSlaveCfgVariables.Variable> GetProcessVariables(EcSlave slave, EcSlaveCfgMdp.Slot slot, EcSlaveCfgMdp.ModuleEntry module, bool online)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "GetProcessVariables: slave is null!")) return null;
            if (EcResources.Logger.InternalError.AssertArgument(slot != null, "GetProcessVariables: slot is null!")) return null;
            if (EcResources.Logger.InternalError.AssertArgument(module != null, "GetProcessVariables: module is null!")) return null;
            var retVariables = new List<EcSlaveCfgVariables.Variable>();
            // The PDO index list comes from the ENI slot and module entry. online selects
            // diagnostic variables built from the slave; otherwise the configured variables are
            // used.
            var pdoIndexList = EcEniSlaveMdp.CreatePdoIndexList(slot.EcSlot, module.EcModuleEntry);
            foreach (var variable in online ? EcSlaveDiagVariables.CreateVariables(slave) : slave.VariablesData.Variables)
            {
                foreach (var pdoIndex in pdoIndexList)
                {
                    // A variable is added once for each matching index, so duplicate indices in
                    // pdoIndexList would add it more than once.
                    if (variable.PdoIndex != pdoIndex) continue;
                    retVariables.Add(variable);
                }
            }
            return retVariables;
        }
        //------------------------------------------
        string GetDefaultModuleName(EcSlaveCfgMdp.Slot slot, EcSlaveCfgMdp.ModuleEntry moduleEntry)
        {
            // Algorithm hack to find the module (e.g. EL3001) by PDO index in the unnamed variable (e.g. Var_1010,...) names function of 
            //             EC-CoreApi. So if the variable have to be changed in the future the module name definition may no longer works. 
            if (string.IsNullOrEmpty(_slave.Name)) return null;
            // Uses the online variable set. Only this slave's variables with a name of exactly
            // four dot-separated parts count, and the second part is returned; for example
            // "a.b.c.d" gives "b".
            var retVariables = GetProcessVariables(_slave, slot, moduleEntry, true);
            if (retVariables == null || retVariables.Count == 0) return null;
            foreach (var variable in retVariables)
            {
                if (variable.Name == null || variable.Slave != _slave) continue;
                var varNameFragments = variable.Name.Split('.');
                if (varNameFragments.Length != 4) continue;
                return varNameFragments[1];
            }
            return null;
        }
        //------------------------------------------
        public void AssignModuleEntries(Dictionary<uint, uint> moduleAssignments)
        {
            // All pairs are removed first, skipping the dependency update. Each dictionary key is
            // treated as a slot number and each value as a module ident.
            ClearAllSlots(true);
            foreach (var keyValuePair in moduleAssignments)
            {
                // An ident of 0 leaves that slot empty.
                if (keyValuePair.Value == 0) continue;
                var slot = FindSlot(keyValuePair.Key);
                var moduleEntry = FindModuleEntry(keyValuePair.Value);
                if (slot != null && moduleEntry != null)
                {
                    var name = GetDefaultModuleName(slot, moduleEntry);
                    // Fallback name when no variable name yields one; slot 3 with ModuleType "X"
                    // gives "Module 3 (X)".
                    if (name == null) name = string.Format("Module {0} ({1})", slot.Nr, moduleEntry.ModuleType);
                    // Dependencies are updated on every assignment, because false is passed for
                    // skipUpdateDependencies.
                    ApplySlot(slot, moduleEntry, name, false);
                }
                else
                {
                    // An unknown slot or ident raises an application notification with the slave
                    // address and the ident, and the loop continues.
                    _slave.Device.AppInstance.Notify(EcCoreCode.EErrNoEsiModuleFoundInCache, _slave.Address, keyValuePair.Value);
                }
            }
        }
        /// <summary>
        /// Static wrapper that returns null after logging when either argument is null; otherwise
        /// it defers to the ENI helper through the stored ENI links.
        /// </summary>
        public static List<uint> CreatePdoIndexList(EcSlaveCfgMdp.Slot slot, EcSlaveCfgMdp.ModuleEntry module)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slot != null, "EcSlaveCfgMdp.CreatePdoIndexList(): slot is null!")) return null;
            if (EcResources.Logger.InternalError.AssertArgument(module != null, "EcSlaveCfgMdp.CreatePdoIndexList(): module is null!")) return null;
            return EcEniSlaveMdp.CreatePdoIndexList(slot.EcSlot, module.EcModuleEntry);
        }
        //------------------------------------------
        public bool WriteSlotModulePairs(List<SlotModule> slotModulePairs, bool skipUpdateDependencies = false)
        {
            // The passed list becomes SlotModulePairs without a copy, before the sync is
            // attempted. It therefore stays in place even when the update returns false.
            SlotModulePairs = slotModulePairs;
            bool isModified;
            // Syncs with the configuration list as source and the ENI pair list as destination.
            // isModified reports whether the ENI side changed.
            if (!EcListHelper.Update(_modifier, new EcSlaveCfgMdp.ItemListSlotModule(SlotModulePairs), new EcEniSlaveMdp.ItemListSlotModule(_slave.EniSlave.MdpData.SlotModulePairs), out isModified)) return false;
            if (isModified)
            {
                // Dependencies are recomputed only when the sync actually changed the ENI data.
                _slave.UpdateSlaveDependencies(skipUpdateDependencies);
            }
            return true;
        }
        //------------------------------------------
        //------------------------------------------
        //------------------------------------------
        public class Slot
        {
            /// <summary>
            /// Excluded from XmlSerializer output, together with the ENI link below and on
            /// ModuleEntry.
            /// </summary>
            [XmlIgnore]
            public EcSlaveCfgMdp Parent { get; set; }
            //------------------------------------------
            internal EcEniSlaveMdp.Slot EcSlot { get; set; }
            //------------------------------------------
            public uint Nr { get; set; }
            public string Name { get; set; }
            public byte[] ImageData { get; set; }
            //------------------------------------------
            public bool IsModuleAssigned
            {
                get
                {
                    // Recomputed on every access from the parent's SlotModulePairs.
                    return ModuleEntry != null;
                }
            }
            //------------------------------------------
            public ModuleEntry ModuleEntry
            {
                get
                {
                    // A slot without Parent, such as a freshly constructed one, always reports no
                    // module.
                    return (Parent != null ? Parent.GetAssignedModuleOfSlot(this) : null);
                }
            }
        }
        //------------------------------------------
        public class Module
        {
            internal EcSlaveCfgMdp Parent { get; set; }
            public string Name { get; set; }
            public byte[] ImageData { get; set; }
            public ReadOnlyCollection<ModuleEntry> ModuleEntries { get; set; }

            public Module()
            {
                // Starts empty so a module created without entries can still be searched by the
                // FindModuleEntry methods.
                ModuleEntries = new List<ModuleEntry>().AsReadOnly();
            }
        }
        //------------------------------------------
        public class ModuleEntry
        {
            [XmlIgnore]
            public EcEniSlaveMdp.ModuleEntry EcModuleEntry { get; set; }
            internal Module Parent { get; set; }
            public string Name { get; set; }
            public uint ModuleIdent { get; set; }
            public string ModuleName { get; set; }
            public string ModuleType { get; set; }
            public string ModuleClass { get; set; }
            public string Description { get; set; }
            public byte[] ImageData { get; set; }
        }
        //------------------------------------------
        public class SlotModule : EcListHelper.IItem
        {
            //------------------------------------------
            public string Name { get; set; }
            public Slot Slot { get; set; }
            public ModuleEntry ModuleEntry { get; set; }
            public List<uint> RelatedOdEntries { get; set; }
            //------------------------------------------
            public string ToListItem()
            {
                // Slot.Nr is formatted in decimal behind the "0x" prefix and the ident in hex;
                // slot 12 with ident 0x1A gives "0x0012-0x0000001A". A missing module entry shows
                // as eight zeros.
                return (string.Format("0x{0:D4}-0x{1:X8}", Slot.Nr, ModuleEntry != null ? ModuleEntry.ModuleIdent : 0));
            }
            //------------------------------------------
            public int ToHashItem()
            {
                // Hashes the concatenation of name, slot number and ident; for example name "A",
                // Nr 1 and ident 23 hash the string "A123". A null or empty name contributes
                // nothing.
                return (""
                        + (string.IsNullOrEmpty(Name) ? "" : Name) 
                        + Slot.Nr
                        + (ModuleEntry != null ? ModuleEntry.ModuleIdent : 0)
                       ).GetHashCode();
            }
        }
        //------------------------------------------
        public class MdpSettings
        {
            /// <summary>
            /// Mirrors MdpData.DownloadSlotConfiguration; it is read by CreateSettings and written
            /// back by UpdateSettings.
            /// </summary>
            public bool DownloadSlotCfg { get; set; }
        }
    }
}
