/*
 * Keeps an editable snapshot of one slave's process data objects, sync managers and sync units,
 * copied out of the slave's ENI model. Create fills only the sync managers, and Read must run
 * afterwards to fill the input and output PDO lists and the sync units. Most edits go through the
 * device's task list: Add, Write, Delete, Clear, ChangeAssignment, MovePdo and UpdateSyncUnit
 * queue a task carrying the slave's unique id. Unless told to skip, they then call
 * UpdateDependencies, so a caller can batch several edits and update once. The static Convert
 * methods map single PDOs and entry lists between the ENI types and these local ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcEniEngine;

namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgPdo
    {
        /// <summary>
        /// Values are explicit because Create casts the ENI sync manager type to this enum by
        /// number, so the numbers must line up with the ENI enum's numbering.
        /// </summary>
        public enum ESyncManagerType : int
        {
            EUndefined = 0,
            EMboxOut = 1,
            EMboxIn = 2,
            EOutputs = 3,
            EInputs = 4
        }

        /// <summary>
        /// Converted to and from the ENI swap type by numeric value in ReadPdos and the Convert
        /// methods, so the numbers carry the meaning, not the member names.
        /// </summary>
        public enum ESwapDataType : int
        {
            ENoSwap = 0,
            ESwapHbLb = 1,
            ESwapHwLw = 2,
            ESwapBoth = 3
        }

        public class PdoEntry
        {
            public string Name { get; set; }
            public string CustomProcessVariableName { get; set; }
            public uint Index { get; set; }
            public uint? Subindex { get; set; }
            public uint BitLen { get; set; }
            public string Comment { get; set; }
            public string Datatype { get; set; }
            public ESwapDataType SwapData { get; set; }
            public string RootVarName { get; set; }
            public uint SortingOrder { get; set; }

            /// <summary>
            /// MemberwiseClone gives a full copy here: every property is a string, a number, a
            /// nullable number or an enum, so the copy shares nothing mutable with the original.
            /// </summary>
            public PdoEntry Clone()
            {
                return (PdoEntry)this.MemberwiseClone();
            }
        }

        /// <summary>
        /// IsOutput selects the sync manager type searched in GetSyncManagersOfPdo and is sent
        /// along with assignment and move tasks.
        /// </summary>
        public class Pdo
        {
            public List<PdoEntry> PdoEntries { get; set; }
            /// <summary>
            /// Sync manager positions this PDO may not be placed in; GetSyncManagersOfPdo leaves
            /// these positions out of its result.
            /// </summary>
            public List<uint> ExcludedSm { get; set; }

            public bool Fixed { get; set; }
            public bool? Mandatory { get; set; }

            public bool? Virtual { get; set; }

            public uint? Sm { get; set; }

            public uint? Su { get; set; }

            public uint Index { get; set; }
            public string Name { get; set; }

            public List<uint> Excluded { get; set; }

            public uint BitLen
            {
                get; set;
            }

            public bool IsOutput
            {
                get; set;
            }

            /// <summary>
            /// All three lists start empty rather than null, so Clone and GetSyncManagersOfPdo can
            /// enumerate them on a freshly built Pdo.
            /// </summary>
            public Pdo()
            {
                PdoEntries = new List<PdoEntry>();
                this.Excluded = new List<uint>();
                this.ExcludedSm = new List<uint>();
            }

            /// <summary>
            /// Entries are cloned one by one and Excluded is copied, so edits to the clone's
            /// entries or exclusions leave the original alone. ExcludedSm is not re-created, so the
            /// clone and the original share that one list.
            /// </summary>
            public Pdo Clone()
            {
                Pdo ret = (Pdo)this.MemberwiseClone();
                ret.PdoEntries = this.PdoEntries.Select(pdoEntry => pdoEntry.Clone()).ToList();
                ret.Excluded = this.Excluded.ToList();
                return ret;
            }
        }
        public class SyncManager
        {
            public EcSlaveCfgPdo.ESyncManagerType Type { get; set; }
            public uint? DefaultSize { get; set; }
            public uint? MinSize { get; set; }
            public uint? MaxSize { get; set; }
        }
        public class SyncUnit
        {
            public string Content { get; set; }
            public uint CyclicTaskIdx { get; set; }
        }
        /// <summary>
        /// The slave whose ENI data is read and whose device task list receives every queued edit.
        /// </summary>
        private readonly EcSlave _slave;

        /// <summary>
        /// Builds a fresh combined list on every get, inputs first and then outputs; with 2 inputs
        /// and 3 outputs, index 2 is the first output PDO.
        /// </summary>
        public ReadOnlyCollection<Pdo> Pdos
        {

            get
            {
                var ret = new List<Pdo>();
                ret.AddRange(this.InputPdos);
                ret.AddRange(this.OutputPdos);
                return ret.AsReadOnly();
            }
        }

        public ReadOnlyCollection<Pdo> InputPdos { get; set; }
        public ReadOnlyCollection<Pdo> OutputPdos { get; set; }
        public ReadOnlyCollection<SyncManager> SyncManagers { get; set; }
        public ReadOnlyCollection<SyncUnit> SyncUnits { get; set; }

        /// <summary>
        /// Both PDO properties wrap one shared empty list, so every collection is non-null before
        /// Read runs; Read later gives each its own list.
        /// </summary>
        private EcSlaveCfgPdo(EcSlave slave)
        {
            _slave = slave;
            var pdos = new List<Pdo>();
            InputPdos = pdos.AsReadOnly();
            OutputPdos = pdos.AsReadOnly();
            SyncManagers = new List<SyncManager>().AsReadOnly();
            SyncUnits = new List<SyncUnit>().AsReadOnly();
        }

        public static EcSlaveCfgPdo Create(EcSlave slave)
        {
            // AssertArgument returning true means the check failed, so a null slave yields null
            // instead of an instance.
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlavePdo: slave is null!"))
            {
                return null;
            }

            var ret = new EcSlaveCfgPdo(slave);

            // Without ENI data the sync manager list stays empty; each Type is cast by its numeric
            // value.
            if (slave.EniSlave != null)
            {
                List<SyncManager> syncManagers = new List<SyncManager>();
                foreach(var eniSyncManager in slave.EniSlave.PdosData.SyncManagers)
                {
                    var syncManager = new SyncManager()
                    {
                        Type = (EcSlaveCfgPdo.ESyncManagerType)eniSyncManager.Type,
                        DefaultSize = eniSyncManager.DefaultSize,
                        MinSize = eniSyncManager.MinSize,
                        MaxSize = eniSyncManager.MaxSize,
                    };
                    syncManagers.Add(syncManager);
                }

                ret.SyncManagers = syncManagers.AsReadOnly();
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds the input list, then the output list, then the sync units, replacing each
        /// property with a new read-only wrapper so collections handed out earlier keep their old
        /// contents. The sync-unit loop reads _slave.EniSlave.PdosData without a check, so Read
        /// expects ENI data to be present.
        /// </summary>
        public void Read()
        {
            List<Pdo> inputPdos = new List<Pdo>();
            ReadPdos(false, inputPdos);
            this.InputPdos = inputPdos.AsReadOnly();
            List<Pdo> outputPdos = new List<Pdo>();
            ReadPdos(true, outputPdos);
            this.OutputPdos = outputPdos.AsReadOnly();
            List<SyncUnit> syncUnits = new List<SyncUnit>();
            foreach(var syncUnit in _slave.EniSlave.PdosData.SyncUnits)
            {
                var su = new SyncUnit()
                {
                    Content = syncUnit.Content,
                    CyclicTaskIdx = syncUnit.CyclicTaskIdx
                };
                syncUnits.Add(su);
            }
            this.SyncUnits = syncUnits.AsReadOnly();
        }

        /// <summary>
        /// Returns positions in _slave.PdosData.SyncManagers, counted over every slot including
        /// null ones, whose type matches the PDO's direction and that are not in ExcludedSm.
        /// Example: slots [MboxOut, MboxIn, Outputs, Inputs] give [2] for an output PDO, and [] if
        /// its ExcludedSm holds 2.
        /// </summary>
        public List<uint> GetSyncManagersOfPdo(Pdo pdo)
        {
            var syncManagerType = pdo.IsOutput ? ESyncManagerType.EOutputs : ESyncManagerType.EInputs;
            uint smIdx = 0;
            List<uint> ret = new List<uint>();
            foreach(var sm in _slave.PdosData.SyncManagers)
            {
                if (sm != null && sm.Type == syncManagerType)
                {
                    if(pdo.ExcludedSm.All(excludedSm => smIdx != excludedSm))
                    {
                        ret.Add(smIdx);
                    }
                }

                // Incremented for every slot, matched or not, so the result holds absolute
                // positions rather than a running count of matching managers.
                smIdx++;
            }

            return ret;
        }

        /// <summary>
        /// Same scan as GetSyncManagersOfPdo but without the exclusion filter; with the example
        /// slots above, forOutput false gives [3].
        /// </summary>
        public List<uint> GetSyncManagers(bool forOutput)
        {
            var syncManagerType = forOutput ? ESyncManagerType.EOutputs : ESyncManagerType.EInputs;
            uint smIdx = 0;
            List<uint> ret = new List<uint>();
            foreach (var sm in _slave.PdosData.SyncManagers)
            {
                if (sm != null && sm.Type == syncManagerType)
                {
                    ret.Add(smIdx);
                }

                smIdx++;
            }

            return ret;
        }

        /// <summary>
        /// Appends one converted Pdo per ENI PDO of the requested direction; with no ENI slave or
        /// no PDO list, the caller's list is left as it was. Both exclusion lists are copied with
        /// ToList, so later edits to the local Pdo do not change the ENI object's lists.
        /// </summary>
        private void ReadPdos(bool isOutput, List<Pdo> pdoList)
        {
            if (_slave.EniSlave == null)
            {
                return;
            }

            var pdos = isOutput ? _slave.EniSlave.PdosData.OutputPdos : _slave.EniSlave.PdosData.InputPdos;
            if(pdos == null)
            {
                return;
            }

            foreach (var eniPdo in pdos)
            {
                var pdo = new Pdo()
                {
                    ExcludedSm = eniPdo.ExcludedSm.ToList(),
                    Fixed = eniPdo.Fixed,
                    Mandatory = eniPdo.Mandatory,
                    Virtual = eniPdo.Virtual,
                    Sm = eniPdo.Sm,
                    Su = eniPdo.Su,
                    Index = eniPdo.Index,
                    Name = eniPdo.Name,
                    Excluded = eniPdo.Excluded.ToList(),
                    BitLen = eniPdo.BitLen,
                    IsOutput = eniPdo.IsOutput,
                };

                var pdoEntries = new List<PdoEntry>();
                foreach(var eniPdoEntry in eniPdo.PdoEntries)
                {
                    var pdoEntry = new PdoEntry()
                    {
                        Name = eniPdoEntry.Name,
                        CustomProcessVariableName = eniPdoEntry.CustomProcessVariableName,
                        Index = eniPdoEntry.Index,
                        Subindex = eniPdoEntry.Subindex,
                        BitLen = eniPdoEntry.BitLen,
                        Comment = eniPdoEntry.Comment,
                        Datatype = eniPdoEntry.Datatype,
                        SwapData = (EcSlaveCfgPdo.ESwapDataType)eniPdoEntry.SwapData,
                        RootVarName = eniPdoEntry.RootVarName,
                        SortingOrder = eniPdoEntry.SortingOrder,
                    };
                    pdoEntries.Add(pdoEntry);
                }
                pdo.PdoEntries = pdoEntries;
                pdoList.Add(pdo);
            }
        }

        /// <summary>
        /// Writes the optional entry and exclusion overrides into the passed pdo itself, then
        /// queues an add task and an assignment task with isAssigned true, in that order. Returns
        /// true in every case.
        /// </summary>
        public bool Add(Pdo pdo, List<uint> excluded, List<PdoEntry> pdoEntries, bool skipUpdateDependencies = false)
        {
            if (pdoEntries != null)
            {
                pdo.PdoEntries = pdoEntries;
            }

            if (excluded != null)
            {
                pdo.Excluded = excluded;
            }

            _slave.Device.TaskList.Add(EcTaskList.EType.EAddPdo, new object[] { _slave.UniqueSlaveId, pdo });
            _slave.Device.TaskList.Add(EcTaskList.EType.EChangePdoAssignment, new object[] { _slave.UniqueSlaveId, pdo.Index, pdo.IsOutput, true });
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies();
            }

            return true;
        }

        /// <summary>
        /// Queues removal of the given PDO object; the local PDO lists are not changed here.
        /// Returns true in every case.
        /// </summary>
        public bool Delete(Pdo pdo, bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.ERemovePdo, new object[] { _slave.UniqueSlaveId, pdo });
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies();
            }

            return true;
        }

        /// <summary>
        /// Queues one task that clears the PDOs of this slave, identified only by its unique id;
        /// the local lists are not changed here.
        /// </summary>
        public void Clear(bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EClearPdos, new object[] { _slave.UniqueSlaveId });
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies();
            }
        }

        /// <summary>
        /// Maps an ENI PDO to a new local Pdo, copying both exclusion lists and converting the
        /// entries into new objects, so the result shares no list with the source.
        /// </summary>
        public static Pdo ConvertPdo(EcEniEngine.EcEniSlavePdo.Pdo pdo)
        {
            if(EcResources.Logger.InternalError.AssertArgument(pdo != null, "EcSlaveCfgPdo.ConvertPdoEntries(): pdo is null!"))
            {
                return null;
            }

            return new Pdo()
            {
                PdoEntries = ConvertPdoEntries(pdo.PdoEntries.ToList()),
                ExcludedSm = pdo.ExcludedSm.ToList(),
                Mandatory = pdo.Mandatory,
                Virtual = pdo.Virtual,
                Fixed = pdo.Fixed,
                Sm = pdo.Sm,
                Su = pdo.Su,
                Index = pdo.Index,
                Name = pdo.Name,
                Excluded = pdo.Excluded.ToList(),
                BitLen = pdo.BitLen,
                IsOutput = pdo.IsOutput,
            };
        }

        /// <summary>
        /// Null entries are skipped, so the result can be shorter than the input: three entries
        /// with a null in the middle give two. A null list yields null after the failed assertion.
        /// </summary>
        public static List<PdoEntry> ConvertPdoEntries(List<EcEniEngine.EcEniSlavePdo.PdoEntry> pdoEntries)
        {
            if(EcResources.Logger.InternalError.AssertArgument(pdoEntries != null, "EcSlaveCfgPdo.ConvertPdoEntries(): pdoEntries is null!"))
            {
                return null;
            }

            List<PdoEntry> ret = new List<PdoEntry>();
            foreach(var eniPdoEntry in pdoEntries)
            {
                if(eniPdoEntry == null)
                {
                    continue;
                }

                var pdoEntry = new PdoEntry()
                {
                    Name = eniPdoEntry.Name,
                    CustomProcessVariableName = eniPdoEntry.CustomProcessVariableName,
                    Index = eniPdoEntry.Index,
                    Subindex = eniPdoEntry.Subindex,
                    BitLen = eniPdoEntry.BitLen,
                    Comment = eniPdoEntry.Comment,
                    Datatype = eniPdoEntry.Datatype,
                    SwapData = (EcSlaveCfgPdo.ESwapDataType)eniPdoEntry.SwapData,
                    RootVarName = eniPdoEntry.RootVarName,
                    SortingOrder = eniPdoEntry.SortingOrder,
                };

                ret.Add(pdoEntry);
            }

            return ret;
        }

        /// <summary>
        /// Carries over only the scalar fields; the entries and both exclusion lists are not copied
        /// into the ENI object here, and entries go through ConvertPdoEntries separately.
        /// </summary>
        public static EcEniEngine.EcEniSlavePdo.Pdo ConvertPdo(Pdo pdo)
        {
            if(EcResources.Logger.InternalError.AssertArgument(pdo != null, "EcSlaveCfgPdo.ConvertPdo(): pdo is null!"))
            {
                return null;
            }

            var eniPdo = new EcEniEngine.EcEniSlavePdo.Pdo()
            {
                Mandatory = pdo.Mandatory,
                Virtual = pdo.Virtual,
                Fixed = pdo.Fixed,
                Sm = pdo.Sm,
                Su = pdo.Su,
                Index = pdo.Index,
                Name = pdo.Name,
                BitLen = pdo.BitLen,
                IsOutput = pdo.IsOutput,
            };

            return eniPdo;
        }

        /// <summary>
        /// Reverse of the ENI-to-local entry conversion, with the same skipping of null entries and
        /// the swap type cast by number.
        /// </summary>
        public static List<EcEniEngine.EcEniSlavePdo.PdoEntry> ConvertPdoEntries(List<PdoEntry> pdoEntries)
        {
            if(EcResources.Logger.InternalError.AssertArgument(pdoEntries != null, "EcSlaveCfgPdo.ConvertPdoEntries(): pdoEntries is null!"))
            {
                return null;
            }

            List<EcEniEngine.EcEniSlavePdo.PdoEntry> ret = new List<EcEniEngine.EcEniSlavePdo.PdoEntry>();
            foreach (var pdoEntry in pdoEntries)
            {
                if (pdoEntry == null)
                {
                    continue;
                }

                var eniPdoEntry = new EcEniEngine.EcEniSlavePdo.PdoEntry()
                {
                    Name = pdoEntry.Name,
                    CustomProcessVariableName = pdoEntry.CustomProcessVariableName,
                    Index = pdoEntry.Index,
                    Subindex = pdoEntry.Subindex,
                    BitLen = pdoEntry.BitLen,
                    Comment = pdoEntry.Comment,
                    Datatype = pdoEntry.Datatype,
                    SwapData = (EcEniSlavePdo.ESwapDataType)pdoEntry.SwapData,
                    RootVarName = pdoEntry.RootVarName,
                    SortingOrder = pdoEntry.SortingOrder,
                };

                ret.Add(eniPdoEntry);
            }

            return ret;
        }

        /// <summary>
        /// Like Add, it writes the optional overrides into the passed pdo before queuing, but it
        /// queues a single edit task and no assignment change. Returns true in every case.
        /// </summary>
        public bool Write(Pdo pdo, List<uint> excluded, List<PdoEntry> pdoEntries, bool skipUpdateDependencies = false)
        {
            if (pdoEntries != null)
            {
                pdo.PdoEntries = pdoEntries;
            }

            if (excluded != null)
            {
                pdo.Excluded = excluded;
            }

            _slave.Device.TaskList.Add(EcTaskList.EType.EEditPdo, new object[] { _slave.UniqueSlaveId, pdo });
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies();
            }
            return true;
        }

        /// <summary>
        /// The ENI model is asked first, with the PDO found by index. When its ChangeAssignment
        /// returns false, nothing is queued and UpdateDependencies is not called, yet the method
        /// still returns true.
        /// </summary>
        public bool ChangeAssignment(Pdo pdo, bool isAssigned, bool skipUpdateDependencies = false)
        {
            var eniPdo = FindEniPdo(pdo);
            if(!_slave.EniSlave.PdosData.ChangeAssignment(eniPdo, isAssigned, true))
            {
                return true;
            }

            _slave.Device.TaskList.Add(EcTaskList.EType.EChangePdoAssignment, new object[] { _slave.UniqueSlaveId, pdo.Index, pdo.IsOutput, isAssigned });
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies();
            }
            return true;
        }

        /// <summary>
        /// Lookup is by PDO index alone over the ENI PDO list; the first match wins, and the result
        /// is null when nothing matches.
        /// </summary>
        private EcEniEngine.EcEniSlavePdo.Pdo FindEniPdo(Pdo pdo)
        {
            return FindEniPdo(pdo.Index);
        }

        private EcEniEngine.EcEniSlavePdo.Pdo FindEniPdo(uint pdoIndex)
        {
            return _slave.EniSlave.PdosData.Pdos.FirstOrDefault(p => p.Index == pdoIndex);
        }

        /// <summary>
        /// A PDO with no ENI counterpart gives false. With tryOnly, the ENI model's answer is
        /// returned and nothing is queued. Otherwise a move task is queued only when the ENI model
        /// accepts the move, and UpdateDependencies always follows because there is no skip flag
        /// here.
        /// </summary>
        public bool MovePdo(Pdo pdo, int step, bool tryOnly = false)
        {
            var eniPdo = FindEniPdo(pdo);
            if(eniPdo == null)
            {
                return false;
            }

            if(tryOnly)
            {
                return _slave.EniSlave.PdosData.MovePdo(eniPdo, step, true);
            }

            if(!_slave.EniSlave.PdosData.MovePdo(eniPdo, step, true))
            {
                return false;
            }

            _slave.Device.TaskList.Add(EcTaskList.EType.EMovePdo, new object[] { _slave.UniqueSlaveId, pdo.Index, pdo.IsOutput, step });
            _slave.Device.UpdateDependencies();
            return true;
        }

        /// <summary>
        /// Works on a copy of the entry list, so a trial move leaves pdo untouched; a real move
        /// hands the reordered copy to Write, which stores it in pdo and queues the edit.
        /// </summary>
        public bool MovePdoEntry(Pdo pdo, PdoEntry pdoEntry, int step, bool tryOnly = false)
        {
            var pdoEntries = pdo.PdoEntries.ToList();
            if (!MoveItem(pdoEntries, pdoEntry, step, tryOnly))
            {
                return false;
            }
            if(!tryOnly && !Write(pdo, null, pdoEntries))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reorders the caller's list in place and queues nothing, so the caller decides when to
        /// write the result.
        /// </summary>
        public bool MovePdoEntry(List<PdoEntry> pdoEntries, PdoEntry pdoEntry, int step, bool tryOnly = false)
        {
            if (!MoveItem(pdoEntries, pdoEntry, step, tryOnly))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds item with IList.IndexOf, which for PdoEntry compares references, then swaps it
        /// with the element step places away rather than shifting the elements in between. Example:
        /// in [A,B,C,D], moving A by 2 gives [C,B,A,D]; moving A by -1 fails because target index
        /// -1 is out of range.
        /// </summary>
        private bool MoveItem(System.Collections.IList items, object item, int step, bool tryOnly = false)
        {
            int idx = items.IndexOf(item);
            if(idx == -1)
            {
                return false;
            }

            if(tryOnly)
            {
                // Same range test as the real move but without swapping: the target index must lie
                // in 0..Count-1.
                if (idx+step >= 0 && idx+step < items.Count)
                {
                    return true;
                }
                return false;
            }

            if (idx + step < 0 || idx + step >= items.Count)
            {
                return false;
            }

            object tmpItem = items[idx];
            items[idx] = items[idx+step];
            items[idx + step] = tmpItem;
            return true;
        }

        /// <summary>
        /// Queues an edit of the sync unit at suIdx with the given content; the local SyncUnits
        /// list is not changed and suIdx is not range-checked here. Returns true in every case.
        /// </summary>
        public bool UpdateSyncUnit(int suIdx, SyncUnit su, bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EEditSyncUnit, new object[] { _slave.UniqueSlaveId, suIdx, su });
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies();
            }

            return true;
        }
    }
}
