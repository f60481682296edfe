/*
 * Keeps one ordered entry per possible module slot of an EtherCAT slave and manages which module
 * is assigned to each slot. The constructor builds the entries from the slave's slot information,
 * numbered consecutively from 1. Later calls assign, clear or move modules between entries. Every
 * change that touches a stored assignment is mirrored in the slave's SlotModulePairs settings. An
 * optional dictionary records each old-to-new slot number move. GetSlotModulePairs and
 * SetSlotModulePairs convert the assignments to and from a list of slot/module pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcResources.Logger;

namespace EcEniEngine
{
    public class EcEniMdpSlotList
        : List<EcEniMdpSlotEntry>
    {
        #region Datenmember...
        /// <summary>
        /// Owning slave; its SlaveConfig supplies the slot definitions and the SlotModulePairs
        /// settings that assignment changes are mirrored into.
        /// </summary>
        private readonly EcEniSlave _slave;
        #endregion

        #region ctor's...
        public EcEniMdpSlotList( EcEniSlave slave )
        {
            // When the check fails, the constructor returns early, leaving _slave unset and the
            // list empty.
            if (InternalError.AssertArgument(slave != null, "EcEniMdpSlotList: slave is null"))
                return;
            _slave = slave;

            // Create Slots...
            CreateSlots( _slave.SlaveConfig.Information.Slots );
        }
        #endregion

        #region operations...
        private void AddSlot( EcEniMdpSlotEntry slot )
        {
            base.Add(slot);
        }

        private void CreateSlots(EcInfoSlotList slotList)
        {
            // A null or empty slot list leaves the list without entries.
            if (InternalError.AssertArgument(slotList != null && slotList.Count > 0, null))
                return;

            // Each info slot contributes MaxInstances entries, numbered on across slots: info
            // slots with 2 and 3 instances yield slot numbers 1-2 and 3-5.
            uint slotNr = 1;
            foreach (var infoSlot in slotList)
                for (uint instNum = 0; instNum < infoSlot.MaxInstances; instNum++)
                    AddSlot( new EcEniMdpSlotEntry(_slave, slotNr++, infoSlot) );
        }

        /// <summary>
        /// Without moving, this only delegates to AssignSlotInt. With moving, assigned entries at
        /// and after slotNr are first pushed one slot up so the target slot becomes free.
        /// </summary>
        public bool AssignSlot( uint slotNr, EcEniModuleEntry moduleEntry, string name, bool moveSubsequentAssignments = false, Dictionary<uint, uint> movedAssignments = null )
        {
            if (moveSubsequentAssignments)
            {
                // Walks from the end downward so an entry is moved before the one below it lands
                // on its place. Example with Count 5 and slotNr 2: data moves from index 3 to 4, 2
                // to 3, then 1 to 2, leaving index 1 (slot 2) empty.
                for (int i = Count - 1; i > slotNr - 1; i--)
                {
                    if (this[i-1].SlotData != null)
                    {
                        // Keeps the stored slot/module pair in step with the in-memory move.
                        _slave.SlaveConfig.Settings.SlotModulePairs.MoveAssignment(this[i - 1].SlotNr, this[i].SlotNr);
                        if(movedAssignments != null)
                        {
                            if(this[i - 1].SlotData != null)
                                movedAssignments[this[i - 1].SlotNr] = this[i].SlotNr;
                        }

                        this[i].SlotData = this[i - 1].SlotData;
                        this[i - 1].SlotData = null;
                    }
                }

                return AssignSlotInt(slotNr, moduleEntry, name);
            }
            else
                return AssignSlotInt(slotNr, moduleEntry, name);
        }

        private bool AssignSlotInt(uint slotNr, EcEniModuleEntry moduleEntry, string name)
        {
            // Slot numbers are 1-based, so 0 and anything above Count are rejected, as is a
            // missing module.
            if (slotNr < 1 || slotNr > this.Count || moduleEntry == null)
                return false;

            string newModuleName;
            int idx = 0;
            // Tries "Module N" with N starting at the used-slot count plus one, and increases N
            // until no assigned entry's name starts with it. Example: with 2 used slots and an
            // existing "Module 3 (...)", "Module 3" is found, so "Module 4" is chosen.
            do
            {
                newModuleName = string.Format("Module {0}", CountUsedSlots() + (++idx));
                bool found = false;
                foreach (var entry in this)
                {
                    if (entry.SlotData == null)
                        continue;
                    if (entry.SlotData.Name.StartsWith(newModuleName))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    break;
            }
            while (true);

            // The generated name gets the module's own name appended, e.g. "Module 4 (X)".
            newModuleName = newModuleName + String.Format(" ({0})", moduleEntry.Name);

            var entryTmp = this[(int)slotNr-1];
            // A caller-supplied name takes precedence; the generated one is used only when name is
            // null. Any previous assignment in the slot is replaced.
            entryTmp.SlotData = new EcSlotData {Name = (name == null) ? newModuleName : name, ModuleEntry = moduleEntry};
            return true;
        }

        private uint CountUsedSlots()
        {
            uint cnt = 0;
            foreach (var slotEntry in this)
            {
                if (slotEntry.SlotUsed)
                    cnt++;
            }
            return cnt;
        }

        /// <summary>
        /// Returns false for slot numbers outside 1..Count. With moving enabled, later assigned
        /// entries shift down by one to close the gap.
        /// </summary>
        public bool ClearSlot(uint slotNr, bool moveSubsequentAssignments = false, Dictionary<uint, uint> movedAssignments = null)
        {
            if (slotNr < 1 || slotNr > this.Count)
                return false;

            this[(int)slotNr - 1].SlotData = null;
            // The stored pair is removed before any shifting, so the moves below do not carry it
            // along.
            _slave.SlaveConfig.Settings.SlotModulePairs.RemoveAssignment(slotNr);

            if (moveSubsequentAssignments)
            {
                // Example: clearing slot 2 of 4 moves index 2 to 1, then index 3 to 2, recording
                // each old-to-new slot number.
                for (int i = (int)slotNr - 1; i < this.Count - 1; i++)
                {
                    if (this[i + 1].SlotData != null)
                    {
                        _slave.SlaveConfig.Settings.SlotModulePairs.MoveAssignment(this[i + 1].SlotNr, this[i].SlotNr);
                        this[i].SlotData = this[i + 1].SlotData;
                        this[i + 1].SlotData = null;
                        if(movedAssignments != null)
                            movedAssignments[this[i + 1].SlotNr] = this[i].SlotNr;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Moves src's module to dst without shifting other slots, keeping the stored pair's custom
        /// name. All three arguments must be non-null.
        /// </summary>
        public bool MoveModule(EcEniMdpSlotEntry src, EcEniMdpSlotEntry dst, Dictionary<uint, uint> movedAssignments)
        {
            if (InternalError.AssertArgument(src != null, "MoveModule: src is null!"))
                return false;
            if (InternalError.AssertArgument(dst != null, "MoveModule: dst is null!"))
                return false;
            if (InternalError.AssertArgument(movedAssignments != null, "MoveModule: movedAssignments is null!"))
                return false;

            // Dictionary.Add throws if src's slot number was already recorded in this dictionary.
            movedAssignments.Add(src.SlotNr, dst.SlotNr);
            _slave.SlaveConfig.Settings.SlotModulePairs.MoveAssignment(src.SlotNr, dst.SlotNr);
            string name = "";
            // The move above has already put the pair at dst's number, so its custom name is found
            // there.
            EcConfigSlotModulePair modPair = _slave.SlaveConfig.Settings.SlotModulePairs.FirstOrDefault(p => p.UsedSlotNumber == dst.SlotNr);
            if (modPair != null)
            {
                name = modPair.CustomModuleName;
            }
            // An empty custom name is passed as null so AssignSlotInt generates a default "Module
            // N (...)" name.
            if (!AssignSlot(dst.SlotNr, src.SlotData.ModuleEntry, string.IsNullOrEmpty(name) ? null : name))
                return false;

            src.SlotData = null;
            return true;
        }

        /// <summary>
        /// Returns the zero-based index of the highest used entry, or -1 when no entry is used.
        /// </summary>
        public int GetLastUsedSlotIdx()
        {
            int idx = -1;
            for (int i = Count - 1; i >= 0; i--)
            {
                if (this[i].SlotUsed)
                {
                    idx = i;
                    break;
                }
            }
            return idx;
        }

        /// <summary>
        /// Appends one pair per used slot to the caller's list; existing list contents are kept.
        /// </summary>
        public void GetSlotModulePairs(List<EcConfigSlotModulePair> pairs)
        {
            if (InternalError.AssertArgument(pairs != null, null))
                return;

            var listTmp = from entry in this.Cast<EcEniMdpSlotEntry>()
                where entry.SlotUsed
                select new EcConfigSlotModulePair(entry.SlotNr, entry.Slot, entry.SlotData.ModuleEntry.ModuleType, entry.SlotData.Name);
            pairs.AddRange(listTmp.Cast<EcConfigSlotModulePair>());
        }

        /// <summary>
        /// Rebuilds all in-memory assignments from stored pairs. It does not write to the
        /// SlotModulePairs settings.
        /// </summary>
        public void SetSlotModulePairs(List<EcConfigSlotModulePair> pairs, EcEniMdpModulesList mdpModules)
        {
            // A null or empty list leaves the current assignments untouched rather than clearing
            // them.
            if (pairs == null || pairs.Count <= 0)
                return;

            // lösche ggfs. alle slots...
            foreach (var slotEntry in this)
                slotEntry.SlotData = null;
            // ... und trage die gefundenen Slotzuordnungen ein.
            foreach (var slotModulePair in pairs)
            {
                // Pairs for slot numbers beyond the list are skipped; AssignSlotInt also ignores
                // slot number 0.
                if (slotModulePair == null || slotModulePair.UsedSlotNumber > this.Count)
                    continue;

                // A module entry matches only if its ModuleType has the same ident and is the very
                // same object as the pair's module.
                EcConfigSlotModulePair pairTmp = slotModulePair;

                // modules suchen..
                var modules = mdpModules.
                    SelectMany(module => module, (module, moduleEntry) => new { module, moduleEntry }).
                    Where( a => a.moduleEntry.ModuleType.ModuleIdent == pairTmp.Module.ModuleIdent && 
                        ReferenceEquals(pairTmp.Module, a.moduleEntry.ModuleType) ).
                    Select(a => a.moduleEntry);

                // A null CustomModuleName makes AssignSlotInt generate a default name.
                foreach (var module in modules)
                {
                    AssignSlotInt(slotModulePair.UsedSlotNumber, module, slotModulePair.CustomModuleName);
                    break; // nur eine Zuweisung vornehmen unabhängig von der Anzahl gefundener Ergebnisse..
                }
            }
        }
        #endregion
    }
}
