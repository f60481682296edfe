using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EcCore
{
    /// <summary>
    /// Groups are kept as lists of slave unique ids, so they survive address changes; Members[0] is
    /// treated as the group's head slave throughout.
    /// </summary>
    public class EcDeviceCfgGroups
    {
        public List<Group> Groups { get; set; }

        public class Group
        {
            /// <summary>
            /// Order matters: the first entry is the head slave used by head, HC detach and attach
            /// lookups.
            /// </summary>
            public List<uint> Members { get; set; } // slaves unique ids
            public bool PinGroup { get; set; }
            public uint PdiInOffset { get; set; }
            public uint PdiOutOffset { get; set; }
            /// <summary>
            /// HotConnect Group Identification Value.
            /// null = not a HC group
            /// </summary>
            public ushort? HcIdentificationValue { get; set; }
            /// <summary>
            /// HotConnect Group Name
            /// </summary>
            public string HcGroupName { get; set; }
            /// <summary>
            /// Master Sync Unit Id
            /// </summary>
            public ushort MsuId { get; set; }
            /// <summary>
            /// Task Id
            /// </summary>
            public ushort TaskId { get; set; }
            /// <summary>
            /// Group Name.
            /// This field is optional.
            /// </summary>
            public string Name { get; set; }

            public Group()
            {
                Members = new List<uint>();
            }
        }

        readonly EcDevice _device;

        EcDeviceCfgGroups(EcDevice device)
        {
            _device = device;
            Groups = new List<Group>();
        }

        /// <summary>
        /// Create a groups object for given device.
        /// This is a service class helps developer to access the Device Parameter Cfg
        /// 
        /// To create an instance of the class, use Create()
        /// </summary>
        public static EcDeviceCfgGroups Create(EcDevice device)
        {
            // AssertArgument returns true on failure, so a null device yields null.
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcDeviceGroups: device is null!")) return null;
            return new EcDeviceCfgGroups(device);
        }

        /// <summary>
        /// Check if one group can be formed by specific slaves
        /// </summary>
        public bool CanCreate(List<EcSlave> slaves)
        {
            // disabled slaves cannot be in groups
            if (slaves.Any(s => s.IsDisabled))
                return false;

            // check if there's any slave that belongs to another group
            if (slaves.Any(IsMemberOfGroup))
                return false;

            return true;
        }

        // create new group from the slaves
        // returns true, if the group was created
        public bool Create(List<EcSlave> slaves, bool updateMsus = true)
        {
            var group = new Group();
            foreach (var slave in slaves)
                group.Members.Add(slave.UniqueId);
            // Membership is not checked here; call CanCreate first to avoid a slave landing in two
            // groups.
            return Add(group, updateMsus);
        }

        public bool Add(Group group, bool updateMsus = true)
        {
            // With updateMsus false the group is stored as given, keeping its name, MsuId and
            // existing sync unit pairs.
            if (updateMsus)
            {
                // generate automatic name if group name is empty
                if (string.IsNullOrEmpty(group.Name))
                    group.Name = String.Format("Group {0}", Groups.Count);

                // generate MSU id if MsuId is not set
                if (group.MsuId == 0)
                    group.MsuId = _device.CyclicTasksData.GenerateMsuId();
                // Old pairs of the member slaves are cleared first so each sync unit of a slave
                // maps to only this group's MsuId.
                ResetSyncUnitsOfGroup(group);
                UpdateMsusForGroups(group);
            }

            // The group is added after the MSU update, so UpdateMsusForGroups does not see it in
            // Groups.
            Groups.Add(group);
            _device.Notifier.Add(NotificationCode.EOnAddGroup, group);
            _device.UpdateDependencies(false);
            return true;
        }

        public bool CanRemove(Group group)
        {
            var slaves = GroupToSlaves(group);

            // disabled slaves cannot be in groups
            if(slaves.Any(s => s.IsDisabled))
                return false;

            // HC groups might be also disconnected. In such state the group cannot be removed.
            if (group.HcIdentificationValue.HasValue)
            {
                // Only the first resolvable member is checked; an HC group whose members are all
                // missing from the device would throw here.
                if (IsHeadOfDetachedHcGroup(slaves[0]))
                    return false;
            }

            return true;
        }

        public bool Remove(Group group, bool updateMsus = true)
        {
            // Disabled members or a detached HC head block removal, and nothing is changed then.
            if (!CanRemove(group))
                return false;

            // Without updateMsus the member slaves keep their sync unit pairs after the group is
            // gone.
            if (updateMsus)
                ResetSyncUnitsOfGroup(group);

            Groups.Remove(group);
            _device.Notifier.Add(NotificationCode.EOnRemoveGroup, group);
            _device.UpdateDependencies(false);
            return true;
        }

        public bool Update(Group group, bool updateMsus = true)
        {
            if (updateMsus)
            {
                // Reset then re-add so a changed MsuId or member list replaces all old pairs
                // rather than adding to them.
                ResetSyncUnitsOfGroup(group);
                UpdateMsusForGroups(group);
            }
            _device.Notifier.Add(NotificationCode.EOnEditGroup, group);
            _device.UpdateDependencies(false);
            return true;
        }

        void ResetSyncUnitsOfGroup(Group group)
        {
            // Pairs are matched by slave address; ToList snapshots them so the list can be changed
            // while looping.
            foreach (var suPair in GroupToSlaves(group).SelectMany(slave => _device.CyclicTasksData.SyncUnitPairs, (slave, suPair) => new { slave, suPair }).Where(a => a.suPair.SlaveAddress == a.slave.Address).Select(a => a.suPair).ToList())
                _device.CyclicTasksData.SyncUnitPairs.Remove(suPair);
        }

        void UpdateMsusForGroups(Group group)
        {
            foreach (var slave in GroupToSlaves(group))
                foreach (var slaveSu in slave.PdosData.SyncUnits)
                {
                    // One pair per slave sync unit, all pointing to the group's MsuId; e.g. two
                    // slaves with 2 sync units each add 4 pairs.
                    var su = new EcDeviceCfgCyclicTasks.SyncUnitPair
                    {
                        SlaveAddress = slave.Address,
                        SlaveSu = slave.PdosData.SyncUnits.IndexOf(slaveSu),
                        SyncUnit = group.MsuId
                    };
                    _device.CyclicTasksData.SyncUnitPairs.Add(su);
                }
            // The whole pair list is written back at once together with the current master sync
            // units.
            _device.CyclicTasksData.Write(_device.CyclicTasksData.MasterSyncUnits, _device.CyclicTasksData.SyncUnitPairs, false);
        }

        // convert list of slaves to a group
        public Group GetGroupBySlaves(List<EcSlave> slaves)
        {
            foreach (var group in Groups)
            {
                int actMembersValid = 0;

                foreach (var member in group.Members)
                {
                    if (slaves.Any(s => s.UniqueId == member))
                        actMembersValid++;
                }

                // Both counts must match: every member is in slaves and slaves has no extras, so
                // it is an exact set match (duplicates in slaves break the count).
                if (actMembersValid == group.Members.Count)
                {
                    if (actMembersValid == slaves.Count)
                        return group;
                }
            }
            return null;
        }

        // get group which starts with specified slave
        public Group GetGroupByHeadSlave(EcSlave headSlave)
        {
            foreach (var group in Groups)
            {
                // Empty groups are skipped, since Members[0] would throw.
                if (group.Members.Count == 0)
                    continue;
                if (group.Members[0] == headSlave.UniqueId)
                    return group;
            }
            return null;
        }

        // get group which contains specified slave
        public Group GetGroupByMemberSlave(EcSlave memberSlave)
        {
            foreach (var group in Groups)
            {
                if (group.Members.Count == 0)
                    continue;
                if (group.Members.Any(m => m == memberSlave.UniqueId))
                    return group;
            }
            return null;
        }

        public Group GetGroupBySlavesOrHeadSlave(List<EcSlave> slaves)
        {
            if (slaves.Count == 0)
                return null;

            var group = GetGroupBySlaves(slaves);
            if (group != null)
                return group;

            // Falls back to the head lookup only when exactly one selected slave heads a group,
            // and that slave must be the first selected one, else the result is null.
            if (slaves.Count(IsHeadOfGroup) != 1)
                return null;
            return GetGroupByHeadSlave(slaves[0]);
        }

        public List<EcSlave> GroupToSlaves(Group group)
        {
            // Members without a matching slave in the device are dropped silently, so the result
            // can be shorter than Members or empty.
            return @group.Members.Select(m => _device.Slaves.FirstOrDefault(s => s.UniqueId == m)).Where(slave => slave != null).ToList();
        }

        public EcSlave GetHeadSlaveOfGroup(Group group)
        {
            // Throws on a group with no members; returns null when the head slave is not in the
            // device.
            return _device.Slaves.FirstOrDefault(s => s.UniqueId == group.Members[0]);
        }

        public bool IsFloatingHcGroup(Group group)
        {
            foreach (var entry in _device.Tree.Entries.Where(e => e.Type == EcTree.EntryType.EHcSlave).ToList())
            {
                if (entry.Src.UniqueId == group.Members[0])
                    return true;
            }

            return false;
        }

        // detect that selected slaves is a hotconnect group
        public bool IsHcGroup(Group group)
        {
            // A value of 0 counts as not HC here, while other methods treat any non-null value as
            // HC.
            return (group.HcIdentificationValue ?? 0) != 0;
        }

        // move a hotconnect group from the selected slave to a location where we do not detect any hot connect groups
        // example:
        // slave1 (newly connected HC group) --> slave2 (standard) --> slaveXX (HC group) --> masterDevice
        // this function will do following:
        // slave2 --> masterDevice-->slaveXX(moved) --> slave1 (moved)
        // the state of the hc groups is kept coherent, so that this command is working even for chaining more of the hc groups
        [Obsolete("MoveHcGroupToEnd is deprecated, please use DetachHcGroup instead.")]
        public void MoveHcGroupToEnd(EcSlave headSlave, bool detachHcNode)
        {
            var eniSlave = headSlave.Device.ProcessImage.GetSlave(headSlave);
            if (eniSlave == null)
                return;
            _device.Notifier.Add(NotificationCode.EOnEditGroup, GetGroupByHeadSlave(headSlave));
            eniSlave.MoveHcGroupToEnd(detachHcNode);
            _device.ProcessImage.RebuildDeviceTree();
        }

        /// <summary>
        /// Deletes a HC group from the bus.
        /// </summary>
        /// <param name="headSlave">Select a head slave. It does not check if the selected slave really is a head of a HC group</param>
        /// <param name="tryOnly">Only try, don't remove it really</param>
        [Obsolete("RemoveHcGroup is deprecated, please use AttachHcGroup instead.")]
        public bool RemoveHcGroup(EcSlave headSlave, bool tryOnly)
        {
            var eniSlave = headSlave.Device.ProcessImage.GetSlave(headSlave);
            if (eniSlave == null)
                return false;

            if (tryOnly)
                return eniSlave.RemoveHcGroup(true);

            _device.Notifier.Add(NotificationCode.EOnEditGroup, GetGroupByHeadSlave(headSlave));
            eniSlave.RemoveHcGroup(false);
            return _device.ProcessImage.RebuildDeviceTree();
        }

        /// <summary>
        /// Returns true if the HC group can be detached.
        /// In other words the group is still attached
        /// to the bus (IsHeadOfDetachedHcGroup is false)
        /// </summary>
        public bool CanDetachHcGroup(Group group)
        {
            // Same checks as DetachHcGroup, without changing anything.
            if (!group.HcIdentificationValue.HasValue)
                return false;

            var headSlave = _device.Slaves.FirstOrDefault(s => s.UniqueId == group.Members[0]);
            if (headSlave == null)
                return false;

            var entry = _device.Tree.Entries.FirstOrDefault(e => e.Src == headSlave);
            if (entry == null)
                return false;

            // An entry already of type EHcSlave means the group is detached.
            if (entry.Type == EcTree.EntryType.EHcSlave)
                return false;

            return true;
        }

        /// <summary>
        /// Used to detach a hotconnect group.
        /// </summary>
        /// <param name="group">Group to delete from the bus</param>
        /// <remarks>
        /// After calling this method there's following state:
        /// - the original node is dirty marked and new hc group has been placed to the end of topology
        /// - the group still exists in the group list
        /// - The IsHeadOfDetachedHcGroup() reports true
        /// </remarks>
        public bool DetachHcGroup(Group group)
        {
            if (!group.HcIdentificationValue.HasValue)
                return false;

            var headSlave = _device.Slaves.FirstOrDefault(s => s.UniqueId == group.Members[0]);
            if (headSlave == null)
                return false;

            var entry = _device.Tree.Entries.FirstOrDefault(e => e.Src == headSlave);
            if (entry == null)
                return false;

            if (entry.Type == EcTree.EntryType.EHcSlave)
                return false;

            // The new group id, the previous destination's unique id and the previous type data
            // are kept in the entry, so the old link is stored; Dst must still be the old one when
            // this line runs.
            entry.TypeDataAsUintArray = new[] { _device.Tree.GenNextGroupId(EcTree.EntryType.EHcSlave), entry.Dst.UniqueId, entry.TypeDataAsUint };
            entry.Type = EcTree.EntryType.EHcSlave;
            // The detached group is now linked directly to the device (master).
            entry.Dst = _device;

            _device.Notifier.Add(NotificationCode.EOnEditGroup, group);
            _device.UpdateDependencies(false);

            // The recording lambda runs only if the recorder evaluates it, so it reads slave
            // addresses at that time.
            EcTestScriptManager.Rec(EcTestScriptManager.EcCmd.EDetachHcGroup, () => new object[]
            {
                EcTestScriptManager.ConvertList(GroupToSlaves(group).Select(s=>s.Address))
            });

            return true;
        }

        /// <summary>
        /// Returns true if the hotconnect group is detached and can be attached (re-connected) to the bus.
        /// This is true for hot-connect groups being detached only.
        /// </summary>
        public bool CanAttachHcGroup(Group group)
        {
            if (!group.HcIdentificationValue.HasValue)
                return false;

            var headSlave = _device.Slaves.FirstOrDefault(s => s.UniqueId == group.Members[0]);
            if (headSlave == null)
                return false;

            var entry = _device.Tree.Entries.FirstOrDefault(e => e.Src == headSlave);
            if (entry == null)
                return false;

            // Only a detached group (entry of type EHcSlave) can be attached.
            if (entry.Type != EcTree.EntryType.EHcSlave)
                return false;

            return true;
        }

        public bool AttachHcGroup(Group group, EcTreeDevice parentSlave, EcSlave.SlavePort.PortName parentPort, EcTreeDevice parentSlave2, EcSlave.SlavePort.PortName parentPort2)
        {
            if (!group.HcIdentificationValue.HasValue)
                return false;

            // find the head slave of the detached hot-connect group
            var headSlave = _device.Slaves.FirstOrDefault(s => s.UniqueId == group.Members[0]);
            if (headSlave == null)
                return false;

            // check if hot-connect group is detached
            var entry = _device.Tree.Entries.FirstOrDefault(e => e.Src == headSlave);
            if (entry == null)
                return false;

            if (entry.Type != EcTree.EntryType.EHcSlave)
                return false;

            // back-up the current device tree
            var slaves = @group.Members.Select(m => _device.Slaves.FirstOrDefault(s => s.UniqueId == m)).Where(slave => slave != null).ToList();
            // The clone is the restore point; every failure below puts it back so the tree is not
            // left half changed.
            var originalTree = _device.Tree.Clone() as EcTree;
            if (originalTree == null)
                return false;

            // de-couple the hc node and dis-connect the entry from device tree
            var hcSubTree = _device.Tree.DisconnectSlaves(slaves, false, EcSlave.SlavePort.PortName.EPortUndef, EcTree.EntryType.EUnknown);
            if (hcSubTree == null)
            {
                _device.Tree = originalTree;
                return false;
            }

            // when no parent slave is passed, the group is not connected to the bus
            if(parentSlave != null)
            {
                // connect the hot connect group to the bus
                if (!_device.Tree.ConnectSubTree(parentSlave, hcSubTree, parentPort, parentSlave2, parentPort2))
                {
                    _device.Tree = originalTree;
                    return false;
                }
            }

            // Notification and dependency update happen only after the tree changed successfully.
            _device.Notifier.Add(NotificationCode.EOnEditGroup, group);
            _device.UpdateDependencies(false);

            EcTestScriptManager.Rec(EcTestScriptManager.EcCmd.EAttachHcGroup, () => new object[]
            {
                EcTestScriptManager.ConvertList(slaves.Select(s=>s.Address)),
                parentSlave is EcSlave ? ((EcSlave)parentSlave).Address.ToString() : "MASTER",
                EcSlave.SlavePort.GetPortShortName(parentPort),
                parentSlave2 is EcSlave ? ((EcSlave)parentSlave2).Address.ToString() : "NONE",
                EcSlave.SlavePort.GetPortShortName(parentPort2)
            });

            return true;
        }

        /// <summary>
        /// Detects if the slave was selected to be a head slave of hot-connect group which is currently detached from the bus
        /// </summary>
        public bool IsHeadOfDetachedHcGroup(EcSlave headSlave)
        {
            // AssertArgument returns true on failure, so null returns false.
            if (EcResources.Logger.InternalError.AssertArgument(headSlave != null, "EcDeviceGroups.IsHeadOfDetachedHcGroup(): headSlave is null!"))
                return false;

            // find the selected slave group
            var eciGroup = GetGroupByHeadSlave(headSlave);
            if (eciGroup == null)
                return false;

            // Only HC groups can be detached; a plain group head returns false.
            if(!eciGroup.HcIdentificationValue.HasValue)
                return false;

            // find the selected slave device tree entry
            var eciEntry = _device.Tree.Entries.FirstOrDefault(e => e.Src == headSlave);
            if (eciEntry == null)
                return false;

            // true if the entry type is "hot-connect slave"
            return eciEntry.Type == EcTree.EntryType.EHcSlave;
        }


        /// <summary>
        /// Detects if the slave is a hot-change enabled
        /// 
        /// The Hot-Change = "Changing the position in the distributed clock domain detects as topology change without loosing the optional info"
        ///
        /// Basically there are 3 questions:
        /// 1. Is the slave's topology change / HotConnect "allowed"?
        /// 2. Is the slave's topology change / HotConnect enabled?
        /// 3. Can the slave's topology change / HotConnect change?
        /// 
        /// Those 3 answers depend each on other -and have a specific flow.
        /// 1. Is Hot Change "allowed"?
        /// - if communication state != [OP,Pre-OP etc...]
        /// - if AlControlEvent is disabled
        /// 2. Is Hot Change "enabled"?
        /// - Answer 1 == true
        /// - if ESC allows it (the ESC's related register is set to 1)
        /// - if the slave allows it (slave's FPWR-set AL_CONTROL_EVENT DL_INFO is set to 1) 
        ///   (this is onlyECAT reg 257 - bit 2 - decimal ECAT ESC reg map)
        /// 3. Can Hot Change "be changed"?
        /// - Answer 1 == true
        /// 
        /// </summary>
        [Obsolete("IsHotConnectChangable is deprecated, please do not use it.")]
        public static bool IsHotConnectChangable(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsHotConnectChangable(): slave is null!"))
                return false;
            return slave.IsHotConnectChangable();

        }

        /// <summary>
        /// Detects if the slave is a topology change marked slave
        /// </summary>
        [Obsolete("IsHeadOfFloatingHcGroup is deprecated, please use IsHeadOfDetachedHcGroup instead.")]
        public static bool IsHeadOfFloatingHcGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsHeadOfFloatingHcGroup(): slave is null!"))
                return false;

            var eniSlave = slave.Device.ProcessImage.GetSlave(slave);
            if (eniSlave == null)
                return false;

            return eniSlave.IsHeadOfFloatingHcGroup();
        }

        // Detects if the slave is a member of group, uses device groups
        public static bool IsMemberOfGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsMemberOfGroup(): slave is null!"))
                return false;

            // Searches the slave's own device groups, not this instance, so it also works for
            // slaves of another device.
            foreach (var group in slave.Device.GroupsData.Groups)
            {
                if (group.Members.Any(s => s == slave.UniqueId))
                    return true;
            }
            return false;
        }

        // Detects if the slave is a member of hc group
        public static bool IsMemberOfHcGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsMemberOfHcGroup(): slave is null!"))
                return false;

            foreach (var group in slave.Device.GroupsData.Groups)
            {
                if (group.Members.Any(s => s == slave.UniqueId))
                {
                    // Any non-null identification value counts, including 0, unlike IsHcGroup.
                    if (group.HcIdentificationValue.HasValue)
                        return true;
                }
            }
            return false;
        }

        // Detects if the slave is a start (beginning) of any group
        public static bool IsHeadOfGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsHeadOfGroup(): slave is null!"))
                return false;

            // A group with no members makes this throw, because Members[0] is read
            // unconditionally.
            return slave.Device.GroupsData.Groups.FirstOrDefault(g => g.Members[0] == slave.UniqueId) != null;
        }

        // Detects if the slave is a start (beginning) of any HC group
        public static bool IsHeadOfHcGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsHeadOfHcGroup(): slave is null!"))
                return false;

            var group = slave.Device.GroupsData.Groups.FirstOrDefault(g => g.Members[0] == slave.UniqueId);
            if (group != null)
                return group.HcIdentificationValue.HasValue;
            return false;
        }

        // Detects if the slave is a start (beginning) of the group
        // but it is a single slave
        public static bool IsHeadOfSingleGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsHeadOfSingleGroup(): slave is null!"))
                return false;

            var group = slave.Device.GroupsData.Groups.FirstOrDefault(g => g.Members[0] == slave.UniqueId);
            // If several groups share the head, only the first one found is checked.
            return group != null && group.Members.Count == 1;
        }

        // Detects if the slave is the start or the end of a group
        public static bool IsLastOfGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsLastOfGroup(): slave is null!"))
                return false;

            foreach (var eciGroup in slave.Device.GroupsData.Groups)
            {
                // A single-member group matches here, as its head is also its last member.
                if (eciGroup.Members[0] == slave.UniqueId)
                    return true;

                // With one member the last index equals the head, which was already checked.
                if (eciGroup.Members.Count > 1)
                {
                    if (eciGroup.Members[eciGroup.Members.Count - 1] == slave.UniqueId)
                        return true;
                }
            }
            return false;
        }

        // Detect a group which start slave the slave is a member of and get the start slave
        public static EcSlave GetHeadOfGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.GetHeadOfGroup(): slave is null!"))
                return null;

            foreach (var group in slave.Device.GroupsData.Groups)
            {
                if (@group.Members.Any(s => s == slave.UniqueId))
                    return slave.Device.Slaves.FirstOrDefault(s => s.UniqueId == @group.Members[0]);
            }
            return null;
        }
    }
}
