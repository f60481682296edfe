/*
 * Keeps an editable copy of one slave's process data configuration (PDOs with their entries, sync
 * units, sync managers and FMMUs), mirrored from the slave's ENI data in EniSlave.PdosData. Create
 * copies the sync managers and FMMUs once and then calls Read, which rebuilds Pdos (inputs first,
 * then outputs) and SyncUnits from the ENI lists and passes both sides to EcListHelper.Update.
 * Editing calls such as Add, Delete, Write, ChangeAssignment and the move methods change the local
 * Pdos list and then call WritePdos. WritePdos pushes the list into the ENI data through Modifier,
 * which converts between the local and ENI Pdo types. When that push reports a change, WritePdos
 * raises a notification and updates the slave's dependencies; sync units go the same way through
 * ModifierSu and WriteSyncUnits.
 */
namespace EcCore
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using EcEniEngine;
    using EcResources;
    using Logger = EcResources.Logger;

    /// <summary>
    /// Local PDO configuration of one slave; the nested ItemList wrappers and modifiers let
    /// EcListHelper compare and reconcile these local lists with the ENI lists.
    /// </summary>
    public class EcSlaveCfgPdo
    {
        /// <summary>
        /// Wraps the caller's list without copying it, so Add, AddRange, Remove and Clear change
        /// that list in place; a wrapper built over Pdos edits Pdos itself.
        /// </summary>
        public class ItemListPdo : EcListHelper.IItemList
        {
            private readonly List<Pdo> _list;

            public ItemListPdo(List<Pdo> list)
            {
                // A true result from the assert helper leads to a throw, so a wrapper never exists
                // without a backing list.
                if (Logger.InternalError.AssertListArgument(list, "EcSlaveCfgPdo.ItemListVariable: list is null!"))
                {
                    throw new ArgumentNullException("list");
                }

                _list = list;
            }

            public EcListHelper.IItem Get(int idx)
            {
                return _list[idx];
            }

            public int Size()
            {
                return _list.Count;
            }

            public void Clear()
            {
                _list.Clear();
            }

            public void Add(Pdo pdo)
            {
                _list.Add(pdo);
            }

            public void AddRange(IEnumerable<Pdo> pdo)
            {
                _list.AddRange(pdo);
            }

            public void Remove(Pdo pdo)
            {
                _list.Remove(pdo);
            }
        }

        /// <summary>
        /// Item list for enumerating PDO entries. Usually for "for each <para></para>
        /// <paramref><para></para>
        /// </paramref> in () statement". List is readonly. <para></para>
        /// 
        /// </summary>
        public class ItemListPdoEntry : EcListHelper.IItemList
        {
            /// <summary>
            /// Holds the same list reference it is given; only Get and Size are exposed, so callers
            /// cannot change the entries through it.
            /// </summary>
            private readonly List<PdoEntry> _list;

            public ItemListPdoEntry(List<PdoEntry> list)
            {
                if (Logger.InternalError.AssertListArgument(list, "EcSlaveCfgPdo.ItemListPdoEntry: list is null!"))
                {
                    throw new ArgumentNullException("list");
                }

                _list = list;
            }

            public EcListHelper.IItem Get(int idx)
            {
                return _list[idx];
            }

            public int Size()
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// Same pattern as ItemListPdo for sync units: the wrapped list is the caller's list and is
        /// changed in place.
        /// </summary>
        public class ItemListSyncUnit : EcListHelper.IItemList
        {
            private readonly List<SyncUnit> _list;

            public ItemListSyncUnit(List<SyncUnit> list)
            {
                if (Logger.InternalError.AssertListArgument(list, "EcSlaveCfgPdo.ItemListSyncUnit: list is null!"))
                {
                    throw new ArgumentNullException("list");
                }

                _list = list;
            }

            public EcListHelper.IItem Get(int idx)
            {
                return _list[idx];
            }

            public int Size()
            {
                return _list.Count;
            }

            public void Clear()
            {
                _list.Clear();
            }

            public void Add(SyncUnit syncUnit)
            {
                _list.Add(syncUnit);
            }

            public void AddRange(IEnumerable<SyncUnit> syncUnit)
            {
                _list.AddRange(syncUnit);
            }

            public void Remove(SyncUnit syncUnit)
            {
                _list.Remove(syncUnit);
            }
        }

        /// <summary>
        /// Callbacks EcListHelper uses for PDO lists. Each method picks its direction from the
        /// runtime types: a local Pdo against the ENI side is written through _eniSlave.PdosData,
        /// while an ENI Pdo against the local side only changes the local objects or list.
        /// </summary>
        public class Modifier : EcListHelper.IItemListModifier
        {
            private readonly EcSlave _slave;
            private readonly EcEniSlave _eniSlave;

            public Modifier(EcSlave slave, EcEniSlave eniSlave)
            {
                // A true result from AssertArgument means the condition was false; the constructor
                // then throws rather than keeping a null reference.
                if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgPdo.Modifier: slave is null!"))
                {
                    throw new ArgumentNullException("slave");
                }

                if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgPdo.Modifier: eniSlave is null!"))
                {
                    throw new ArgumentNullException("eniSlave");
                }

                _slave = slave;
                _eniSlave = eniSlave;
            }

            public bool AddListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
            {
                // Local PDO to ENI: the items list is not used in this branch; a converted copy is
                // handed to PdosData.Add, and its result is returned.
                if (item is Pdo)
                {
                    Pdo srcPdo = item as Pdo;
                    // ExcludedSm and Excluded are copied with ToList and the entries are rebuilt
                    // by ConvertPdoEntries, so the new ENI PDO shares no list instances with the
                    // local one.
                    EcEniSlavePdo.Pdo dstPdo = new EcEniSlavePdo.Pdo
                    {
                        PdoEntries = ConvertPdoEntries(srcPdo.PdoEntries),
                        ExcludedSm = srcPdo.ExcludedSm.ToList(),
                        Mandatory = srcPdo.Mandatory,
                        Virtual = srcPdo.Virtual,
                        Fixed = srcPdo.Fixed,
                        Sm = srcPdo.Sm,
                        Su = srcPdo.Su,
                        Index = srcPdo.Index,
                        Name = srcPdo.Name,
                        Excluded = srcPdo.Excluded.ToList(),
                        BitLen = srcPdo.BitLen,
                        IsOutput = srcPdo.IsOutput,
                        MdpGenerated = srcPdo.MdpGenerated
                    };

                    return _eniSlave.PdosData.Add(dstPdo, dstPdo.Excluded, dstPdo.PdoEntries, dstPdo.IsOutput);
                }

                // ENI PDO to local: applies only when the target is the local ItemListPdo, and
                // appends a converted copy to it.
                if (items is ItemListPdo && item is EcEniSlavePdo.Pdo)
                {
                    ItemListPdo modItems = items as ItemListPdo;
                    EcEniSlavePdo.Pdo srcPdo = item as EcEniSlavePdo.Pdo;
                    Pdo dstPdo = new Pdo
                    {
                        PdoEntries = ConvertPdoEntries(srcPdo.PdoEntries),
                        ExcludedSm = srcPdo.ExcludedSm.ToList(),
                        Mandatory = srcPdo.Mandatory,
                        Virtual = srcPdo.Virtual,
                        Fixed = srcPdo.Fixed,
                        Sm = srcPdo.Sm,
                        Su = srcPdo.Su,
                        Index = srcPdo.Index,
                        Name = srcPdo.Name,
                        Excluded = srcPdo.Excluded.ToList(),
                        BitLen = srcPdo.BitLen,
                        IsOutput = srcPdo.IsOutput,
                        MdpGenerated = srcPdo.MdpGenerated
                    };
                    modItems.Add(dstPdo);

                    return true;
                }

                // Any other combination of item and list types is not handled and reports false.
                return false;
            }

            /// <summary>
            /// Edits dst from src; which branch runs depends on which side is local and which is
            /// ENI.
            /// </summary>
            public bool EditListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
            {
                if (src is Pdo && dst is EcEniSlavePdo.Pdo)
                {
                    Pdo srcPdo = src as Pdo;
                    EcEniSlavePdo.Pdo dstPdo = dst as EcEniSlavePdo.Pdo;

                    // True when at least one ENI entry has no EcPdoEntryObject.
                    if (dstPdo.PdoEntries.Count(p => p.EcPdoEntryObject != null) != dstPdo.PdoEntries.Count)
                    {
                        // There are PDO entries without any mapped variable (custom pdo entries) -> allow changing assignment
                        int srcCustomEntries = srcPdo.PdoEntries.Count(p => p.Name == null);
                        int dstCustomEntries = dstPdo.PdoEntries.Count(p => p.Name == null);
                        // With more than one unnamed entry on either side, the edit reduces to the
                        // sync manager assignment and no other field is copied. Example: src has
                        // two unnamed entries and Sm null, dst has Sm 2; "" differs from "2", so
                        // ChangeAssignment(dstPdo, null) runs. When the strings match, nothing is
                        // written and true is returned.
                        if (srcCustomEntries > 1 || dstCustomEntries > 1)
                        {
                            // A null Sm becomes "" so two unassigned PDOs compare equal, while Sm
                            // 0 gives "0" and stays distinct from unassigned.
                            string srcAssignment = srcPdo.Sm == null ? "" : srcPdo.Sm.ToString();
                            string dstAssignment = dstPdo.Sm == null ? "" : dstPdo.Sm.ToString();

                            return srcAssignment.Equals(dstAssignment) || _eniSlave.PdosData.ChangeAssignment(dstPdo, srcPdo.Sm);
                        }
                    }

                    // Fresh ENI entries are built from src; the loop below walks both lists by
                    // position up to the shorter length. Example: 3 src entries against 2 dst
                    // entries compares positions 0 and 1 only, so the third new entry starts
                    // without an EcPdoEntryObject.
                    List<EcEniSlavePdo.PdoEntry> pdoEntries = ConvertPdoEntries(srcPdo.PdoEntries);
                    for (int idx = 0; idx < Math.Min(dstPdo.PdoEntries.Count, pdoEntries.Count); ++idx)
                    {
                        EcEniSlavePdo.PdoEntry srcEntry = pdoEntries[idx];
                        EcEniSlavePdo.PdoEntry dstEntry = dstPdo.PdoEntries[idx];

                        if (srcEntry.Index == dstEntry.Index &&
                            ((int?)srcEntry.Subindex ?? 0) == ((int?)dstEntry.Subindex ?? 0))
                        {
                            // When both entries are unnamed, the old BitLen is kept as well as the
                            // mapped object; named entries keep only the object.
                            if (srcEntry.Name == null && dstEntry.Name == null)
                            {
                                srcEntry.BitLen = dstEntry.BitLen;
                                srcEntry.EcPdoEntryObject = dstEntry.EcPdoEntryObject;
                            }
                            else
                            {
                                // Copy the quickView variable
                                srcEntry.EcPdoEntryObject = dstEntry.EcPdoEntryObject;
                            }
                        }
                    }

                    // Every field of dst is then overwritten from src, including the merged entry
                    // list, before the ENI data is written.
                    dstPdo.PdoEntries = pdoEntries;
                    dstPdo.ExcludedSm = srcPdo.ExcludedSm.ToList();
                    dstPdo.Mandatory = srcPdo.Mandatory;
                    dstPdo.Virtual = srcPdo.Virtual;
                    dstPdo.Fixed = srcPdo.Fixed;
                    dstPdo.Sm = srcPdo.Sm;
                    dstPdo.Su = srcPdo.Su;
                    dstPdo.Index = srcPdo.Index;
                    dstPdo.Name = srcPdo.Name;
                    dstPdo.Excluded = srcPdo.Excluded.ToList();
                    dstPdo.BitLen = srcPdo.BitLen;
                    dstPdo.IsOutput = srcPdo.IsOutput;
                    dstPdo.MdpGenerated = srcPdo.MdpGenerated;

                    // Writes with dst's own lists, which were just copied from src.
                    return _eniSlave.PdosData.Write(dstPdo, dstPdo.Excluded, dstPdo.PdoEntries);
                }

                // ENI to local: copies every field into the existing local Pdo and writes nothing
                // to the ENI data.
                if (src is EcEniSlavePdo.Pdo && dst is Pdo)
                {
                    EcEniSlavePdo.Pdo srcPdo = src as EcEniSlavePdo.Pdo;

                    (dst as Pdo).PdoEntries = ConvertPdoEntries(srcPdo.PdoEntries);
                    (dst as Pdo).ExcludedSm = srcPdo.ExcludedSm.ToList();
                    (dst as Pdo).Mandatory = srcPdo.Mandatory;
                    (dst as Pdo).Virtual = srcPdo.Virtual;
                    (dst as Pdo).Fixed = srcPdo.Fixed;
                    (dst as Pdo).Sm = srcPdo.Sm;
                    (dst as Pdo).Su = srcPdo.Su;
                    (dst as Pdo).Index = srcPdo.Index;
                    (dst as Pdo).Name = srcPdo.Name;
                    (dst as Pdo).Excluded = srcPdo.Excluded.ToList();
                    (dst as Pdo).BitLen = srcPdo.BitLen;
                    (dst as Pdo).IsOutput = srcPdo.IsOutput;
                    (dst as Pdo).MdpGenerated = srcPdo.MdpGenerated;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// An ENI PDO is deleted from PdosData whatever list is passed; a local PDO is removed
            /// only from an ItemListPdo.
            /// </summary>
            public bool RemoveListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
            {
                if (item is EcEniSlavePdo.Pdo)
                {
                    EcEniSlavePdo.Pdo pdo = item as EcEniSlavePdo.Pdo;
                    return _eniSlave.PdosData.Delete(pdo);
                }

                if (items is ItemListPdo && item is Pdo)
                {
                    ItemListPdo modItems = items as ItemListPdo;
                    Pdo pdo = item as Pdo;
                    modItems.Remove(pdo);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Passes the name "BitLen" to the helper's property comparison;
            /// ModifierSu.EqualsListItem passes no name, so PDOs and sync units are compared
            /// differently.
            /// </summary>
            public bool EqualsListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
            {
                return EcListHelper.PropertiesEquals(src, dst, "BitLen");
            }

            /// <summary>
            /// For an ENI target the items are cast to ENI PDOs and passed to MovePdos twice,
            /// outputs with true and inputs with false, keeping the order of src within each
            /// direction. For a local target the list is cleared and refilled in the order of src.
            /// </summary>
            public bool UpdateListItems(EcListHelper.IItem[] src, EcListHelper.IItemList dst)
            {
                if (dst is EcEniSlavePdo.ItemListPdo)
                {
                    List<EcEniSlavePdo.Pdo> pdos = src.Select(pdo => pdo as EcEniSlavePdo.Pdo).ToList();
                    _eniSlave.PdosData.MovePdos(pdos.Where(p => p.IsOutput), true);
                    _eniSlave.PdosData.MovePdos(pdos.Where(p => !p.IsOutput), false);

                    return true;
                }

                if (dst is ItemListPdo)
                {
                    ItemListPdo modItems = dst as ItemListPdo;
                    modItems.Clear();
                    modItems.AddRange(src.Select(initCmd => initCmd as Pdo));
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Callbacks EcListHelper uses for sync unit lists, with the same direction-by-type rule as
        /// Modifier.
        /// </summary>
        public class ModifierSu : EcListHelper.IItemListModifier
        {
            private readonly EcSlave _slave;
            private readonly EcEniSlave _eniSlave;

            public ModifierSu(EcSlave slave, EcEniSlave eniSlave)
            {
                if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgPdo.ModifierSu: slave is null!"))
                {
                    throw new ArgumentNullException("slave");
                }

                if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgPdo.ModifierSu: eniSlave is null!"))
                {
                    throw new ArgumentNullException("eniSlave");
                }

                _slave = slave;
                _eniSlave = eniSlave;
            }

            public bool AddListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
            {
                // A local sync unit does not create a new ENI sync unit: the existing ENI unit at
                // position Idx takes only CyclicTaskIdx and is passed to UpdateSyncUnit. Example:
                // with 2 ENI units, Idx 2 returns false.
                if (item is SyncUnit)
                {
                    SyncUnit syncUnit = item as SyncUnit;
                    if (syncUnit.Idx >= _eniSlave.PdosData.SyncUnits.Count)
                    {
                        return false;
                    }

                    EcEniSlavePdo.SyncUnit cmd = _eniSlave.PdosData.SyncUnits[syncUnit.Idx];
                    cmd.CyclicTaskIdx = syncUnit.CyclicTaskIdx;
                    return _eniSlave.PdosData.UpdateSyncUnit(cmd);
                }

                // ENI to local: a new local SyncUnit copying Idx, Content and CyclicTaskIdx is
                // appended to the local list.
                if (items is ItemListSyncUnit && item is EcEniSlavePdo.SyncUnit)
                {
                    ItemListSyncUnit modItems = items as ItemListSyncUnit;
                    EcEniSlavePdo.SyncUnit srcSyncUnit = item as EcEniSlavePdo.SyncUnit;
                    SyncUnit dstSyncUnit = new SyncUnit
                    {
                        Idx = srcSyncUnit.Idx,
                        Content = srcSyncUnit.Content,
                        CyclicTaskIdx = srcSyncUnit.CyclicTaskIdx
                    };

                    modItems.Add(dstSyncUnit);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Local to ENI: copies the three fields onto the ENI unit and returns the result of
            /// UpdateSyncUnit.
            /// </summary>
            public bool EditListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
            {
                if (src is SyncUnit && dst is EcEniSlavePdo.SyncUnit)
                {
                    SyncUnit srcSyncUnit = src as SyncUnit;
                    EcEniSlavePdo.SyncUnit dstSyncUnit = dst as EcEniSlavePdo.SyncUnit;

                    dstSyncUnit.Idx = srcSyncUnit.Idx;
                    dstSyncUnit.Content = srcSyncUnit.Content;
                    dstSyncUnit.CyclicTaskIdx = srcSyncUnit.CyclicTaskIdx;

                    return _eniSlave.PdosData.UpdateSyncUnit(dstSyncUnit);
                }

                // ENI to local: copies the three fields onto the local unit without any write.
                if (src is EcEniSlavePdo.SyncUnit && dst is SyncUnit)
                {
                    EcEniSlavePdo.SyncUnit srcSyncUnit = src as EcEniSlavePdo.SyncUnit;
                    (dst as SyncUnit).Idx = srcSyncUnit.Idx;
                    (dst as SyncUnit).Content = srcSyncUnit.Content;
                    (dst as SyncUnit).CyclicTaskIdx = srcSyncUnit.CyclicTaskIdx;
                    return true;
                }

                return false;
            }

            public bool RemoveListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
            {
                if (items is EcEniSlavePdo.ItemListPdo && item is EcEniSlavePdo.Pdo)
                {
                    EcEniSlavePdo.Pdo pdo = item as EcEniSlavePdo.Pdo;
                    return _eniSlave.PdosData.Delete(pdo);
                }

                if (items is ItemListPdo && item is Pdo)
                {
                    ItemListPdo modItems = items as ItemListPdo;
                    Pdo pdo = item as Pdo;
                    modItems.Remove(pdo);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Compares with no property name passed, unlike Modifier.EqualsListItem.
            /// </summary>
            public bool EqualsListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
            {
                return EcListHelper.PropertiesEquals(src, dst);
            }

            /// <summary>
            /// An ENI sync unit list is never reordered here and returns false; a local list is
            /// cleared and refilled in the order of src.
            /// </summary>
            public bool UpdateListItems(EcListHelper.IItem[] src, EcListHelper.IItemList dst)
            {
                if (dst is EcEniSlavePdo.ItemListSyncUnit)
                {
                    return false;
                }

                if (dst is ItemListSyncUnit)
                {
                    ItemListSyncUnit modItems = dst as ItemListSyncUnit;
                    modItems.Clear();
                    modItems.AddRange(src.Select(initCmd => initCmd as SyncUnit));
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// PDO class
        /// </summary>
        public class Pdo : EcListHelper.IItem
        {
            /// <summary>
            /// Local entry list; ConvertPdoEntries produces it when coming from the ENI side.
            /// </summary>
            public List<PdoEntry> PdoEntries { get; set; }

            /// <summary>
            /// Sync manager indices this PDO may not use; GetSyncManagersOfPdo skips them.
            /// </summary>
            public List<uint> ExcludedSm { get; set; }

            public bool Fixed { get; set; }

            public bool? Mandatory { get; set; }

            /// <summary>
            /// Write sets this to whether the entry list is empty, but only when it is already
            /// non-null.
            /// </summary>
            public bool? Virtual { get; set; }

            /// <summary>
            /// Index into SyncManagers, or null while the PDO is unassigned; ChangeAssignment
            /// toggles between the two states.
            /// </summary>
            public uint? Sm { get; set; }

            public uint? Su { get; set; }

            public uint Index { get; set; }

            public string Name { get; set; }

            public List<uint> Excluded { get; set; }

            public uint BitLen { get; set; }

            public bool IsOutput { get; set; }

            public bool MdpGenerated { get; set; }

            /// <summary>
            /// All three lists start empty, so code reading a newly constructed Pdo does not meet
            /// null lists.
            /// </summary>
            public Pdo()
            {
                PdoEntries = new List<PdoEntry>();
                Excluded = new List<uint>();
                ExcludedSm = new List<uint>();
            }

            /// <summary>
            /// MemberwiseClone copies scalar fields; PdoEntries is rebuilt from entry clones and
            /// Excluded is copied, while ExcludedSm is not reassigned, so the clone and the
            /// original share that list.
            /// </summary>
            public Pdo Clone()
            {
                Pdo clone = (Pdo)MemberwiseClone();
                clone.PdoEntries = PdoEntries.Select(pdoEntry => pdoEntry.Clone()).ToList();
                clone.Excluded = Excluded.ToList();
                return clone;
            }

            /// <summary>
            /// Example: Index 0x1A00 with IsOutput false gives "0x1A00 [IN]".
            /// </summary>
            public string ToListItem()
            {
                return string.Format(
                    "0x{0:X4} [{1}]",
                    Index,
                    IsOutput ? "OUT" : "IN");
            }

            /// <summary>
            /// Builds one string from every field and hashes it; null or empty parts add nothing,
            /// bools appear as "True" or "False", and the entries contribute their own hash numbers
            /// in list order.
            /// </summary>
            public int ToHashItem()
            {
                return (
                    "" +
                    PdoEntries.Aggregate("", (c, e) => c + e.ToHashItem()) +
                    ((ExcludedSm == null) ? "" : ExcludedSm.Aggregate("", (c, e) => c + e)) +
                    Fixed +
                    ((Mandatory == null) ? "" : Mandatory.ToString()) +
                    ((Virtual == null) ? "" : Virtual.ToString()) +
                    ((Sm == null) ? "" : Sm.ToString()) +
                    ((Su == null) ? "" : Su.ToString()) +
                    Index +
                    ((string.IsNullOrEmpty(Name)) ? "" : Name) +
                    ((Excluded == null) ? "" : Excluded.Aggregate("", (c, e) => c + e)) +
                    BitLen +
                    IsOutput +
                    MdpGenerated
                ).GetHashCode();
            }

            /// <summary>
            /// Example: Index 0x1600 with no name gives "0x1600: ---".
            /// </summary>
            public override string ToString()
            {
                return string.Format("0x{0:X4}: {1}", Index, Name ?? "---");
            }
        }

        /// <summary>
        /// Owning slave; every read and write goes through its EniSlave and Device.
        /// </summary>
        private readonly EcSlave _slave;

        /// <summary>
        /// Null when the slave had no EniSlave at construction.
        /// </summary>
        private readonly Modifier _modifier;

        private readonly ModifierSu _modifierSu;

        /// <summary>PDO list</summary>
        public List<Pdo> Pdos { get; set; }

        /// <summary>Readonly input PDO  list</summary>
        public ReadOnlyCollection<Pdo> InputPdos { get => Pdos.Where(p => !p.IsOutput).ToList().AsReadOnly(); }

        /// <summary>Readonly output PDO list</summary>
        public ReadOnlyCollection<Pdo> OutputPdos { get => Pdos.Where(p => p.IsOutput).ToList().AsReadOnly(); }

        /// <summary>
        /// Position in this list is the sync manager number that Pdo.Sm and ExcludedSm refer to, so
        /// order must not change.
        /// </summary>
        public ReadOnlyCollection<SyncManager> SyncManagers { get; set; }

        /// <summary>
        /// Local sync units; Read sets each Idx to its position in the ENI list.
        /// </summary>
        public List<SyncUnit> SyncUnits { get; set; }

        /// <summary>
        /// Set once in Create from the ENI data; Read does not refresh it.
        /// </summary>
        public ReadOnlyCollection<Fmmu> Fmmus { get; set; }

        /// <summary>
        /// Private so that instances come from Create, which fills sync managers and FMMUs and
        /// calls Read; without EniSlave every list stays empty.
        /// </summary>
        private EcSlaveCfgPdo(EcSlave slave)
        {
            _slave = slave;
            if (_slave.EniSlave != null)
            {
                _modifier = new Modifier(slave, _slave.EniSlave);
                _modifierSu = new ModifierSu(slave, _slave.EniSlave);
            }

            Pdos = new List<Pdo>();
            SyncManagers = new List<SyncManager>().AsReadOnly();
            SyncUnits = new List<SyncUnit>();
            Fmmus = new List<Fmmu>().AsReadOnly();
        }

        /// <summary>
        /// Returns null instead of throwing when slave is null.
        /// </summary>
        public static EcSlaveCfgPdo Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlavePdo: slave is null!"))
            {
                return null;
            }

            EcSlaveCfgPdo self = new EcSlaveCfgPdo(slave);

            if (slave.EniSlave != null)
            {
                List<SyncManager> syncManager = new List<SyncManager>();
                foreach (EcEniSlavePdo.SyncManager eniSm in slave.EniSlave.PdosData.SyncManagers)
                {
                    // The ENI type is cast by numeric value, so ESyncManagerType must keep the
                    // same numbers as the ENI enum.
                    SyncManager sm = new SyncManager
                    {
                        Type = (ESyncManagerType)eniSm.Type,
                        DefaultSize = eniSm.DefaultSize,
                        MinSize = eniSm.MinSize,
                        MaxSize = eniSm.MaxSize
                    };
                    syncManager.Add(sm);
                }
                self.SyncManagers = syncManager.AsReadOnly();

                List<Fmmu> fmmu = new List<Fmmu>();
                foreach (EcEniSlavePdo.Fmmu eniFmmu in slave.EniSlave.PdosData.Fmmus)
                {
                    // The FMMU type is cast by numeric value in the same way, so EFmmuType must
                    // match the ENI numbering.
                    Fmmu fm = new Fmmu
                    {
                        Type = (EFmmuType)eniFmmu.Type,
                        Sm = eniFmmu.Sm,
                        Su = eniFmmu.Su
                    };
                    fmmu.Add(fm);
                }
                self.Fmmus = fmmu.AsReadOnly();
            }

            // Read runs after the sync managers and FMMUs are set, so a returned instance already
            // holds its PDOs and sync units.
            self.Read();
            return self;
        }

        /// <summary>
        /// Replaces Pdos and SyncUnits with new list objects, so references to the old lists held
        /// elsewhere no longer reflect this object.
        /// </summary>
        public void Read()
        {
            List<Pdo> pdoList = new List<Pdo>();
            List<Pdo> inputPdoList = new List<Pdo>();
            // Inputs are read first and outputs appended, so Pdos holds all input PDOs before all
            // output PDOs.
            ReadPdos(false, inputPdoList);
            pdoList.AddRange(inputPdoList);

            List<Pdo> outputPdoList = new List<Pdo>();
            ReadPdos(true, outputPdoList);
            pdoList.AddRange(outputPdoList);

            Pdos = pdoList;

            // Without ENI data there is nothing to mirror: Pdos stays empty and SyncUnits is
            // reset.
            if (_slave.EniSlave == null)
            {
                SyncUnits = new List<SyncUnit>();
                return;
            }

            List<SyncUnit> syncUnits = new List<SyncUnit>();
            foreach (EcEniSlavePdo.SyncUnit eniSu in _slave.EniSlave.PdosData.SyncUnits)
            {
                SyncUnit su = new SyncUnit
                {
                    Idx = _slave.EniSlave.PdosData.SyncUnits.IndexOf(eniSu),
                    Content = eniSu.Content,
                    CyclicTaskIdx = eniSu.CyclicTaskIdx,
                };
                syncUnits.Add(su);
            }
            SyncUnits = syncUnits;

            // The ENI list is passed first and the local wrapper second, the reverse of WritePdos,
            // so the modifiers' ENI-to-local branches are the ones applied here.
            EcListHelper.Update(_modifier, new EcEniSlavePdo.ItemListPdo(_slave.EniSlave.PdosData.Pdos), new ItemListPdo(Pdos));
            EcListHelper.Update(_modifierSu, new EcEniSlavePdo.ItemListSyncUnit(_slave.EniSlave.PdosData.SyncUnits), new ItemListSyncUnit(SyncUnits));
        }

        /// <summary>
        /// Returns the numbers of sync managers whose type matches the PDO's direction and that are
        /// not in its ExcludedSm. Example: types [MboxOut, MboxIn, Outputs, Inputs] for an output
        /// PDO with no exclusions gives [2].
        /// </summary>
        public List<uint> GetSyncManagersOfPdo(Pdo pdo)
        {
            ESyncManagerType smType = pdo.IsOutput ? ESyncManagerType.EOutputs : ESyncManagerType.EInputs;

            uint syncManagerIdx = 0;
            List<uint> smList = new List<uint>();
            foreach (SyncManager sm in _slave.PdosData.SyncManagers)
            {
                if (sm != null && sm.Type == smType)
                {
                    // Check excluded list
                    if (pdo.ExcludedSm.All(excludedSm => syncManagerIdx != excludedSm))
                    {
                        smList.Add(syncManagerIdx);
                    }
                }

                // The counter advances for null entries too, so returned numbers stay equal to
                // list positions.
                syncManagerIdx++;
            }

            return smList;
        }

        /// <summary>
        /// Same scan as GetSyncManagersOfPdo without the exclusion check.
        /// </summary>
        public List<uint> GetSyncManagers(bool forOutput)
        {
            ESyncManagerType smType = forOutput ? ESyncManagerType.EOutputs : ESyncManagerType.EInputs;

            uint syncManagerIdx = 0;
            List<uint> smList = new List<uint>();
            foreach (SyncManager sm in _slave.PdosData.SyncManagers)
            {
                if (sm != null && sm.Type == smType)
                {
                    smList.Add(syncManagerIdx);
                }

                syncManagerIdx++;
            }

            return smList;
        }

        /// <summary>
        /// Appends converted ENI PDOs of one direction to pdoList; with no ENI data or a null
        /// collection the list is left unchanged.
        /// </summary>
        private void ReadPdos(bool isOutput, List<Pdo> pdoList)
        {
            if (_slave.EniSlave == null)
            {
                return;
            }

            ReadOnlyCollection<EcEniSlavePdo.Pdo> pdos = isOutput ? _slave.EniSlave.PdosData.OutputPdos : _slave.EniSlave.PdosData.InputPdos;
            if (pdos == null)
            {
                return;
            }

            foreach (EcEniSlavePdo.Pdo eniPdo in pdos)
            {
                Pdo pdo = new Pdo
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
                    MdpGenerated = eniPdo.MdpGenerated,
                };

                List<PdoEntry> pdoEntryList = new List<PdoEntry>();
                foreach (EcEniSlavePdo.PdoEntry eniPe in eniPdo.PdoEntries)
                {
                    PdoEntry pe = new PdoEntry
                    {
                        Name = eniPe.Name,
                        CustomProcessVariableName = eniPe.CustomProcessVariableName,
                        Index = eniPe.Index,
                        Subindex = eniPe.Subindex,
                        BitLen = eniPe.BitLen,
                        Comment = eniPe.Comment,
                        Datatype = eniPe.Datatype,
                        SwapData = (ESwapDataType)eniPe.SwapData,
                        RootVarName = eniPe.RootVarName,
                        SortingOrder = eniPe.SortingOrder
                    };
                    pdoEntryList.Add(pe);
                }

                pdo.PdoEntries = pdoEntryList;
                pdoList.Add(pdo);
            }
        }

        /// <summary>
        /// Null excluded or pdoEntries keeps the lists already on pdo. The PDO goes to the end of
        /// Pdos and the whole list is written.
        /// </summary>
        public bool Add(Pdo pdo, List<uint> excluded, List<PdoEntry> pdoEntries, bool skipUpdateDependencies = false)
        {
            if (excluded != null)
            {
                pdo.Excluded = excluded;
            }

            if (pdoEntries != null)
            {
                pdo.PdoEntries = pdoEntries;
            }

            Pdos.Add(pdo);
            return WritePdos(Pdos, skipUpdateDependencies);
        }

        /// <summary>
        /// Membership is checked on the list, so a PDO not in Pdos returns false without any write.
        /// </summary>
        public bool Delete(Pdo pdo, bool skipUpdateDependencies = false)
        {
            if (!Pdos.Contains(pdo))
            {
                return false;
            }

            Pdos.Remove(pdo);
            return WritePdos(Pdos, skipUpdateDependencies);
        }

        public void Clear(bool skipUpdateDependencies = false)
        {
            Pdos.Clear();
            // The write result is not returned to the caller.
            WritePdos(Pdos, skipUpdateDependencies);
        }

        /// <summary>
        /// Converts an ENI PDO to a new local one, copying both exclusion lists and converting the
        /// entries.
        /// </summary>
        public static Pdo ConvertPdo(EcEniSlavePdo.Pdo pdo)
        {
            if (Logger.InternalError.AssertArgument(pdo != null, "EcSlaveCfgPdo.ConvertPdoEntries(): pdo is null!"))
            {
                return null;
            }

            return new Pdo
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
                MdpGenerated = pdo.MdpGenerated
            };
        }

        /// <summary>
        /// Null entries are skipped, so the result can be shorter than the input and later
        /// positions shift; EditListItem matches entries by position on such a list.
        /// </summary>
        public static List<PdoEntry> ConvertPdoEntries(List<EcEniSlavePdo.PdoEntry> pdoEntries)
        {
            if (Logger.InternalError.AssertArgument(pdoEntries != null, "EcSlaveCfgPdo.ConvertPdoEntries(): pdoEntries is null!"))
            {
                return null;
            }

            List<PdoEntry> pdoEntriesConv = new List<PdoEntry>();
            foreach (EcEniSlavePdo.PdoEntry eniEntry in pdoEntries)
            {
                if (eniEntry != null)
                {
                    pdoEntriesConv.Add(
                        new PdoEntry
                        {
                            Name = eniEntry.Name,
                            CustomProcessVariableName = eniEntry.CustomProcessVariableName,
                            Index = eniEntry.Index,
                            Subindex = eniEntry.Subindex,
                            BitLen = eniEntry.BitLen,
                            Comment = eniEntry.Comment,
                            Datatype = eniEntry.Datatype,
                            SwapData = (ESwapDataType)eniEntry.SwapData,
                            RootVarName = eniEntry.RootVarName,
                            SortingOrder = eniEntry.SortingOrder
                        }
                    );
                }
            }

            return pdoEntriesConv;
        }

        /// <summary>
        /// Copies only scalar fields; PdoEntries, ExcludedSm and Excluded of the new ENI PDO are
        /// not set here.
        /// </summary>
        public static EcEniSlavePdo.Pdo ConvertPdo(Pdo pdo)
        {
            if (Logger.InternalError.AssertArgument(pdo != null, "EcSlaveCfgPdo.ConvertPdo(): pdo is null!"))
            {
                return null;
            }

            EcEniSlavePdo.Pdo pdoConv = new EcEniSlavePdo.Pdo()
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
                MdpGenerated = pdo.MdpGenerated
            };

            return pdoConv;
        }

        /// <summary>
        /// Reverse of the ENI-to-local entry conversion; null entries are skipped and SwapData is
        /// cast to the ENI enum by number.
        /// </summary>
        public static List<EcEniSlavePdo.PdoEntry> ConvertPdoEntries(List<PdoEntry> pdoEntries)
        {
            if (Logger.InternalError.AssertArgument(pdoEntries != null, "EcSlaveCfgPdo.ConvertPdoEntries(): pdoEntries is null!"))
            {
                return null;
            }

            List<EcEniSlavePdo.PdoEntry> pdoEntriesConv = new List<EcEniSlavePdo.PdoEntry>();
            foreach (PdoEntry entry in pdoEntries)
            {
                if (entry != null)
                {
                    pdoEntriesConv.Add(
                        new EcEniSlavePdo.PdoEntry
                        {
                            Name = entry.Name,
                            CustomProcessVariableName = entry.CustomProcessVariableName,
                            Index = entry.Index,
                            Subindex = entry.Subindex,
                            BitLen = entry.BitLen,
                            Comment = entry.Comment,
                            Datatype = entry.Datatype,
                            SwapData = (EcEniSlavePdo.ESwapDataType)entry.SwapData,
                            RootVarName = entry.RootVarName,
                            SortingOrder = entry.SortingOrder
                        }
                    );
                }
            }

            return pdoEntriesConv;
        }

        /// <summary>
        /// Makes pdos the new Pdos, then reconciles it into the ENI PDO list through the modifier.
        /// A failed update returns false with no notification.
        /// </summary>
        public bool WritePdos(List<Pdo> pdos, bool skipUpdateDependencies = false)
        {
            Pdos = pdos;

            bool updated;
            if (!EcListHelper.Update(_modifier, new ItemListPdo(Pdos), new EcEniSlavePdo.ItemListPdo(_slave.EniSlave.PdosData.Pdos), out updated))
            {
                return false;
            }

            // After a change, unless skipped, the device verifies its dependencies and the same
            // update is run a second time; the result of that second run is not checked.
            if (updated && !skipUpdateDependencies)
            {
                _slave.EniSlave.Device.VerifyUpdateDependencies();
                EcListHelper.Update(_modifier, new ItemListPdo(Pdos), new EcEniSlavePdo.ItemListPdo(_slave.EniSlave.PdosData.Pdos));
            }

            // A change raises EOnEditPdo and updates slave dependencies, with the skip flag passed
            // on; true is returned whether or not anything changed.
            if (updated)
            {
                _slave.Device.Notifier.Add(NotificationCode.EOnEditPdo, _slave);
                _slave.UpdateSlaveDependencies(skipUpdateDependencies);
            }

            return true;
        }

        /// <summary>
        /// The PDO must already be in Pdos; otherwise false is returned and nothing is written.
        /// </summary>
        public bool Write(Pdo pdo, List<uint> excluded, List<PdoEntry> pdoEntries, bool skipUpdateDependencies = false)
        {
            if (!Pdos.Contains(pdo))
            {
                return false;
            }

            if (excluded != null)
            {
                pdo.Excluded = excluded;
            }

            if (pdoEntries != null)
            {
                pdo.PdoEntries = pdoEntries;

                // Example: Virtual false and an empty new entry list make Virtual true; a null
                // Virtual stays null.
                if (pdo.Virtual != null)
                {
                    pdo.Virtual = pdo.PdoEntries.Count == 0;
                }
            }

            // This notification is added on every call, and WritePdos adds another when the update
            // reports a change.
            _slave.Device.Notifier.Add(NotificationCode.EOnEditPdo, _slave);
            return WritePdos(Pdos, skipUpdateDependencies);
        }

        /// <summary>
        /// Assigns the PDO to the first sync manager of its direction or clears its assignment,
        /// then writes all PDOs.
        /// </summary>
        public bool ChangeAssignment(Pdo pdo, bool isAssigned, bool skipUpdateDependencies = false)
        {
            // The recording is built in a lambda with the slave address, the PDO index and 1 for
            // assign or 0 for unassign.
            EcTestScriptManager.Rec(EcTestScriptManager.EcCmd.EChangePdoAssignment, () =>
            {
                return new object[] { _slave.Address, pdo.Index, isAssigned ? 1 : 0 };
            });

            if (isAssigned)
            {
                // Assigning an already assigned PDO fails; it is not moved to another sync
                // manager.
                if (pdo.Sm != null)
                {
                    return false;
                }

                SyncManager sm = SyncManagers.FirstOrDefault(s => s.Type == (pdo.IsOutput ? ESyncManagerType.EOutputs : ESyncManagerType.EInputs));
                if (sm == null)
                {
                    return false;
                }

                // Example: SyncManagers [MboxOut, MboxIn, Outputs, Inputs] and an input PDO give
                // Sm 3; sm came from this collection, so IndexOf returns its position.
                pdo.Sm = (uint)SyncManagers.IndexOf(sm);
            }
            else
            {
                // Unassigning a PDO that has no assignment fails.
                if (pdo.Sm == null)
                {
                    return false;
                }

                pdo.Sm = null;
            }

            return WritePdos(Pdos, skipUpdateDependencies);
        }

        /// <summary>
        /// Trial run only; nothing is changed or written.
        /// </summary>
        public bool CanMovePdo(Pdo pdo, int step)
        {
            return MovePdoInt(pdo, step, true);
        }

        /// <summary>
        /// The move result goes only to the assert and is not returned.
        /// </summary>
        public void MovePdo2(Pdo pdo, int step)
        {
            Logger.InternalError.Assert(MovePdoInt(pdo, step), string.Format("EcSlaveCfgPdo.MovePdo2(0x{0:X4} -> {1})", pdo.Index, step));
        }

        [Obsolete("MovePdo is deprecated, please use MovePdo2 instead.")]
        public bool MovePdo(Pdo pdo, int step, bool tryOnly = false)
        {
            return MovePdoInt(pdo, step, tryOnly);
        }

        /// <summary>
        /// Works on a copy of the PDOs of the same direction as pdo; despite its name, inputPdos
        /// holds the output PDOs when pdo is an output.
        /// </summary>
        private bool MovePdoInt(Pdo pdo, int step, bool tryOnly = false)
        {
            List<Pdo> inputPdos = pdo.IsOutput ? OutputPdos.ToList() : InputPdos.ToList();

            if (tryOnly)
            {
                List<Pdo> srcItems = new List<Pdo>();
                if (!EcListHelper.CanMoveItem(inputPdos, pdo, step, srcItems))
                {
                    return false;
                }

                // The move is refused if any item the helper collected in srcItems is
                // MDP-generated.
                if (srcItems.Any(p => p.MdpGenerated))
                {
                    return false;
                }

                return true;
            }

            if (!EcListHelper.MoveItem(inputPdos, pdo, step))
            {
                return false;
            }

            // The moved direction comes first and the other direction is appended, so after moving
            // an output PDO Pdos starts with the outputs, unlike the order Read produces.
            if (pdo.IsOutput)
            {
                inputPdos.AddRange(InputPdos);
            }
            else
            {
                inputPdos.AddRange(OutputPdos);
            }

            // Writes with dependency updates enabled.
            return WritePdos(inputPdos);
        }

        public bool CanMovePdoEntry(Pdo pdo, PdoEntry pdoEntry, int step)
        {
            return MovePdoEntryInt(pdo, pdoEntry, step, true);
        }

        public void MovePdoEntry2(Pdo pdo, PdoEntry pdoEntry, int step)
        {
            Logger.InternalError.Assert(MovePdoEntryInt(pdo, pdoEntry, step), string.Format("EcSlaveCfgPdo.MovePdoEntry2(0x{0:X4}:0x{1:X4}:{2} -> {3})", pdo.Index, pdoEntry.Index, pdoEntry.Subindex, step));
        }

        [Obsolete("MoveEntryPdo is deprecated, please use MoveEntryPdo2 instead.")]
        public bool MoveEntryPdo(Pdo pdo, PdoEntry pdoEntry, int step, bool tryOnly = false)
        {
            return MovePdoEntryInt(pdo, pdoEntry, step, tryOnly);
        }

        /// <summary>
        /// Moves within a copy of the entry list; when tryOnly is true the &amp;&amp; stops before
        /// Write, otherwise Write replaces the PDO's entries and writes all PDOs.
        /// </summary>
        private bool MovePdoEntryInt(Pdo pdo, PdoEntry pdoEntry, int step, bool tryOnly = false)
        {
            List<PdoEntry> pdoEntries = pdo.PdoEntries.ToList();
            return MoveItem(pdoEntries, pdoEntry, step, tryOnly) && (tryOnly || Write(pdo, null, pdoEntries));
        }

        /// <summary>
        /// Moves within the caller's list itself and writes nothing.
        /// </summary>
        public bool MovePdoEntry(List<PdoEntry> pdoEntries, PdoEntry pdoEntry, int step, bool tryOnly = false)
        {
            return MoveItem(pdoEntries, pdoEntry, step, tryOnly);
        }

        /// <summary>
        /// With tryOnly, CanMoveItem is called with null for the collected items, so no MDP check
        /// happens on this path.
        /// </summary>
        private bool MoveItem(System.Collections.IList items, object item, int step, bool tryOnly = false)
        {
            if (tryOnly)
            {
                return EcListHelper.CanMoveItem(items, item, step, null);
            }

            return EcListHelper.MoveItem(items, item, step);
        }

        /// <summary>
        /// Example: with 2 sync units, suIdx 2 or -1 returns false. Otherwise the unit is replaced
        /// in place and the whole list written.
        /// </summary>
        public bool UpdateSyncUnit(int suIdx, SyncUnit su, bool skipUpdateDependencies = false)
        {
            if (suIdx < 0 || SyncUnits.Count <= suIdx)
            {
                return false;
            }
            SyncUnits[suIdx] = su;

            return WriteSyncUnits(SyncUnits, skipUpdateDependencies);
        }

        /// <summary>
        /// Same flow as WritePdos without the device dependency check; a change raises
        /// EOnCyclicTasksTabChanged with no sender.
        /// </summary>
        public bool WriteSyncUnits(List<SyncUnit> syncUnits, bool skipUpdateDependencies = false)
        {
            SyncUnits = syncUnits;

            bool updated;
            if (!EcListHelper.Update(_modifierSu, new ItemListSyncUnit(SyncUnits), new EcEniSlavePdo.ItemListSyncUnit(_slave.EniSlave.PdosData.SyncUnits), out updated))
            {
                return false;
            }

            if (updated)
            {
                _slave.Device.Notifier.Add(NotificationCode.EOnCyclicTasksTabChanged, null);
                _slave.UpdateSlaveDependencies(skipUpdateDependencies);
            }

            return true;
        }

        public class PdoEntry : EcListHelper.IItem
        {
            public string Name { get; set; }

            public string CustomProcessVariableName { get; set; }

            public uint Index { get; set; }

            /// <summary>
            /// Null is treated as 0 when matching and displaying entries, but the hash below casts
            /// -1 to uint (4294967295), so null and 0 hash differently.
            /// </summary>
            public uint? Subindex { get; set; }

            public uint BitLen { get; set; }

            public string Comment { get; set; }

            public string Datatype { get; set; }

            public ESwapDataType SwapData { get; set; }

            public string RootVarName { get; set; }

            public uint SortingOrder { get; set; }

            /// <summary>
            /// Shallow copy; all fields are strings or value types, so the clone can be edited
            /// without affecting the original.
            /// </summary>
            public PdoEntry Clone()
            {
                return (PdoEntry)MemberwiseClone();
            }

            /// <summary>
            /// Example: Index 0x6000 with Subindex 1 gives "0x6000-0x0001"; the subindex part uses
            /// decimal digits padded to four.
            /// </summary>
            public string ToListItem()
            {
                return string.Format(
                    "0x{0:X4}-0x{1:D4}",
                    Index,
                    Subindex ?? 0);
            }

            /// <summary>
            /// Hash of the concatenated field text, with empty strings left out; Pdo.ToHashItem
            /// chains these numbers for its entries.
            /// </summary>
            public int ToHashItem()
            {
                return (
                    ((string.IsNullOrEmpty(Name)) ? "" : Name) +
                    ((string.IsNullOrEmpty(CustomProcessVariableName)) ? "" : CustomProcessVariableName) +
                    Index +
                    unchecked((uint)((int?)Subindex ?? -1)) +
                    BitLen +
                    ((string.IsNullOrEmpty(Comment)) ? "" : Comment) +
                    Datatype +
                    SwapData +
                    ((string.IsNullOrEmpty(RootVarName)) ? "" : RootVarName) +
                    SortingOrder
                ).GetHashCode();
            }

            public override string ToString()
            {
                // Example: Index 0x7010, Subindex 2, Name "Out" gives "0x7010:02: Out".
                return string.Format("0x{0:X4}:{1:D2}: {2}", Index, Subindex ?? 0, Name ?? "---");
            }
        }

        /// <summary>
        /// Copied from the ENI data in Create; null sizes stay null.
        /// </summary>
        public class SyncManager
        {
            public ESyncManagerType Type { get; set; }

            public uint? DefaultSize { get; set; }

            public uint? MinSize { get; set; }

            public uint? MaxSize { get; set; }
        }

        /// <summary>
        /// Idx is the unit's position in the ENI sync unit list and is used to index back into it.
        /// </summary>
        public class SyncUnit : EcListHelper.IItem
        {
            public int Idx { get; set; }
            public string Content { get; set; }
            public uint CyclicTaskIdx { get; set; }

            /// <summary>
            /// Example: Idx 10 gives "0x000A".
            /// </summary>
            public string ToListItem()
            {
                return string.Format(
                    "0x{0:X4}",
                    Idx);
            }

            /// <summary>
            /// Example: Idx 1, CyclicTaskIdx 0 and null Content hash the text "10".
            /// </summary>
            public int ToHashItem()
            {
                return (
                    "" +
                    Idx +
                    CyclicTaskIdx +
                    ((string.IsNullOrEmpty(Content)) ? "" : Content)
                ).GetHashCode();
            }
        }

        public class Fmmu
        {
            public EFmmuType Type { get; set; }

            public uint? Sm { get; set; }

            public uint? Su { get; set; }
        }

        /// <summary>
        /// Values are produced by numeric casts from the ENI type; changing the numbers changes how
        /// ENI data is read.
        /// </summary>
        public enum ESyncManagerType
        {
            /// <summary>Undefined type</summary>
            EUndefined = 0,

            EMboxOut = 1,

            EMboxIn = 2,

            EOutputs = 3,

            EInputs = 4
        }

        /// <summary>
        /// Filled by numeric cast in Create, so the numbers must match the ENI FMMU types.
        /// </summary>
        public enum EFmmuType
        {
            /// <summary>Undefined type</summary>
            EUndefined = 0,

            EOutputs = 1,

            EInputs = 2,

            EMboxstate = 3
        }

        /// <summary>
        /// Cast by number in both directions of entry conversion, so the values must match the ENI
        /// enum.
        /// </summary>
        public enum ESwapDataType
        {
            ENoSwap = 0,

            ESwapHbLb = 1,

            ESwapHwLw = 2,

            ESwapBoth = 3
        }
    }
}
