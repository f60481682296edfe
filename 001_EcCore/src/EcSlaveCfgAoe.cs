/*
 * Keeps an editable copy of one slave's AoE init commands and net-id settings and syncs it with
 * the AoeData of the slave's EniSlave. Create constructs the object and calls Read, which copies
 * the ENI init commands into local InitCmd objects and then reconciles both lists through
 * EcListHelper.Update. The add, edit, move and remove methods change InitCmds in place and then
 * call WriteInitCmds. WriteInitCmds pushes the local list back into the ENI data through the same
 * Modifier, and raises EOnInitCmdTabChanged only when values changed. Write copies Settings into
 * the ENI settings and always notifies.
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
    public class EcSlaveCfgAoe
    {

        #region ++++++++++++++++++++++ Properties ++++++++++++++++++++++++++

        /// <summary>
        /// Write replaces this whole object when it is given an argument. Read only overwrites its
        /// two fields in place.
        /// </summary>
        public AoeSettings Settings { get; private set; }

        /// <summary>
        /// WriteInitCmds stores the caller's list itself, so later Add, Remove and Move calls
        /// change that caller-owned list.
        /// </summary>
        public List<InitCmd> InitCmds { get; set; }

        #endregion

        #region ++++++++++++++++++++++ Methods +++++++++++++++++++++++++++++

        #region ++++ Init ++++
        private readonly EcSlave _slave;
        /// <summary>
        /// Null when the slave had no EniSlave at construction. Read and WriteInitCmds then build a
        /// new Modifier from the current EniSlave on each call.
        /// </summary>
        private readonly Modifier _modifier;

        private EcSlaveCfgAoe(EcSlave slave)
        {
            _slave = slave;
            // The modifier is bound to the EniSlave present at construction, if any. Any later sync
            // writes to that same instance.
            _modifier = _slave.EniSlave != null ? new Modifier(slave, _slave.EniSlave) : null;
            InitCmds = new List<InitCmd>();
            Settings = new AoeSettings();
        }

        /// <summary>
        /// When the assertion on slave fails, this returns null and constructs nothing.
        /// </summary>
        public static EcSlaveCfgAoe Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveAoe: slave is null!")) return null;

            var result = new EcSlaveCfgAoe(slave);
            // Read runs at once, so a new object already mirrors the ENI init commands and
            // settings.
            result.Read();
            return result;
        }

        #endregion

        #region ++++ Slave configuration ++++
        public void Read()
        {
            // Without an EniSlave there is nothing to copy, and InitCmds and Settings keep their
            // current values.
            if (_slave.EniSlave == null)
            {
                return;
            }

            // A new list is built rather than clearing the old one, so lists handed out earlier
            // through InitCmds are left untouched.
            var newInitCmds = new List<InitCmd>();
            foreach (var eniSlaveInitCmd in _slave.EniSlave.AoeData.InitCmds)
            {
                var newSlaveInitCmd = new InitCmd()
                {
                    Data = eniSlaveInitCmd.Data,
                    Comment = eniSlaveInitCmd.Comment,
                    Fixed = eniSlaveInitCmd.Fixed
                };
                foreach (var t in eniSlaveInitCmd.Transition)
                {
                    // The cast maps by numeric value, so the two ETransition enums must keep
                    // matching underlying values.
                    newSlaveInitCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)t);
                }
                newInitCmds.Add(newSlaveInitCmd);
            }
            InitCmds = newInitCmds;

            // The ENI list is passed first and the local list second, the reverse of the order in
            // WriteInitCmds. The Modifier's UpdateListItems accepts only the local list as a bulk
            // destination.
            EcListHelper.Update(_modifier ?? new Modifier(_slave, _slave.EniSlave),
                new EcEniSlaveAoe.ItemListInitCmd(_slave.EniSlave.AoeData.InitCmds),
                new ItemListInitCmd(InitCmds));

            // The byte array is assigned by reference, so the local and ENI settings share one
            // NetId array until either side replaces it.
            Settings.NetId = _slave.EniSlave.AoeData.Settings.NetId;
            Settings.UserdefinedNetId = _slave.EniSlave.AoeData.Settings.UserdefinedNetId;
        }

        /// <summary>
        /// A non-null argument replaces Settings before the copy. Without one, the current Settings
        /// are written again. The notification and dependency update happen even when nothing
        /// differs, and the method returns true on every path.
        /// </summary>
        public bool Write(AoeSettings settings = null, bool skipUpdateDependencies = false)
        {
            if (settings != null)
            {
                Settings = settings;
            }
            // This chooses the local-to-ENI overload of ConvertSettings, because the first
            // argument is the local AoeSettings.
            ConvertSettings(Settings, _slave.EniSlave.AoeData.Settings);
            _slave.EniSlave.AoeData.Write(_slave.EniSlave.AoeData.Settings);
            _slave.Device.Notifier.Add(NotificationCode.EOnInitCmdTabChanged, null);
            _slave.UpdateSlaveDependencies(skipUpdateDependencies);
            return true;
        }

        /// <summary>
        /// This takes ownership of initCmds as the new InitCmds. It returns false only when
        /// EcListHelper.Update fails, and in that case it sends no notification.
        /// </summary>
        public bool WriteInitCmds(List<InitCmd> initCmds, bool skipUpdateDependencies = false)
        {
            InitCmds = initCmds;

            bool valuesChanged;
            if (EcListHelper.Update(_modifier ?? new Modifier(_slave, _slave.EniSlave),
                new ItemListInitCmd(InitCmds),
                new EcEniSlaveAoe.ItemListInitCmd(_slave.EniSlave.AoeData.InitCmds),
                out valuesChanged) == false) return false;

            // The notification and dependency update run only when the update reports a real
            // difference, so writing an unchanged list is silent.
            if (valuesChanged)
            {
                _slave.Device.Notifier.Add(NotificationCode.EOnInitCmdTabChanged, null);
                _slave.UpdateSlaveDependencies(skipUpdateDependencies);
            }

            return true;
        }

        #endregion

        #region ++++ Settings ++++

        /// <summary>
        /// This returns true when the two objects differ in any compared property. A null exclusion
        /// name means no property is skipped.
        /// </summary>
        public static bool SettingsChanged(AoeSettings settings1, AoeSettings settings2)
        {
            return EcListHelper.PropertiesEquals(settings1, settings2, null) == false;
        }

        /// <summary>
        /// This returns a new local snapshot of the ENI settings, or null when the assertion on
        /// eniSlave fails.
        /// </summary>
        public static AoeSettings CreateSettings(EcEniSlave eniSlave)
        {
            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgAoe.CreateSettings(): eniSlave is null!")) return null;

            var settings = new AoeSettings();
            ConvertSettings(eniSlave.AoeData.Settings, settings);
            return settings;
        }

        /// <summary>
        /// The direction follows the parameter types: the local settings are copied into the ENI
        /// settings. NetId is shared by reference, not copied element by element.
        /// </summary>
        internal static void ConvertSettings(AoeSettings settings, EcEniSlaveAoe.AoeSettings eniSettings)
        {
            if (Logger.InternalError.AssertArgument(settings != null, "EcSlaveCfgAoe.ConvertSettings(): settings is null!")) return;
            if (Logger.InternalError.AssertArgument(eniSettings != null, "EcSlaveCfgAoe.ConvertSettings(): eniSettings is null!")) return;

            eniSettings.NetId = settings.NetId;
            eniSettings.UserdefinedNetId = settings.UserdefinedNetId;
        }

        /// <summary>
        /// In this overload the roles are the other way round. The parameter named settings is the
        /// ENI source and eniSettings is the local destination.
        /// </summary>
        internal static void ConvertSettings(EcEniSlaveAoe.AoeSettings settings, AoeSettings eniSettings)
        {
            if (Logger.InternalError.AssertArgument(settings != null, "EcSlaveCfgAoe.ConvertSettings(): settings is null!")) return;
            if (Logger.InternalError.AssertArgument(eniSettings != null, "EcSlaveCfgAoe.ConvertSettings(): eniSettings is null!")) return;

            eniSettings.NetId = settings.NetId;
            eniSettings.UserdefinedNetId = settings.UserdefinedNetId;
        }

        #endregion

        #region ++++ InitCmds ++++

        /// <summary>
        /// This builds a detached ENI init command with the same Data, Comment, Fixed and
        /// transitions. It is not added to any slave.
        /// </summary>
        public static EcEniSlaveAoe.InitCmd CreateEniInitCmd(InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveAoe.CreateEniInitCmd(): initCmd is null!")) return null;

            var result = new EcEniSlaveAoe.InitCmd()
            {
                Data = initCmd.Data,
                Comment = initCmd.Comment,
                Fixed = initCmd.Fixed
            };
            foreach (var t in initCmd.Transition)
            {
                result.Transition.Add((EcEniSlaveInitCmd.ETransition)t);
            }
            return result;
        }

        /// <summary>
        /// Duplicates are not checked. Adding the same object twice places two references in the
        /// list before the write.
        /// </summary>
        public bool AddInitCmd(InitCmd initCmd)
        {
            InitCmds.Add(initCmd);
            return WriteInitCmds(InitCmds);
        }

        /// <summary>
        /// The caller changes the object first. This only checks that the object is still in
        /// InitCmds and then resyncs the whole list.
        /// </summary>
        public bool EditInitCmd(InitCmd initCmd)
        {
            if (!InitCmds.Contains(initCmd)) return false;

            return WriteInitCmds(InitCmds);
        }

        /// <summary>
        /// Matching uses only Comment and Fixed, not Data. When two ENI commands share both values,
        /// the first in list order is returned.
        /// </summary>
        public static EcEniSlaveAoe.InitCmd FindEniInitCmd(EcEniSlave eniSlave, InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcEniSlaveAoe.FindEniInitCmd(): eniSlave is null!")) return null;
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveAoe.FindEniInitCmd(): initCmd is null!")) return null;

            return eniSlave.AoeData.InitCmds.FirstOrDefault(c => string.Equals(c.Comment, initCmd.Comment) &&
                                                                 c.Fixed == initCmd.Fixed);
        }

        /// <summary>
        /// This is a dry run: nothing moves and nothing is written.
        /// </summary>
        public bool CanMoveInitCmd(InitCmd initCmd, int step)
        {
            return MoveInitCmdInt(initCmd, step, true);
        }

        /// <summary>
        /// A failed move is reported through the internal-error assert instead of a return value.
        /// </summary>
        public void MoveInitCmd2(InitCmd initCmd, int step)
        {
            Logger.InternalError.Assert(MoveInitCmdInt(initCmd, step, false), "EcSlaveCfgAoe.MoveInitCmd2(" + initCmd.GenerateName() + " -> " + step + ")");
        }

        [Obsolete("MoveInitCmd is deprecated, please use MoveInitCmd2 instead.")]
        public bool MoveInitCmd(InitCmd initCmd, int step, bool tryOnly = false)
        {
            return MoveInitCmdInt(initCmd, step, tryOnly);
        }

        /// <summary>
        /// In try mode the move is refused if any command that CanMoveItem collects in
        /// movedInitCmds is Fixed. For example, a step that would pass one Fixed command returns
        /// false.
        /// </summary>
        private bool MoveInitCmdInt(InitCmd initCmd, int step, bool tryOnly = false)
        {
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcSlaveAoe.MoveInitCmd(): initCmd is null!")) return false;

            if (tryOnly)
            {
                var movedInitCmds = new List<InitCmd>();
                if (!EcListHelper.CanMoveItem(InitCmds, initCmd, step, movedInitCmds)) return false;
                return movedInitCmds.All(c => !c.Fixed);
            }

            // The real move reorders InitCmds in place, and WriteInitCmds then pushes the new
            // order to the ENI data.
            if (!EcListHelper.MoveItem(InitCmds, initCmd, step)) return false;

            return WriteInitCmds(InitCmds);
        }

        /// <summary>
        /// This returns false, and writes nothing, when the command is not in the list.
        /// </summary>
        public bool RemoveInitCmd(InitCmd initCmd)
        {
            if (!InitCmds.Contains(initCmd)) return false;

            InitCmds.Remove(initCmd);
            return WriteInitCmds(InitCmds);
        }

        /// <summary>
        /// This returns false when no ENI command matches by Comment and Fixed. Otherwise the ENI
        /// AoeData decides.
        /// </summary>
        public bool IsGeneratedOnlyInitCmd(InitCmd initCmd)
        {
            var eniInitCmd = FindEniInitCmd(_slave.EniSlave, initCmd);
            if (eniInitCmd == null) return false;
            return _slave.EniSlave.AoeData.IsGeneratedOnlyInitCmd(eniInitCmd);
        }

        #endregion

        #endregion

        #region +++++++++++++++++++++ Classes ++++++++++++++++++++++++++++++

        /// <summary>
        /// This adapter lets EcListHelper read and change a local InitCmd list. Every mutation acts
        /// directly on the wrapped list, with no copy.
        /// </summary>
        public class ItemListInitCmd : EcListHelper.IItemList
        {
            private readonly List<InitCmd> _list;

            public ItemListInitCmd(List<InitCmd> list)
            {
                // A failed list assertion throws here instead of returning, because a constructor
                // cannot return null.
                if (Logger.InternalError.AssertListArgument(list, "EcSlaveCfgAoe.ItemListInitCmd: list is null!"))
                    throw new ArgumentNullException("list");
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

            #region ++++++++++++++++++++++ ListHelper modification methods ++++++++++++++++++++++++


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
            #endregion
        }

        /// <summary>
        /// This converts init commands between the local and ENI forms. The direction of each
        /// operation is chosen from the runtime types of its arguments, and combinations it does
        /// not handle return false.
        /// </summary>
        public class Modifier : EcListHelper.IItemListModifier
        {
            private readonly EcSlave _slave;
            private readonly EcEniSlave _eniSlave;

            public Modifier(EcSlave slave, EcEniSlave eniSlave)
            {
                if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgAoe.Modifier: slave is null!")) throw new ArgumentNullException("slave");
                if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgAoe.Modifier: eniSlave is null!")) throw new ArgumentNullException("eniSlave");

                _slave = slave;
                _eniSlave = eniSlave;
            }

            /// <summary>
            /// A local InitCmd is converted and added to the ENI AoeData whatever items refers to.
            /// An ENI command is converted and added only when the target is a local
            /// ItemListInitCmd.
            /// </summary>
            public bool AddListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
            {
                if (item is InitCmd)
                {
                    var inItem = item as InitCmd;
                    var newItem = new EcEniSlaveAoe.InitCmd()
                    {
                        Fixed = inItem.Fixed,
                        Data = inItem.Data,
                        Comment = inItem.Comment
                    };
                    foreach (var t in inItem.Transition)
                    {
                        newItem.Transition.Add((EcEniSlaveInitCmd.ETransition)t);
                    }
                    return _eniSlave.AoeData.AddInitCmd(newItem);
                }

                // The item is copied into a new local InitCmd, so local edits do not reach the ENI
                // object directly.
                if (items is ItemListInitCmd &&
                    item is EcEniSlaveAoe.InitCmd)
                {
                    var itemList = items as ItemListInitCmd;
                    var inItem = item as EcEniSlaveAoe.InitCmd;

                    var newItem = new InitCmd()
                    {
                        Fixed = inItem.Fixed,
                        Data = inItem.Data,
                        Comment = inItem.Comment
                    };
                    foreach (var t in inItem.Transition)
                    {
                        newItem.Transition.Add((EcSlaveCfgInitCmd.ETransition)t);
                    }
                    itemList.Add(newItem);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// This copies fields from src onto the existing dst object. Only the local-to-ENI
            /// direction also goes through AoeData.EditInitCmd, and its result becomes the return
            /// value.
            /// </summary>
            public bool EditListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
            {
                if (src is InitCmd &&
                    dst is EcEniSlaveAoe.InitCmd)
                {
                    var inItem = src as InitCmd;
                    var item = dst as EcEniSlaveAoe.InitCmd;
                    item.Fixed = inItem.Fixed;
                    item.Comment = inItem.Comment;
                    item.Data = inItem.Data;
                    item.Comment = inItem.Comment;


                    // Transitions are cleared before refilling, so transitions removed from the
                    // source do not survive on the target.
                    item.Transition.Clear();
                    foreach (var t in inItem.Transition)
                    {
                        item.Transition.Add((EcEniSlaveInitCmd.ETransition)t);
                    }

                    return _eniSlave.AoeData.EditInitCmd(item);
                }

                if (src is EcEniSlaveAoe.InitCmd &&
                    dst is InitCmd)
                {
                    var inItem = src as EcEniSlaveAoe.InitCmd;
                    var item = dst as InitCmd;

                    item.Fixed = inItem.Fixed;
                    item.Comment = inItem.Comment;
                    item.Data = inItem.Data;
                    item.Comment = inItem.Comment;

                    // Clearing first makes the target's transitions match the source exactly, not
                    // a union of both.
                    item.Transition.Clear();
                    foreach (var t in inItem.Transition)
                    {
                        item.Transition.Add((EcSlaveCfgInitCmd.ETransition)t);
                    }

                    return true;
                }

                return false;
            }

            /// <summary>
            /// ENI removals go through AoeData so that the slave's ENI data stays consistent. Local
            /// removals only drop the item from the wrapped list.
            /// </summary>
            public bool RemoveListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
            {
                if (items is EcEniSlaveAoe.ItemListInitCmd &&
                    item is EcEniSlaveAoe.InitCmd)
                {
                    var inItem = item as EcEniSlaveAoe.InitCmd;

                    return _eniSlave.AoeData.RemoveInitCmd(inItem);
                }

                if (items is ItemListInitCmd &&
                    item is InitCmd)
                {
                    var inItem = item as InitCmd;

                    var itemList = items as ItemListInitCmd;
                    itemList.Remove(inItem);
                    return true;
                }

                return false;
            }

            public bool EqualsListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
            {
                // All public properties are compared except InfoCommand, so a difference only in
                // InfoCommand counts as equal.
                return EcListHelper.PropertiesEquals(src, dst, "InfoCommand");
            }

            /// <summary>
            /// Bulk replacement is refused for the ENI list, which returns false. A local list is
            /// cleared and refilled with src in order.
            /// </summary>
            public bool UpdateListItems(EcListHelper.IItem[] src, EcListHelper.IItemList dst)
            {
                if (dst is EcEniSlaveAoe.ItemListInitCmd)
                {
                    return false;
                }

                if (dst is ItemListInitCmd)
                {
                    var itemList = dst as ItemListInitCmd;
                    itemList.Clear();
                    // Any element that is not a local InitCmd becomes null through the as cast.
                    itemList.AddRange(src.Select(initCmd => initCmd as InitCmd));
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// It is serialized to XML under the element type name AoeInitCmd.
        /// </summary>
        [XmlType("AoeInitCmd")]
        public class InitCmd : EcSlaveCfgInitCmd
        {
            public bool Fixed { get; set; }

            /// <summary>
            /// A non-empty Comment is shown as the list text. Otherwise the base class formats the
            /// item.
            /// </summary>
            public override string ToListItem()
            {
                if (string.IsNullOrEmpty(Comment) == false)
                {
                    return Comment;
                }
                return base.ToListItem();
            }

            public override int ToHashItem()
            {
                // Fixed is appended to the base hash's text before hashing again. For example, a
                // base hash of 42 with Fixed true hashes the string "42True", so two commands that
                // differ only in Fixed hash differently.
                return string.Concat("", base.ToHashItem(), Fixed.ToString()).GetHashCode();
            }
        }

        /// <summary>
        /// NetId holds raw bytes. UserdefinedNetId is a flag that is copied alongside it in every
        /// conversion.
        /// </summary>
        public class AoeSettings
        {
            public byte[] NetId { get; set; }

            public bool UserdefinedNetId { get; set; }
        }
        #endregion
    }
}
