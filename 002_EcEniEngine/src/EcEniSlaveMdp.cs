/*
 * Builds an editable view of a modular slave's slots and the module entries that can be placed in
 * them, and keeps the slave's configuration in step with edits made through that view. Create
 * builds the Module, ModuleEntry and Slot objects once from the slave's module and slot lists.
 * Read then rebuilds SlotModulePairs from the configured slot–module pairs. The edit methods
 * change the slave's slot list first, then call Update to rewrite the configured pairs from it,
 * and then call the device's UpdateDependencies; SlotModulePairs, and with it Slot.ModuleEntry and
 * IsModuleAssigned, changes only on the next Read. Static Relocate helpers shift PDO, PDO entry
 * and init command indexes by per-slot or per-group offsets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using EcResources;
using Logger = EcResources.Logger;

using System.Xml.Serialization;

namespace EcEniEngine
{
    /// <summary>
    /// The constructor is private, so instances come only from Create, which may return null when
    /// no slave is given.
    /// </summary>
    public class EcEniSlaveMdp
    {
        /// <summary>
        /// The slave whose slot list, module list and configuration every edit and lookup reads or
        /// writes.
        /// </summary>
        public EcEniSlave Slave { get; private set; }
        
        /// <summary>
        /// Filled once by Create from the slave's slot list; empty for slaves without modular
        /// device support.
        /// </summary>
        public ReadOnlyCollection<Slot> Slots { get; set; }
        public ReadOnlyCollection<Module> Modules { get; set; }
        /// <summary>
        /// Replaced as a whole by Read; Update does not touch it, so it reflects the configuration
        /// as of the last Read.
        /// </summary>
        public ReadOnlyCollection<SlotModule> SlotModulePairs { get; set; }
        
        /// <summary>
        /// Copied from the configuration by Read; SetDownloadSlotConfiguration writes the
        /// configuration but not this property.
        /// </summary>
        public bool DownloadSlotConfiguration { get; set; }

        /// <summary>
        /// Adapts a list of slot–module pairs to EcListHelper.IItemList by plain index access and
        /// count.
        /// </summary>
        public class ItemListSlotModule : EcListHelper.IItemList
        {
            private readonly ReadOnlyCollection<SlotModule> _list;

            public ItemListSlotModule(ReadOnlyCollection<SlotModule> list)
            {
                // When the assertion helper returns true, the constructor throws instead of
                // storing the list, so _list is always set on a built object.
                if (Logger.InternalError.AssertListArgument(list, "EcEniSlaveMdp.ItemListSlotModule: list is null!"))
                {
                    throw new ArgumentNullException("list");
                }
                _list = list;
            }

            /// <summary>
            /// No bounds check of its own; an index outside 0..Size()-1 throws from the
            /// ReadOnlyCollection indexer.
            /// </summary>
            public EcListHelper.IItem Get(int idx)
            {
                return _list[idx];
            }

            public Int32 Size()
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// One slot of the slave. It wraps its EcEniMdpSlotEntry and carries the slot number that
        /// FindSlot and the configured pairs match on.
        /// </summary>
        public class Slot
        {
            internal EcEniSlaveMdp Parent { get; set; }

            internal EcEniMdpSlotEntry EcSlot { get; set; }

            public UInt32 Nr { get; set; }
            public String Name { get; set; }

            public Byte[] ImageData { get; set; }

            /// <summary>
            /// Derived from ModuleEntry, so it is only as current as SlotModulePairs from the last
            /// Read.
            /// </summary>
            public Boolean IsModuleAssigned { get { return (ModuleEntry != null); } }
            public ModuleEntry ModuleEntry
            {
                // Looks up this exact Slot object, by reference, in the parent's pairs. A slot
                // without a Parent reports no module.
                get
                {
                    if (Parent == null)
                    {
                        return null;
                    }
                    return Parent.GetAssignedModuleOfSlot(this);
                }
            }
        }

        /// <summary>
        /// A group of module entries taken from one EcEniMdpModuleEntries list of the slave.
        /// </summary>
        public class Module
        {
            internal EcEniSlaveMdp Parent { get; set; }

            public String Name { get; set; }
            public Byte[] ImageData { get; set; }
            public ReadOnlyCollection<ModuleEntry> ModuleEntries { get; set; }

            public Module()
            {
                // Starts as an empty read-only list so ModuleEntries is never null before Create
                // replaces it.
                ModuleEntries = new List<ModuleEntry>().AsReadOnly();
            }
        }

        /// <summary>
        /// XmlRoot lets XmlSerializer write this type. The XmlIgnore members and the internal
        /// Parent are left out, so only the plain text, ident and image fields are serialized.
        /// </summary>
        [XmlRoot(ElementName="EcEniSlaveMdpModuleEntry", Namespace="http://pelnolia.com/de")]
        public class ModuleEntry
        {
            internal Module Parent { get; set; }

            [XmlIgnore]
            public EcEniModuleEntry EcEniModuleEntry { get; set; }

            public String Name { get; set; }
            public UInt32 ModuleIdent { get; set; }
            public String ModuleName { get; set; }
            public String ModuleType { get; set; }
            public String ModuleClass { get; set; }
            public String Description { get; set; }

            public Byte[] ImageData { get; set; }
            public Byte[] ModuleClassImageData { get; set; }

            [XmlIgnore]
            public List<EcEniSlavePdo.Pdo> SafetyParaMapping { get; set; }

            /// <summary>
            /// Starts empty so the list is never null for serializer-built or hand-built entries.
            /// </summary>
            public ModuleEntry()
            {
                SafetyParaMapping = new List<EcEniSlavePdo.Pdo>();
            }
        }

        /// <summary>
        /// One slot paired with its assigned module entry, as built by Read from a configured pair.
        /// </summary>
        public class SlotModule : EcListHelper.IItem
        {
            public EcConfigSlotModulePair EcSlotModulePair { get; set; }

            public String Name { get; set; }
            public Slot Slot { get; set; }
            public ModuleEntry ModuleEntry { get; set; }

            /// <summary>
            /// Object dictionary indexes of the module, already shifted for this slot by
            /// GetRelatedOdEntries.
            /// </summary>
            public List<UInt32> RelatedOdEntries { get; set; }

            /// <summary>
            /// The slot number is printed in decimal, padded to four digits, after a literal "0x",
            /// while the ident is printed in hex. For example, slot 12 with ident 0x1234 gives
            /// "0x0012-0x00001234", and a pair with no entry shows ident 0. Slot must not be null.
            /// </summary>
            public String ToListItem()
            {
                return String.Format("0x{0:D4}-0x{1:X8}", Slot.Nr, (ModuleEntry != null) ? ModuleEntry.ModuleIdent : 0);
            }

            /// <summary>
            /// Joins the name (empty when null), the slot number and the ident as decimal text,
            /// then hashes the string. For example, Name "A", slot 2 and ident 5 hash the text
            /// "A25".
            /// </summary>
            public Int32 ToHashItem()
            {
                return 
                    (
                        "" +
                        ((String.IsNullOrEmpty(Name)) ? "" : Name) +
                        Slot.Nr +
                        ((ModuleEntry != null) ? ModuleEntry.ModuleIdent : 0)
                    ).GetHashCode();
            }
        }

        /// <summary>
        /// All three collections start empty, so callers never see null lists, even for slaves
        /// without modular device support.
        /// </summary>
        private EcEniSlaveMdp(EcEniSlave slave)
        {
            Slave = slave;
            Slots = new List<Slot>().AsReadOnly();
            Modules = new List<Module>().AsReadOnly();
            SlotModulePairs = new List<SlotModule>().AsReadOnly();
        }

        public static EcEniSlaveMdp Create(EcEniSlave slave)
        {
            // A null slave is reported through the assertion helper, and the method returns null
            // instead of throwing.
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveMdp: slave is null!"))
            {
                return null;
            }
            
            EcEniSlaveMdp res = new EcEniSlaveMdp(slave);

            // Slaves without modular device support get the empty object with no modules or slots.
            if (!slave.SlaveConfig.Information.MdpSupported)
            {
                return res;
            }

            // create modules ...
            var mods = new List<Module>();
            // Each module list of the slave becomes one Module, with one ModuleEntry for each
            // entry in that list.
            foreach( EcEniMdpModuleEntries ecModule in slave.MdpModulesList)
            {
                var ecModuleEntries = ecModule;
                var mod = new Module { Parent = res, ImageData = ecModuleEntries.ImageData, Name = ecModuleEntries.Name };

                var modEntries = new List<ModuleEntry>();
                foreach (var ecModuleEntry in ecModuleEntries)
                {
                    // Name, ident, type and class are copied from the entry's module type, and the
                    // source entry is kept for later lookups.
                    var modEntry = new ModuleEntry
                                  {
                                      Parent = mod,

                                      ImageData = ecModuleEntry.ImageData, 
                                      ModuleClassImageData = ecModuleEntry.ModuleClassImageData, 
                                      Name = ecModuleEntry.Name, 
                                      ModuleIdent = ecModuleEntry.ModuleType.ModuleIdent,
                                      ModuleName = ecModuleEntry.ModuleType.Name,
                                      ModuleType = ecModuleEntry.ModuleType.Type, 
                                      ModuleClass = ecModuleEntry.ModuleType.ModuleClass,
                                      Description = ecModuleEntry.Description,

                                      EcEniModuleEntry = ecModuleEntry,
                                      SafetyParaMapping = ecModuleEntry.ModuleType.SafetyParaMapping.Select(ecInfoPdo => EcEniSlavePdo.ConvertPdo(ecInfoPdo)).ToList()
                                  };

                    modEntries.Add(modEntry);
                }
                
                // The read-only list replaces the empty default only after every entry is built.
                mod.ModuleEntries = modEntries.AsReadOnly();
                mods.Add(mod);
            }
            res.Modules = mods.AsReadOnly();

            // create slots ...
            var slots = new List<Slot>();
            // Each slot gets res as Parent so its ModuleEntry lookup works. Pairs are not built
            // here, so every slot reads as unassigned until Read runs.
            foreach (var ecSlot in slave.MdpSlotList)
            {
                var slot = new Slot {  Parent = res, ImageData = ecSlot.ImageData, Nr = ecSlot.SlotNr, Name = ecSlot.SlotName, EcSlot = ecSlot};

                slots.Add(slot);
            }

            res.Slots = slots.AsReadOnly();

            return res;
        }

        /// <summary>
        /// Rebuilds SlotModulePairs in the order of the configured pairs. A pair whose slot number
        /// matches no Slot, or whose ident matches no ModuleEntry, is dropped without notice.
        /// </summary>
        public void Read()
        {
            var modSlotPair = new List<SlotModule>();

            // Built once and shared by every pair's lookup of index offsets.
            List<EcConfigSlotModulePairList.SlotToIndex> slotToIndexList = Slave.SlaveConfig.Settings.SlotModulePairs.CreateSlotToIndexList();

            foreach (EcConfigSlotModulePair ecSlotModulePair in Slave.SlaveConfig.Settings.SlotModulePairs)
            {
                Slot slot = FindSlot(ecSlotModulePair.UsedSlotNumber);
                if (slot == null)
                {
                    continue;
                }

                // Matches the first entry with this ident across all modules, so a later entry
                // with the same ident is never chosen.
                ModuleEntry modEntry = FindModuleEntry(ecSlotModulePair.Module.ModuleIdent);
                if (modEntry == null)
                {
                    continue;
                }

                List<UInt32> relatedOdEntries = GetRelatedOdEntries(slotToIndexList, ecSlotModulePair, slot.Nr);

                modSlotPair.Add(
                    new SlotModule
                            {
                                EcSlotModulePair = ecSlotModulePair,
                                Slot = slot,
                                ModuleEntry = modEntry,
                                Name = ecSlotModulePair.CustomModuleName,
                                RelatedOdEntries = relatedOdEntries,
                            });
            }

            SlotModulePairs = modSlotPair.AsReadOnly();

            // Refreshes the cached flag from the configuration, after the pairs have been rebuilt.
            DownloadSlotConfiguration = Slave.SlaveConfig.Information.Slots.DownloadModuleIdentList;
        }

        /// <summary>
        /// For each object in the pair's module profile, finds the slot's offset entry for the
        /// object's relocation base and adds the offset to the object index. For example, object
        /// 0x6000 with offset 0x10 gives 0x6010. Objects with no matching offset entry are left
        /// out.
        /// </summary>
        private List<UInt32> GetRelatedOdEntries(List<EcConfigSlotModulePairList.SlotToIndex> slotToIndexList, EcConfigSlotModulePair slotModulePair, uint slotNr)
        {
            var odEntries = new List<UInt32>();

            // check if this module has an OD ...
            EcInfoProfile profile = slotModulePair.Data.OrgData.Profile;
            if (profile == null || profile.ObjectDictionary == null)
            {
                // A module without a profile or object dictionary yields an empty list rather than
                // null.
                return odEntries;
            }

            // go through the module's OD ...
            var objEntries = profile.ObjectDictionary.Objects.ToList();
            foreach (KeyValuePair<uint, EcInfoOdObject> kvp in objEntries)
            {
                // DependOnSlot selects the Slot base; every other object, including one that
                // depends on neither, is looked up with the SlotGroup base.
                EcConfigSlotModulePairList.SlotToIndex slotIdxInfo = slotToIndexList.FirstOrDefault(m => m.SlotNr == slotNr && m.DependOn == ((kvp.Value.DependOnSlot) ? EcConfigSlotModulePairList.ERelocationBase.Slot : EcConfigSlotModulePairList.ERelocationBase.SlotGroup));
                if(slotIdxInfo == null)
                {
                    continue;
                }

                UInt32 odEntry = kvp.Value.Index + slotIdxInfo.Increment;

                odEntries.Add(odEntry);
            }
            
            return odEntries;
        }

        /// <summary>
        /// Linear scan over all modules and their entries, returning the first entry whose module
        /// type ident matches, or null. It needs EcEniModuleEntry to be set, which Create always
        /// does.
        /// </summary>
        public ModuleEntry FindModuleEntry(UInt32 moduleIdent)
        {
            foreach (var mod in Modules)
            {
                foreach (ModuleEntry modEntry in mod.ModuleEntries)
                {
                    if (modEntry.EcEniModuleEntry.ModuleType.ModuleIdent != moduleIdent)
                    {
                        continue;
                    }

                    return modEntry;
                }
            }

            return null;
        }

        /// <summary>
        /// Same scan keyed on the module type string. String.Equals(String) compares ordinally and
        /// is case-sensitive, and a null argument simply matches nothing.
        /// </summary>
        public ModuleEntry FindModuleEntry(String moduleType)
        {
            foreach (var mod in Modules)
            {
                foreach (ModuleEntry modEntry in mod.ModuleEntries)
                {
                    if (!modEntry.EcEniModuleEntry.ModuleType.Type.Equals(moduleType))
                    {
                        continue;
                    }

                    return modEntry;
                }
            }

            return null;
        }


        /// <summary>
        /// Returns the first slot with this number, or null when none has it.
        /// </summary>
        public Slot FindSlot(UInt32 slotNr)
        {
            return Slots.FirstOrDefault(slot => slot.Nr == slotNr);
        }

        /// <summary>
        /// Compares Slot objects by reference against the pairs from the last Read; null when the
        /// slot is unpaired.
        /// </summary>
        public ModuleEntry GetAssignedModuleOfSlot(Slot slot)
        {
            foreach (SlotModule sm in SlotModulePairs)
            {
                if (sm.Slot != slot)
                {
                    continue;
                }

                return sm.ModuleEntry;
            }

            return null;
        }

        /// <summary>
        /// Returns "" for an unpaired slot, but returns the pair's Name, which comes from
        /// CustomModuleName, as it stands for a paired one.
        /// </summary>
        public String GetCustomModuleNameOfSlot(Slot slot)
        {
            foreach (SlotModule sm in SlotModulePairs)
            {
                if (sm.Slot != slot)
                {
                    continue;
                }

                return sm.Name;
            }

            return "";
        }

        /// <summary>
        /// Returns the zero-based position in Slots, not the slot number, of the last slot with a
        /// module, or -1 when none has one. For example, four slots with modules at positions 0 and
        /// 2 give 2.
        /// </summary>
        public int GetLastUsedSlotIdx()
        {
            int curSlotIdx = 0;
            int lastUsedSlot = -1;

            foreach (Slot slot in Slots)
            {
                if (slot.IsModuleAssigned)
                {
                    lastUsedSlot = curSlotIdx;
                }

                curSlotIdx++;
            }

            return lastUsedSlot;
        }

        /// <summary>
        /// Delegates to the slot list's AssignSlot with no name, passing whether the slot currently
        /// holds a module as the fourth argument. movedAssignments is handed through unchanged.
        /// </summary>
        public Boolean ApplySlotAndMoveSubsequentAssignments(Slot slot, ModuleEntry moduleEntry, Dictionary<UInt32, UInt32> movedAssignments = null)
        {
            // On failure it returns false before Update, so this method leaves the configured
            // pairs as they were.
            if (!Slave.MdpSlotList.AssignSlot(slot.EcSlot.SlotNr, moduleEntry.EcEniModuleEntry, null, slot.IsModuleAssigned, movedAssignments))
            {
                return false;
            }

            // Update must run first so that the configured pairs match the slot list before the
            // device recomputes its dependencies.
            Update();
            Slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Like ApplySlotAndMoveSubsequentAssignments but with a custom name, false as the fourth
        /// argument and no moved-assignment map.
        /// </summary>
        public Boolean ApplySlot(Slot slot, ModuleEntry moduleEntry, String name)
        {
            if (!Slave.MdpSlotList.AssignSlot(slot.EcSlot.SlotNr, moduleEntry.EcEniModuleEntry, name, false, null))
            {
                return false;
            }

            Update();
            Slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Clears the slot in the slave's slot list, optionally moving later assignments, then
        /// rewrites the configured pairs and dependencies. Nothing is updated on failure.
        /// </summary>
        public Boolean ClearSlot(Slot slot, Dictionary<UInt32, UInt32> movedAssignments = null, Boolean moveSubsequentAssignments = false)
        {
            if (!Slave.MdpSlotList.ClearSlot(slot.EcSlot.SlotNr, moveSubsequentAssignments, movedAssignments))
            {
                return false;
            }

            Update();
            Slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Both checks use IsModuleAssigned, so they reflect SlotModulePairs from the last Read.
        /// The moved-assignment map is local and discarded after the call.
        /// </summary>
        public Boolean MoveModule(Slot src, Slot dst)
        {
            if( !src.IsModuleAssigned )
            {
                return false;
            }

            if( dst.IsModuleAssigned )
            {
                return false;
            }

            var movedAssignments = new Dictionary<UInt32, UInt32>();

            if( !Slave.MdpSlotList.MoveModule(src.EcSlot, dst.EcSlot, movedAssignments) )
            {
                return false;
            }

            Update();
            Slave.Device.UpdateDependencies();
            
            return true;
        }

        /// <summary>
        /// Assigns the source's module to dst, rewrites the configured pairs, and then copies the
        /// source slot's custom name and init commands onto dst.
        /// </summary>
        public Boolean CopyModule(Slot src, Slot dst)
        {
            if (!src.IsModuleAssigned)
            {
                return false;
            }

            // Finds the entry by ident again, which yields the first entry with that ident and not
            // necessarily src's own entry object.
            ModuleEntry srcModuleEntry = FindModuleEntry(src.ModuleEntry.EcEniModuleEntry.ModuleType.ModuleIdent);
            if( srcModuleEntry == null )
            {
                return false;
            }

            var movedAssignments = new Dictionary<UInt32, UInt32>();

            if (!Slave.MdpSlotList.AssignSlot(dst.Nr, srcModuleEntry.EcEniModuleEntry, null, true, movedAssignments))
            {
                return false;
            }

            // CopyAssignment reads the configured pairs and offsets, so Update has to rewrite them
            // from the slot list before it runs.
            Update();

            // copy the assignment ...
            CopyAssignment(src, dst);

            Slave.Device.UpdateDependencies();
            
            return true;
        }

        /// <summary>
        /// Copies the custom name unless an assigned slot already uses it. For each configured pair
        /// on the source slot, it also copies the non-fixed CoE init commands whose index equals an
        /// object of the pair's profile, shifting each index from the source offset to the
        /// destination offset.
        /// </summary>
        private void CopyAssignment(Slot src, Slot dst)
        {
            // copy the module name ...
            String customName = src.Parent.Slave.MdpData.GetCustomModuleNameOfSlot(src);
            if (!String.IsNullOrEmpty(customName))
            {
                // make sure there is no slot containing the new custom name ...
                if (!Slots.Where(slot => slot.IsModuleAssigned).Any(slot => GetCustomModuleNameOfSlot(slot).Equals(customName)))
                {
                    // set custom name ...
                    SetCustomModuleName(dst, customName);
                }
            }

            // When src and dst share a parent, these are the same list, and both offset lists are
            // built from it.
            EcConfigSlotModulePairList srcModList = src.Parent.Slave.SlaveConfig.Settings.SlotModulePairs;
            EcConfigSlotModulePairList dstModList = dst.Parent.Slave.SlaveConfig.Settings.SlotModulePairs;
            
            List<EcConfigSlotModulePairList.SlotToIndex> srcSlotToIndexList = srcModList.CreateSlotToIndexList();
            List<EcConfigSlotModulePairList.SlotToIndex> dstSlotToIndexList = dstModList.CreateSlotToIndexList();

            foreach (EcConfigSlotModulePair srcSlotModPair in srcModList)
            {
                if (srcSlotModPair.UsedSlotNumber != src.Nr)
                {
                    continue;
                }

                EcInfoProfile srcProfile = srcSlotModPair.Data.Profile;
                // A missing profile ends the whole copy with return, not just this pair.
                if (srcProfile == null || srcProfile.ObjectDictionary == null)
                {
                    return;
                }

                var objEntries = srcProfile.ObjectDictionary.Objects.ToList();
                foreach (KeyValuePair<uint, EcInfoOdObject> kvp in objEntries)
                {
                    // Offsets are looked up with the same relocation base rule as
                    // GetRelatedOdEntries; an object is skipped when either slot lacks an offset.
                    EcConfigSlotModulePairList.SlotToIndex srcSlotIdxInfo = srcSlotToIndexList.FirstOrDefault(m => m.SlotNr == src.Nr && m.DependOn == ((kvp.Value.DependOnSlot) ? EcConfigSlotModulePairList.ERelocationBase.Slot : EcConfigSlotModulePairList.ERelocationBase.SlotGroup));
                    EcConfigSlotModulePairList.SlotToIndex dstSlotIdxInfo = dstSlotToIndexList.FirstOrDefault(m => m.SlotNr == dst.Nr && m.DependOn == ((kvp.Value.DependOnSlot) ? EcConfigSlotModulePairList.ERelocationBase.Slot : EcConfigSlotModulePairList.ERelocationBase.SlotGroup));
                    if (srcSlotIdxInfo == null || dstSlotIdxInfo == null)
                    {
                        continue;
                    }

                    // ToArray takes a snapshot, so commands added at the end of this loop to the
                    // same collection are not enumerated again.
                    foreach (EcInfoCoEInitCommand srcInitCmd in src.Parent.Slave.SlaveConfig.Information.Mailbox.CoE.CoEInitCommands.ToArray())
                    {
                        if( srcInitCmd.Fixed )
                        {
                            continue;
                        }

                        if (srcInitCmd.Index != kvp.Value.Index)
                        {
                            continue;
                        }

                        var dstInitCmd = new EcInfoCoEInitCommand
                                                {
                                                    Index = srcInitCmd.Index,
                                                    SubIndex = srcInitCmd.SubIndex,
                                                    Data = srcInitCmd.Data,
                                                    Comment = srcInitCmd.Comment,
                                                    CompleteAccess = srcInitCmd.CompleteAccess
                                                };

                        // Transitions are added one at a time to the new command's own Transition
                        // collection.
                        foreach (EcTransitionType srcTransitCmd in srcInitCmd.Transition)
                        {
                            dstInitCmd.Transition.Add(srcTransitCmd);
                        }

                        // Removes the source offset and adds the destination offset. For example,
                        // with offsets 0x10 and 0x30, index 0x8010 becomes 0x8030.
                        dstInitCmd.Index -= srcSlotIdxInfo.Increment;
                        dstInitCmd.Index += dstSlotIdxInfo.Increment;

                        dst.Parent.Slave.SlaveConfig.Information.Mailbox.CoE.CoEInitCommands.Add(dstInitCmd);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the slot entry's ModuleAllowed using the entry's module type; both
        /// arguments must be non-null.
        /// </summary>
        public bool IsModuleAllowed(Slot slot, ModuleEntry moduleEntry)
        {
            return slot.EcSlot.ModuleAllowed(moduleEntry.EcEniModuleEntry.ModuleType);
        }

        /// <summary>
        /// Renames only the first used slot entry with this number. If none matches, nothing is
        /// renamed, but Update and UpdateDependencies still run.
        /// </summary>
        public void SetCustomModuleName(Slot slot, String name)
        {
            foreach (EcEniMdpSlotEntry ecSlot in Slave.MdpSlotList)
            {
                if (!ecSlot.SlotUsed)
                {
                    continue;
                }

                if (ecSlot.SlotNr != slot.Nr)
                {
                    continue;
                }

                ecSlot.SlotData.Name = name;
                break;
            }

            Update();
            Slave.Device.UpdateDependencies();
        }

        /// <summary>
        /// Writes the configuration flag directly and skips Update; the DownloadSlotConfiguration
        /// property picks the value up on the next Read.
        /// </summary>
        public void SetDownloadSlotConfiguration(Boolean value)
        {
            Slave.SlaveConfig.Information.Slots.DownloadModuleIdentList = value;
            Slave.Device.UpdateDependencies();
        }

        /// <summary>
        /// Rebuilds the configured pairs from the slot list, lets the modular device configuration
        /// update, then hands the pairs and module list back to the slot list.
        /// </summary>
        private void Update()
        {
            // Cleared first so the configured list is rebuilt from scratch by GetSlotModulePairs.
            Slave.SlaveConfig.Settings.SlotModulePairs.Clear();

            Slave.MdpSlotList.GetSlotModulePairs(Slave.SlaveConfig.Settings.SlotModulePairs);

            // The modular device configuration is updated only when the slave has one.
            if (Slave.SlaveConfig != null && Slave.SlaveConfig.Dependency.ModularDeviceConfig != null)
            {
                Slave.SlaveConfig.Dependency.ModularDeviceConfig.Update();
            }
            
            Slave.MdpSlotList.SetSlotModulePairs(Slave.SlaveConfig.Settings.SlotModulePairs, Slave.MdpModulesList);
        }

        /// <summary>
        /// Collects the relocated indexes of the module's Rx PDOs, then its Tx PDOs, for this slot.
        /// It returns null when the slot or module is missing.
        /// </summary>
        public static List<uint> CreatePdoIndexList(Slot slot, ModuleEntry module)
        {
            if (Logger.InternalError.Assert(slot != null, "EcEniSlaveMdp.CreatePdoIndexList: slot is null!"))
            {
                return null;
            }

            if (Logger.InternalError.Assert(module != null && module.EcEniModuleEntry != null, "EcEniSlaveMdp.CreatePdoIndexList: module is null!"))
            {
                return null;
            }

            var pdoIndexes = new List<uint>();

            var allLists = new List<List<EcInfoPdo>>();
            allLists.Add(module.EcEniModuleEntry.ModuleType.RxPdo);
            allLists.Add(module.EcEniModuleEntry.ModuleType.TxPdo);

            foreach( var list in allLists )
            {
                foreach( EcInfoPdo pdo in list )
                {
                    var relPdoIndex = RelocatePdoIndex(slot, pdo);
                    // A relocated index of 0 is treated as nothing to add.
                    if( relPdoIndex == 0 ) { continue; }

                    pdoIndexes.Add(relPdoIndex);
                }
            }

            return pdoIndexes;
        }

        /// <summary>
        /// Finds the PDO among the Rx and then the Tx PDOs, and then the entry whose Index matches.
        /// It returns 0 when an argument is missing or nothing matches, so 0 also signals failure.
        /// </summary>
        public static uint RelocatePdoEntryIndex(Slot slot, ModuleEntry module, uint pdoIndex, uint pdoEntryIndex)
        {
            if (Logger.InternalError.AssertArgument(slot != null, "EcEniSlaveMdp:RelocatePdoEntryIndex(): slot is null!"))
            {
                return 0;
            }

            if (Logger.InternalError.AssertArgument(module != null && module.EcEniModuleEntry != null, "EcEniSlaveMdp:RelocatePdoEntryIndex(): module is null!"))
            {
                return 0;
            }

            var allPdoEntries = new List<EcInfoPdo>();
            allPdoEntries.AddRange(module.EcEniModuleEntry.ModuleType.RxPdo);
            allPdoEntries.AddRange(module.EcEniModuleEntry.ModuleType.TxPdo);

            EcInfoPdo pdo = allPdoEntries.FirstOrDefault(p => p.Index == pdoIndex);
            if (pdo == null)
            {
                return 0;
            }

            EcInfoPdoEntry pdoEntry = pdo.PdoEntries.FirstOrDefault(p => p.Index == pdoEntryIndex);
            if (pdoEntry == null)
            {
                return 0;
            }

            return RelocatePdoEntryIndex(slot, module, pdoEntry);
        }

        /// <summary>
        /// Slot numbers count from 1, so slot 1 gets no shift. For example, entry 0x7000 depending
        /// on the slot, in slot 3 with SlotIndexIncrement 0x10, gives 0x7000 + 2*0x10 = 0x7020. The
        /// group number is used as is, and slot dependence wins when both flags are set.
        /// </summary>
        internal static uint RelocatePdoEntryIndex(Slot slot, ModuleEntry module, EcInfoPdoEntry pdoEntry)
        {
            uint slotNumberBase0 = slot.EcSlot.SlotNr - 1;
            uint groupNumber = slot.EcSlot.Slot.SlotGroup;

            if (pdoEntry.DependOnSlot)
            {
                return (pdoEntry.Index + (slotNumberBase0 * slot.EcSlot.Slot.SlotIndexIncrement));
            }

            if (pdoEntry.DependOnSlotGroup)
            {
                return (pdoEntry.Index + (groupNumber * slot.EcSlot.Slot.SlotGroupIndexIncrement));
            }

            return pdoEntry.Index;
        }

        /// <summary>
        /// Finds the PDO by index among the module's Rx and then Tx PDOs and relocates it. It
        /// returns 0 when an argument is missing or the PDO is absent.
        /// </summary>
        public static uint RelocatePdoIndex(Slot slot, ModuleEntry module, uint pdoIndex)
        {
            if (Logger.InternalError.AssertArgument(slot != null, "EcEniSlaveMdp:RelocatePdoIndex(): slot is null!"))
            {
                return 0;
            }

            if (Logger.InternalError.AssertArgument(module != null && module.EcEniModuleEntry != null, "EcEniSlaveMdp:RelocatePdoIndex(): module is null!"))
            {
                return 0;
            }

            var allPdoEntries = new List<EcInfoPdo>();
            allPdoEntries.AddRange(module.EcEniModuleEntry.ModuleType.RxPdo);
            allPdoEntries.AddRange(module.EcEniModuleEntry.ModuleType.TxPdo);

            EcInfoPdo pdo = allPdoEntries.FirstOrDefault(p => p.Index == pdoIndex);
            if (pdo == null)
            {
                return 0;
            }

            return RelocatePdoIndex(slot, pdo);
        }

        /// <summary>
        /// Same rule as for PDO entries but with the PDO increments. For example, PDO 0x1A00 in
        /// slot 2 with SlotPdoIncrement 1 gives 0x1A01.
        /// </summary>
        internal static uint RelocatePdoIndex(Slot slot, EcInfoPdo pdo)
        {
            uint slotNumberBase0 = slot.EcSlot.SlotNr - 1;
            uint groupNumber = slot.EcSlot.Slot.SlotGroup;
            
            if (pdo.DependOnSlot)
            {
                return (pdo.Index + (slotNumberBase0 * slot.EcSlot.Slot.SlotPdoIncrement));
            }

            if (pdo.DependOnSlotGroup)
            {
                return (pdo.Index + (groupNumber * slot.EcSlot.Slot.SlotGroupPdoIncrement));
            }

            return pdo.Index;
        }

        /// <summary>
        /// Finds the module type's CoE init command by index and relocates it. It returns 0 when an
        /// argument is missing or the command is absent.
        /// </summary>
        public static uint RelocateInitCmdIndex(Slot slot, ModuleEntry module, uint initCmdIndex)
        {
            if (Logger.InternalError.AssertArgument(slot != null, "EcEniSlaveMdp:RelocateInitCmdIndex(): slot is null!"))
            {
                return 0;
            }

            if (Logger.InternalError.AssertArgument(module != null && module.EcEniModuleEntry != null, "EcEniSlaveMdp:RelocateInitCmdIndex(): module is null!"))
            {
                return 0;
            }

            EcInfoCoEInitCommand initCmd = module.EcEniModuleEntry.ModuleType.CoEInitCommands.FirstOrDefault(p => p.Index == initCmdIndex);
            if (initCmd == null)
            {
                return 0;
            }

            return RelocateInitCmdIndex(slot, initCmd);
        }

        /// <summary>
        /// Uses the index increments, the same as for PDO entries, with zero-based slot numbers and
        /// group numbers used as is.
        /// </summary>
        internal static uint RelocateInitCmdIndex(Slot slot, EcInfoCoEInitCommand cmd)
        {
            uint slotNumberBase0 = slot.EcSlot.SlotNr - 1;
            uint groupNumber = slot.EcSlot.Slot.SlotGroup;

            if (cmd.DependOnSlot)
            {
                return (cmd.Index + (slotNumberBase0 * slot.EcSlot.Slot.SlotIndexIncrement));
            }

            if (cmd.DependOnSlotGroup)
            {
                return (cmd.Index + (groupNumber * slot.EcSlot.Slot.SlotGroupIndexIncrement));
            }

            return cmd.Index;
        }

        /// <summary>
        /// Returns the slot number of the first pair whose input or output PDOs hold a PDO with
        /// this index that depends on the slot or slot group. Null entries and non-relocatable PDOs
        /// are skipped, and null is returned when nothing matches.
        /// </summary>
        public Nullable<uint> GetSlotNumberForPdoIndex(uint pdoIndex, bool isInput)
        {
            foreach( SlotModule slotModule in SlotModulePairs )
            {
                List<EcInfoPdo> pdos = (( isInput ) ? slotModule.EcSlotModulePair.Data.InputPdos : slotModule.EcSlotModulePair.Data.OutputPdos);
                foreach( EcInfoPdo pdo in pdos )
                {
                    if( pdo == null ) { continue; }
                    if( pdoIndex != pdo.Index) { continue; }
                    if( !pdo.DependOnSlot && !pdo.DependOnSlotGroup ) { continue; }

                    return slotModule.EcSlotModulePair.UsedSlotNumber;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the slot number of the first pair whose profile holds this object index as a
        /// slot- or group-dependent object; null otherwise.
        /// </summary>
        public Nullable<uint> GetSlotNumberForCoeIndex(uint coeObjectIndex)
        {
            foreach( SlotModule slotModule in SlotModulePairs )
            {
                EcInfoProfile modProfile = slotModule.EcSlotModulePair.Data.Profile;
                if (modProfile == null || modProfile.ObjectDictionary == null || modProfile.ObjectDictionary.Objects == null)
                {
                    continue;
                }

                if (!modProfile.ObjectDictionary.Objects.ContainsKey(coeObjectIndex))
                {
                    continue;
                }

                EcInfoOdObject modProfileObject = modProfile.ObjectDictionary.Objects[coeObjectIndex];
                if (!modProfileObject.DependOnSlot && !modProfileObject.DependOnSlotGroup)
                {
                    continue;
                }

                return slotModule.EcSlotModulePair.UsedSlotNumber;
            }
            return null;
        }

        /// <summary>
        /// Finds the PDO in the slave-level input or output PDOs, and returns null unless it
        /// depends on the slot or slot group and slot information exists.
        /// </summary>
        public Nullable<uint> GetPdoIndexIncrement(uint pdoIndex, ushort slotNb, bool isInput)
        {
            EcConfigSlave slave = Slave.SlaveConfig;

            EcInfoPdo pdo = (isInput ? slave.Settings.InputPdos : slave.Settings.OutputPdos).FirstOrDefault(p => p.Index == pdoIndex);
            if (pdo == null)
            {
                return null;
            }

            if ((!pdo.DependOnSlot && !pdo.DependOnSlotGroup) ||
                slave.Information == null ||
                slave.Information.Slots == null)
            {
                return null;
            }

            // default!
            uint incr = slave.Information.Slots.SlotPdoIncrement;

            uint slotIndex = 1;
            // Each slot definition covers MaxInstances consecutive slot numbers starting at 1.
            // With MaxInstances 4 and then 8, slotNb 4 falls in the first definition (1+4 > 4),
            // and slotNb 6 falls in the second (5+8 > 6).
            foreach (EcInfoSlot nSlot in slave.Information.Slots)
            {
                if (slotIndex + nSlot.MaxInstances <= slotNb)
                {
                    slotIndex += nSlot.MaxInstances;
                    continue;
                }
                if( pdo.DependOnSlot )
                {
                    incr = nSlot.SlotPdoIncrement;
                }
                else if( pdo.DependOnSlotGroup )
                {
                    incr = nSlot.SlotGroupPdoIncrement;
                }
                break;
            }

            return incr;
        }

        /// <summary>
        /// Returns the increment for a slot- or group-dependent object in the slave's object
        /// dictionary, or null when any part of the configuration is missing or the object is not
        /// relocatable.
        /// </summary>
        public Nullable<uint> GetCoeIndexIncrement(uint coeIndex, ushort slotNb)
        {
            EcConfigSlave slave = Slave.SlaveConfig;

            if (slave == null || slave.Settings == null || slave.Settings.Profile == null || slave.Information == null || slave.Information.Slots == null)
            {
                return null;
            }

            EcInfoOd od = slave.Settings.Profile.ObjectDictionary;
            if (od == null)
            {
                return null;
            }

            if (!od.Objects.ContainsKey(coeIndex))
            {
                return null;
            }

            EcInfoOdObject obj = od.Objects[coeIndex];
            bool slotDependent = obj.DependOnSlot;
            bool groupDependent = obj.DependOnSlotGroup;
            if( !slotDependent && !groupDependent )
            {
                return null;
            }

            // default ...
            uint incr = (slotDependent) ? slave.Information.Slots.SlotIndexIncrement : slave.Information.Slots.SlotGroupIndexIncrement;

            var pdos = new List<EcInfoPdo>();
            foreach (EcConfigSlotModulePair slotModulePair in slave.Settings.SlotModulePairs)
            {
                pdos.AddRange(slotModulePair.Data.InputPdos);
                pdos.AddRange(slotModulePair.Data.OutputPdos);
            }

            // When the index equals a PDO index of any configured pair, the PDO increments are
            // used instead of the index increments.
            bool isPdoIndex = pdos.Any(p => p.Index == coeIndex);

            uint slotIndex = 1;
            // Uses the same walk over slot definitions as GetPdoIndexIncrement to find the
            // definition that covers slotNb.
            foreach (EcInfoSlot nSlot in slave.Information.Slots)
            {
                if (slotIndex + nSlot.MaxInstances <= slotNb)
                {
                    slotIndex += nSlot.MaxInstances;
                    continue;
                }

                if (slotDependent)
                {
                    incr = (isPdoIndex) ? nSlot.SlotPdoIncrement : nSlot.SlotIndexIncrement;
                }
                else
                {
                    incr = (isPdoIndex) ? nSlot.SlotGroupPdoIncrement : nSlot.SlotGroupIndexIncrement;
                }
                break;
            }

            return incr;
        }

        /// <summary>
        /// Copies the modular device configuration's CoE init commands into InitCmd objects.
        /// ModularDeviceConfig is dereferenced directly here, so it must be present.
        /// </summary>
        public List<EcEniSlaveCoe.InitCmd> GetModuleDefaultInitCommands()
        {
            EcConfigSlave slave = Slave.SlaveConfig;

            var initCmds = new List<EcEniSlaveCoe.InitCmd>();

            foreach (EcInfoCoEInitCommand ecInitCmd in slave.Dependency.ModularDeviceConfig.CoEInitCommands)
            {
                var initCmd = new EcEniSlaveCoe.InitCmd
                {
                    Index = ecInitCmd.Index, 
                    SubIndex = ecInitCmd.SubIndex, 
                    Data = ecInitCmd.Data, 
                    Fixed = ecInitCmd.Fixed, 
                    CompleteAccess = ecInitCmd.CompleteAccess, 
                    Comment = ecInitCmd.Comment, 
                    Ccs = ecInitCmd.Ccs
                };

                foreach (EcTransitionType trans in ecInitCmd.Transition)
                {
                    // The enum cast keeps the numeric value of each transition.
                    initCmd.Transition.Add((EcEniSlaveInitCmd.ETransition)trans);
                }

                initCmds.Add(initCmd);
            }

            return initCmds;
        }
    }
}
