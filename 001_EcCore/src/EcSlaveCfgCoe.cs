/*
 * Keeps an editable per-slave copy of the CoE init commands and object dictionary entries of a
 * slave, mirrored from the slave's ENI data in _slave.EniSlave.CoeData. The first Read copies each
 * ENI init command into a config InitCmd, and later Read calls sync the config list from ENI
 * through EcListHelper.Update. Add, edit, move and remove change the config list, and
 * WriteInitCmds then pushes it back to ENI in the opposite direction. Modifier does the per-item
 * conversion for both directions, and ItemListInitCmd wraps a config list for EcListHelper. Object
 * dictionary entries are built lazily from ENI and dropped by Read when the ENI entry count
 * differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcCore
{
    public class EcSlaveCfgCoe
    {
        private readonly EcSlave _slave;
        private readonly Modifier _modifier;
        /// <summary>
        /// Null means not loaded yet; the InitCmds getter and Read both treat null as the signal to
        /// copy fresh from ENI.
        /// </summary>
        private List<InitCmd> _initCmds;
        /// <summary>
        /// Null means OdEntries rebuilds from ENI on its next access; Read sets it back to null
        /// when the ENI entry count no longer matches.
        /// </summary>
        private List<OdEntry> _odEntries;

        /// <summary>
        /// The first get runs Read, so reading this property can populate it from ENI. The setter
        /// only replaces the list and does no sync; WriteInitCmds uses it just before pushing the
        /// list to ENI.
        /// </summary>
        public List<InitCmd> InitCmds
        {
            get
            {
                if (_initCmds == null)
                {
                    Read();
                }
                return _initCmds;
            }
            set { _initCmds = value; }
        }

        /// <summary>
        /// Built once and cached. It is only rebuilt after the field becomes null, through the
        /// setter or through Read's count check.
        /// </summary>
        public List<OdEntry> OdEntries
        {
            get
            {
                if (_odEntries == null)
                {
                    _odEntries = new List<OdEntry>();
                    foreach (var coeEntry in  _slave.EniSlave.CoeData.OdEntries)
                    {
                        var entry = new OdEntry{Name = coeEntry.Name, Index = coeEntry.Index};
                        foreach (var coeSubEntry in coeEntry.SubEntries)
                        {
                            // The ENI sub entry passed to the constructor is kept so that the
                            // value conversion methods of OdSubEntry can delegate to it.
                            var subEntry = new OdSubEntry(coeSubEntry)
                            {
                                Parent = entry,
                                Name = coeSubEntry.Name,
                                SubIndex = coeSubEntry.SubIndex,
                                Value = coeSubEntry.Value,
                                Unit = coeSubEntry.Unit,
                                EnumValues = coeSubEntry.EnumValues,
                                ValueAsString = coeSubEntry.ValueAsString,
                                Type = coeSubEntry.Type,
                                TypeAsString = coeSubEntry.TypeAsString,
                                Flags = coeSubEntry.Flags,
                                FlagsAsString = coeSubEntry.FlagsAsString
                            };
                            entry.SubEntries.Add(subEntry);
                        }
                        _odEntries.Add(entry);
                    }
                }
                return _odEntries;
            }
            set { _odEntries = value; }
        }

        /// <summary>
        /// Private so that callers go through Create, which rejects a null slave before
        /// _slave.EniSlave is read here.
        /// </summary>
        private EcSlaveCfgCoe(EcSlave slave)
        {
            _slave = slave;
            // The Modifier constructor throws ArgumentNullException if slave.EniSlave is null, so
            // a slave without ENI data cannot be wrapped.
            _modifier = new Modifier(slave, _slave.EniSlave);
        }

        public static EcSlaveCfgCoe Create(EcSlave slave)
        {
            // When the check fails, null is returned instead of an instance, so callers must
            // handle a null result.
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCoe: slave is null!")) return null;
            return new EcSlaveCfgCoe(slave);
        }

        /// <summary>
        /// On the first call this copies every ENI command into a new config list. On later calls
        /// it updates the existing config list in place from ENI. In both cases it then checks
        /// whether the cached object dictionary is stale.
        /// </summary>
        public void Read()
        {
            if (_initCmds == null)
            {
                _initCmds = new List<InitCmd>();
                foreach (var coeInitCmd in _slave.EniSlave.CoeData.InitCmds)
                {
                    var initCmd = new InitCmd
                    {
                        Fixed = coeInitCmd.Fixed,
                        CompleteAccess = coeInitCmd.CompleteAccess,
                        Ccs = coeInitCmd.Ccs,
                        Index = coeInitCmd.Index,
                        SubIndex = coeInitCmd.SubIndex,
                        Data = coeInitCmd.Data,
                        Comment = coeInitCmd.Comment
                    };
                    foreach (var coeItem in coeInitCmd.Transition)
                    {
                        // The transitions are cast by numeric value between two different
                        // ETransition enums, so both enums must keep matching underlying values.
                        initCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)coeItem);
                    }
                    _initCmds.Add(initCmd);
                }
            }
            else
            {
                // Direction is ENI to config: the ENI list is the source and the config list is
                // the destination, so Modifier's config-side branches add, copy into, remove or
                // reorder InitCmd items. InitCmds does not re-enter Read here because _initCmds is
                // already non-null.
                EcListHelper.Update(_modifier, new EcEniSlaveCoe.ItemListInitCmd(_slave.EniSlave.CoeData.InitCmds), new ItemListInitCmd(InitCmds));
            }
            // Only the counts are compared, so an ENI change that keeps the same number of entries
            // leaves the cached list as it was. A list that is still null stays null.
            if (_odEntries != null && _odEntries.Count != _slave.EniSlave.CoeData.OdEntries.Count)
            {
                _odEntries = null;
            }
        }

        /// <summary>
        /// Matches on Index and SubIndex only and returns the first hit. If two ENI commands share
        /// an address, the later one is never found. Returns null when nothing matches or when
        /// either argument fails the null check.
        /// </summary>
        public static EcEniEngine.EcEniSlaveCoe.InitCmd FindEniInitCmd(EcEniSlave eniSlave, InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcEniSlaveCoe.FindEniInitCmd(): eniSlave is null!")) return null;
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveCoe.FindEniInitCmd(): initCmd is null!")) return null;
            return eniSlave.CoeData.InitCmds.FirstOrDefault(c => c.Index == initCmd.Index && c.SubIndex == initCmd.SubIndex);
        }

        /// <summary>
        /// Builds a new, detached ENI command from a config command. Nothing is added to any ENI
        /// list here.
        /// </summary>
        public static EcEniSlaveCoe.InitCmd CreateEniInitCmd(InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveCoe.CreateEniInitCmd(): initCmd is null!")) return null;
            var eniInitCmd = new EcEniEngine.EcEniSlaveCoe.InitCmd
            {
                Fixed = initCmd.Fixed,
                CompleteAccess = initCmd.CompleteAccess,
                Ccs = initCmd.Ccs,
                Index = initCmd.Index,
                SubIndex = initCmd.SubIndex,
                Data = initCmd.Data,
                Comment = initCmd.Comment,
            };
            foreach (var transition in initCmd.Transition)
            {
                eniInitCmd.Transition.Add((EcEniSlaveInitCmd.ETransition)transition);
            }
            return eniInitCmd;
        }

        /// <summary>
        /// Despite its name, this overload goes the other way and builds a config InitCmd from an
        /// ENI command.
        /// </summary>
        public static InitCmd CreateEniInitCmd(EcEniEngine.EcEniSlaveCoe.InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveCoe.CreateEniInitCmd(): initCmd is null!")) return null;
            var initcmd = new InitCmd
            {
                Fixed = initCmd.Fixed,
                CompleteAccess = initCmd.CompleteAccess,
                Ccs = initCmd.Ccs,
                Index = initCmd.Index,
                SubIndex = initCmd.SubIndex,
                Data = initCmd.Data,
                Comment = initCmd.Comment,
            };
            foreach (var transition in initCmd.Transition)
            {
                initcmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)transition);
            }
            return initcmd;
        }

        /// <summary>
        /// Appends at the end of the list. The whole list is then written, so Update detects the
        /// new item and creates its ENI counterpart through Modifier.AddListItem.
        /// </summary>
        public bool AddInitCmd(InitCmd initCmd)
        {
            InitCmds.Add(initCmd);
            return WriteInitCmds(InitCmds);
        }

        /// <summary>
        /// The command is expected to be already changed in place. This only checks that it belongs
        /// to the list, then re-syncs the whole list so the changes reach ENI.
        /// </summary>
        public bool EditInitCmd(InitCmd initCmd)
        {
            if (!InitCmds.Contains(initCmd))
            {
                return false;
            }
            return WriteInitCmds(InitCmds);
        }
        /// <summary>
        /// A dry run: the list is left unchanged and nothing is written.
        /// </summary>
        public bool CanMoveInitCmd(InitCmd initCmd, int step)
        {
            return MoveInitCmdInt(initCmd, step, true);
        }

        public void MoveInitCmd2(InitCmd initCmd, int step)
        {
            // This returns nothing; a failed move is only reported through the assertion, which
            // uses the command's generated name.
            Logger.InternalError.Assert(MoveInitCmdInt(initCmd, step, false), $"EcSlaveCfgCoe.MoveInitCmd2({initCmd.GenerateName()} -> {step})");
        }

        [Obsolete("MoveInitCmd is deprecated, please use MoveInitCmd2 instead.")]
        public bool MoveInitCmd(InitCmd initCmd, int step, bool tryOnly = false)
        {
            return MoveInitCmdInt(initCmd, step, tryOnly);
        }

        /// <summary>
        /// Only the tryOnly path looks at Fixed neighbours. The real move relies on
        /// EcListHelper.MoveItem alone, then writes the reordered list to ENI.
        /// </summary>
        private bool MoveInitCmdInt(InitCmd initCmd, int step, bool tryOnly = false)
        {
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcSlaveCoe.MoveInitCmd(): initCmd is null!")) return false;
            if (tryOnly)
            {
                var neighbors = new List<InitCmd>();
                if (!EcListHelper.CanMoveItem(InitCmds, initCmd, step, neighbors))
                {
                    return false;
                }
                // CanMoveItem collects the commands the moved item would pass. For example, step 1
                // with the next command marked Fixed returns false, so Fixed commands cannot be
                // jumped over.
                return neighbors.All(c => c.Fixed == false);
            }
            if (!EcListHelper.MoveItem(InitCmds, initCmd, step))
            {
                return false;
            }
            return WriteInitCmds(InitCmds);
        }

        public bool RemoveInitCmd(InitCmd initCmd)
        {
            if (!InitCmds.Contains(initCmd))
            {
                return false;
            }
            // After the Contains check, Remove drops only the first matching occurrence before the
            // list is written back.
            InitCmds.Remove(initCmd);
            return WriteInitCmds(InitCmds);
        }

        /// <summary>
        /// Replaces the stored list and then syncs config to ENI, the reverse of Read. It returns
        /// false only when Update fails. The tab-changed notification and the dependency update run
        /// only when something actually changed. skipUpdateDependencies is passed through
        /// unchanged.
        /// </summary>
        public bool WriteInitCmds(List<InitCmd> initCmds, bool skipUpdateDependencies = false)
        {
            InitCmds = initCmds;
            bool changed;
            if (!EcListHelper.Update(_modifier, new ItemListInitCmd(InitCmds), new EcEniSlaveCoe.ItemListInitCmd(_slave.EniSlave.CoeData.InitCmds), out changed))
            {
                return false;
            }
            if (changed)
            {
                _slave.Device.Notifier.Add(NotificationCode.EOnInitCmdTabChanged, _slave);
                _slave.UpdateSlaveDependencies(skipUpdateDependencies);
            }
            return true;
        }

        /// <summary>
        /// True only when a matching ENI command exists and CoeData marks it as generated-only.
        /// Modifier leaves such commands untouched on edit and on remove.
        /// </summary>
        public bool IsGeneratedOnlyInitCmd(InitCmd initCmd)
        {
            var eniInitCmd = FindEniInitCmd(_slave.EniSlave, initCmd);
            if (eniInitCmd == null) return false;
            return _slave.EniSlave.CoeData.IsGeneratedOnlyInitCmd(eniInitCmd);
        }

        /// <summary>
        /// Adapter that gives EcListHelper indexed access to a config list. Changes act directly on
        /// the wrapped list instance, so they show up in whatever holds that list, such as
        /// InitCmds.
        /// </summary>
        public class ItemListInitCmd : EcListHelper.IItemList
        {
            private readonly List<InitCmd> _list;

            public ItemListInitCmd(List<InitCmd> list)
            {
                // A failed list check throws instead of producing a wrapper with no list.
                if (Logger.InternalError.AssertListArgument(list, "EcSlaveCfgCoe.ItemListInitCmd: list is null!")) throw new ArgumentNullException("list");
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

            public void Add(InitCmd initCmd)
            {
                _list.Add(initCmd);
            }

            public void AddRange(IEnumerable<InitCmd> initCmd)
            {
                _list.AddRange(initCmd);
            }

            public void Remove(InitCmd initCmd)
            {
                _list.Remove(initCmd);
            }
        }

        /// <summary>
        /// The runtime types of the arguments select the direction. A config InitCmd source means
        /// the ENI data is changed, and an ENI InitCmd source means the config side is changed.
        /// </summary>
        public class Modifier : EcListHelper.IItemListModifier
        {
            private readonly EcSlave _slave;
            private readonly EcEniSlave _eniSlave;

            public Modifier(EcSlave slave, EcEniSlave eniSlave)
            {
                if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgCoe.Modifier: slave is null!")) throw new ArgumentNullException("slave");
                if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgCoe.Modifier: eniSlave is null!")) throw new ArgumentNullException("eniSlave");
                
                _slave = slave;
                _eniSlave = eniSlave;
            }

            /// <summary>
            /// A config item is converted and added to CoeData, and the items argument is ignored
            /// in that case. An ENI item is converted and appended to the config list only when
            /// items is the config wrapper. Any other combination returns false.
            /// </summary>
            public bool AddListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
            {
                if (item is InitCmd)
                {
                    var entry = item as InitCmd;
                    var eniEntry = new EcEniSlaveCoe.InitCmd
                    {
                        Fixed = entry.Fixed,
                        CompleteAccess = entry.CompleteAccess,
                        Ccs = entry.Ccs,
                        Index = entry.Index,
                        SubIndex = entry.SubIndex,
                        Data = entry.Data,
                        Comment = entry.Comment,
                    };
                    foreach (var bitState in entry.Transition)
                    {
                        eniEntry.Transition.Add((EcEniSlaveInitCmd.ETransition)bitState);
                    }
                    return _eniSlave.CoeData.AddInitCmd(eniEntry);
                }
                else if (items is ItemListInitCmd && item is EcEniEngine.EcEniSlaveCoe.InitCmd)
                {
                    var configList = items as ItemListInitCmd;
                    var eniEntry = item as EcEniEngine.EcEniSlaveCoe.InitCmd;
                    var cfgEntry = new InitCmd
                    {
                        Fixed = eniEntry.Fixed,
                        CompleteAccess = eniEntry.CompleteAccess,
                        Ccs = eniEntry.Ccs,
                        Index = eniEntry.Index,
                        SubIndex = eniEntry.SubIndex,
                        Data = eniEntry.Data,
                        Comment = eniEntry.Comment,
                    };
                    foreach (var transition in eniEntry.Transition)
                    {
                        cfgEntry.Transition.Add((EcSlaveCfgInitCmd.ETransition)transition);
                    }
                    configList.Add(cfgEntry);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Copies every field from src to dst in the direction given by the types. Transitions
            /// are cleared and re-added rather than merged.
            /// </summary>
            public bool EditListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
            {
                if (src is InitCmd && dst is EcEniEngine.EcEniSlaveCoe.InitCmd)
                {
                    var entry = src as InitCmd;
                    var eniEntry = dst as EcEniEngine.EcEniSlaveCoe.InitCmd;
                    // Generated-only ENI commands report success without being changed, so they
                    // keep their generated content.
                    if (_eniSlave.CoeData.IsGeneratedOnlyInitCmd(eniEntry)) return true;
                    eniEntry.Fixed = entry.Fixed;
                    eniEntry.CompleteAccess = entry.CompleteAccess;
                    eniEntry.Ccs = entry.Ccs;
                    eniEntry.Index = entry.Index;
                    eniEntry.SubIndex = entry.SubIndex;
                    eniEntry.Comment = entry.Comment;
                    eniEntry.Data = entry.Data;
                    eniEntry.Transition.Clear();
                    foreach (var bitState in entry.Transition)
                    {
                        eniEntry.Transition.Add((EcEniSlaveInitCmd.ETransition)bitState);
                    }
                    return _eniSlave.CoeData.EditInitCmd(eniEntry);
                }
                else if (src is EcEniEngine.EcEniSlaveCoe.InitCmd && dst is InitCmd)
                {
                    var eniEntry = src as EcEniEngine.EcEniSlaveCoe.InitCmd;
                    var entry = dst as InitCmd;
                    entry.Fixed = eniEntry.Fixed;
                    entry.CompleteAccess = eniEntry.CompleteAccess;
                    entry.Ccs = eniEntry.Ccs;
                    entry.Index = eniEntry.Index;
                    entry.SubIndex = eniEntry.SubIndex;
                    entry.Comment = eniEntry.Comment;
                    entry.Data = eniEntry.Data;
                    entry.Transition.Clear();
                    foreach (var bitState in eniEntry.Transition)
                    {
                        entry.Transition.Add((EcSlaveCfgInitCmd.ETransition)bitState);
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// An ENI item is removed from CoeData unless it is generated-only; in that case it is
            /// kept and true is returned so the update carries on. A config item is removed from
            /// the wrapper list.
            /// </summary>
            public bool RemoveListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
            {
                if (item is EcEniEngine.EcEniSlaveCoe.InitCmd)
                {
                    var eniItem = item as EcEniEngine.EcEniSlaveCoe.InitCmd;
                    if (_eniSlave.CoeData.IsGeneratedOnlyInitCmd(eniItem)) return true;
                    return _eniSlave.CoeData.RemoveInitCmd(eniItem);
                }
                else if (items is ItemListInitCmd && item is InitCmd)
                {
                    var plcItems = items as ItemListInitCmd;
                    var plcItem = item as InitCmd;
                    plcItems.Remove(plcItem);
                    return true;
                }
                return false;
            }

            public bool EqualsListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
            {
                // Items count as equal when their properties match, with InfoCommandObject
                // excluded from the comparison.
                return EcListHelper.PropertiesEquals(src, dst, "InfoCommandObject");
            }

            /// <summary>
            /// Reorders the destination to match src. The ENI side reorders through MoveInitCmds,
            /// while the config side is cleared and refilled. Elements of the wrong type become
            /// null through the as cast.
            /// </summary>
            public bool UpdateListItems(EcListHelper.IItem[] src, EcListHelper.IItemList dst)
            {
                if (dst is EcEniSlaveCoe.ItemListInitCmd)
                {
                    _eniSlave.CoeData.MoveInitCmds(src.Select(initCmd => initCmd as EcEniSlaveCoe.InitCmd));
                    return true;
                }
                else if (dst is ItemListInitCmd)
                {
                    var cfgmapItem = dst as ItemListInitCmd;
                    cfgmapItem.Clear();
                    cfgmapItem.AddRange(src.Select(initCmd => initCmd as InitCmd));
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gives the class the element name CoeInitCmd when it is XML serialized.
        /// </summary>
        [XmlType("CoeInitCmd")]
        public class InitCmd : EcSlaveCfgInitCmd
        {
            public bool Fixed { get; set; }
            public bool CompleteAccess { get; set; }
            public uint Ccs { get; set; }
            public uint Index { get; set; }
            public uint SubIndex { get; set; }

            public InitCmd()
            {
                // New commands start with Ccs set to 1.
                Ccs = 1;
            }

            /// <summary>
            /// For example, Index 0x1C12 and SubIndex 1 give "0x1C12:001". Index values above
            /// 0xFFFF print more than four hex digits.
            /// </summary>
            public override string GenerateName()
            {
                return $"0x{Index:X4}:{SubIndex:D3}";
            }

            public override String ToListItem()
            {
                return $"0x{Index:X4}:{SubIndex:D3}";
            }

            /// <summary>
            /// Joins the base hash with each field into one string, with bools written as True or
            /// False, and hashes that string. A change to any of these fields usually changes the
            /// result, but collisions remain possible.
            /// </summary>
            public override int ToHashItem()
            {
                return ("" + base.ToHashItem() + Fixed + CompleteAccess + Ccs + Index + SubIndex).GetHashCode();
            }
        }
        public class OdEntry
        {
            public String Name { get; set; }
            public UInt32 Index { get; set; }
            public List<OdSubEntry> SubEntries { get; set; }

            public OdEntry()
            {
                SubEntries = new List<OdSubEntry>();
            }
            public override String ToString()
            {
                // For example, Index 0x6000, Name "Inputs" and three sub entries give
                // "0x6000:Inputs (3)".
                return $"0x{Index:X}:{Name} ({SubEntries.Count})";
            }
        }


        /// <summary>
        /// The copied properties are for display. Value conversions delegate to the ENI sub entry
        /// captured at construction, so they follow that entry's data type.
        /// </summary>
        public class OdSubEntry
        {
            private readonly EcEniSlaveCoe.CoeOdSubEntry _coeOdObject;
            public OdEntry Parent { get; set; }
            public String Name { get; set; }
            public UInt32 SubIndex { get; set; }
            public Object Value { get; set; }
            public String Unit { get; set; }
            public String ValueAsString { get; set; }
            public EcEniCoeOdDataType Type { get; set; }
            public String TypeAsString { get; set; }
            public List<EcEniSlaveCoe.ECoeOdFlags> Flags { get; set; }
            public String FlagsAsString { get; set; }
            public IEnumerable<EcEniCoeOdEnumConstant> EnumValues { get; set; }

            public OdSubEntry(EcEniSlaveCoe.CoeOdSubEntry coeOdObject)
            {
                _coeOdObject = coeOdObject;
            }

            public override string ToString()
            {
                // SubIndex is padded to two digits, so 5 prints as "05".
                return $"{SubIndex:D2} {Name} ({TypeAsString})";
            }

            public string ValueToByteArrayString(object newValue)
            {
                return _coeOdObject.ValueToByteArrayString(newValue);
            }

            public object ByteArrayStringToValue(string newValue)
            {
                return _coeOdObject.ByteArrayStringToValue(newValue);
            }

            public string ValueToString(object newValue)
            {
                return _coeOdObject.ValueToString(newValue);
            }

            public string ValueToFormattedString(object newValue)
            {
                return _coeOdObject.ValueToFormattedString(newValue);
            }
        }
    }
}
