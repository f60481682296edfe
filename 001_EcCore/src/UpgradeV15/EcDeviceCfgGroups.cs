using System.Collections.ObjectModel;
using System.Linq;
using EcEniEngine;

namespace EcCore.UpgradeV15
{
    /// <summary>
    /// read and write ENI groups section data
    /// </summary>
    public class EcDeviceCfgGroups
    {
        /// <summary>
        /// The device this wrapper reads from and queues edits on, fixed for the lifetime of the
        /// wrapper.
        /// </summary>
        private readonly EcDevice _device;

        /// <summary>
        /// groups list readonly
        /// </summary>
        public ReadOnlyCollection<Group> Groups { get; set; }

        private EcDeviceCfgGroups(EcDevice device)
        {
            _device = device;
            // Groups starts as an empty list, so callers and GetGroupData can iterate it before
            // any Read() without a null check.
            Groups = new System.Collections.Generic.List<Group>().AsReadOnly();
        }

        /// <summary>
        /// create new EcDeviceCfgGroups from device.
        /// call Read() after
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static EcDeviceCfgGroups Create(EcDevice device)
        {
            if (!EcResources.Logger.InternalError.AssertArgument(device != null, "EcDeviceGroups: device is null!"))
                return new EcDeviceCfgGroups(device);
            return null;
        }

        /// <summary>
        /// read data from device using EcEniEngine
        /// device.EniDevice
        /// </summary>
        public void Read()
        {
            // Without an ENI device, Groups keeps whatever it held before, which is the empty list
            // if Read() has never filled it.
            if (_device.EniDevice == null)
                return;

            // The new list is built completely and only then swapped in, so readers of Groups
            // never see a half-filled collection.
            var groups = new System.Collections.Generic.List<Group>();
            foreach (EcEniDevice.GroupMember gm in _device.EniDevice.Groups)
                groups.Add(ConvertEniGroup(_device, gm));
            Groups = groups.AsReadOnly();
        }

        /// <summary>
        /// converts EcEniDevice.GroupMember to EcCore.EcDeviceCfgGroupss.Group
        /// </summary>
        /// <param name="device">EcCore.EcDevice</param>
        /// <param name="group">EcEniEngine.EcEniDevice.GroupMember</param>
        /// <returns></returns>
        public static Group ConvertEniGroup(EcDevice device, EcEniDevice.GroupMember group)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcDeviceCfgGroups.ConvertEniGroup(): device is null"))
                return null;
            if (EcResources.Logger.InternalError.AssertArgument(group != null, "EcDeviceCfgGroups.ConvertEniGroup(): group is null"))
                return null;

            // With separate offsets, a missing value becomes 0. Otherwise both directions take the
            // shared offset. For example, UseSeparateInOutOffset false and PdiOffset 16 gives
            // PdiInOffset 16 and PdiOutOffset 16.
            var eGroup = new Group
            {
                PinGroup = group.PinGroup,
                PdiInOffset = group.UseSeparateInOutOffset ? (group.PdiInOffset ?? 0) : group.PdiOffset,
                PdiOutOffset = group.UseSeparateInOutOffset ? (group.PdiOutOffset ?? 0) : group.PdiOffset,
                HcIdentificationValue = group.HcIdentificationValue,
                HcGroupName = group.Name,
            };

            // The head slave is added first, so Members[0] is the head. GetGroupData with
            // headSlaveOnly relies on that order. ENI slaves are matched by reference, and any
            // without a matching EcSlave are skipped.
            var headSlave = device.Slaves.FirstOrDefault(s => s.EniSlave == group.HeadSlave);
            if (headSlave != null)
                eGroup.Members.Add(headSlave.UniqueSlaveId);
            // Group slaves are appended in ENI order after the head. An unmatched ENI slave is
            // left out, so Members can be shorter than group.Slaves.
            foreach (EcEniSlave eniSlave in group.Slaves)
            {
                var slave = device.Slaves.FirstOrDefault(s => s.EniSlave == eniSlave);
                if (slave != null)
                    eGroup.Members.Add(slave.UniqueSlaveId);
            }
            return eGroup;
        }

        /// <summary>
        /// add a group
        /// </summary>
        /// <param name="group"></param>
        /// <returns>always returns true</returns>
        public bool Add(EcDeviceCfgGroups.Group group)
        {
            // The edit is only queued as a task, so Groups does not reflect it until Read() runs
            // again. Dependencies are refreshed after every single edit.
            _device.TaskList.Add(EcTaskList.EType.EGroupAdd, group);
            _device.UpdateDependencies();
            return true;
        }

        /// <summary>
        /// remove a group
        /// unique slave ids are used
        /// </summary>
        /// <param name="group"></param>
        /// <returns>always returns true</returns>
        public bool Remove(Group group)
        {
            _device.TaskList.Add(EcTaskList.EType.EGroupRemove, group);
            _device.UpdateDependencies();
            return true;
        }

        /// <summary>
        /// update a group via task list EcCore.EcTaskList.EType.EGroupEdit
        /// </summary>
        /// <param name="group"></param>
        /// <returns>always returns true</returns>
        public bool Update(Group group)
        {
            _device.TaskList.Add(EcTaskList.EType.EGroupEdit, group);
            _device.UpdateDependencies();
            return true;
        }

        /// <summary>
        /// move HC group to end
        /// </summary>
        /// <param name="headSlave"></param>
        /// <param name="detachHcNode"></param>
        public void MoveHcGroupToEnd(EcSlave headSlave, bool detachHcNode)
        {
            // The payload order is fixed as head slave unique id, then detach flag. The task
            // handler reads it by position.
            _device.TaskList.Add(EcTaskList.EType.EGroupMoveHcToEnd, new object[] { headSlave.UniqueSlaveId, detachHcNode });
            _device.UpdateDependencies();
        }

        /// <summary>
        /// removes the group from the eni device.
        /// </summary>
        /// <param name="headSlave"></param>
        /// <param name="tryOnly"></param>
        /// <returns></returns>
        public bool RemoveHcGroup(EcSlave headSlave, bool tryOnly)
        {
            // A trial run asks the ENI slave directly and queues nothing. A slave with no ENI
            // counterpart reports false.
            if (tryOnly)
            {
                if (headSlave.EniSlave == null)
                    return false;

                return headSlave.EniSlave.RemoveHcGroup(true);
            }

            // The payload is a one-element array holding the head slave's unique id.
            _device.TaskList.Add(EcTaskList.EType.EGroupRemoveHc, new object[] { headSlave.UniqueSlaveId });
            _device.UpdateDependencies();
            return true;
        }
        #region helpers

        /// <summary>
        /// is part of a HC-Group ?
        /// </summary>
        /// <param name="slave"></param>
        /// <returns></returns>
        public static bool IsHotConnectChangable(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsHotConnectChangable(): slave is null!"))
                return false;
            if (slave.EniSlave == null)
                return false;

            return slave.EniSlave.IsHotConnectChangable();
        }

        /// <summary>
        /// is head slave of a HC group and is it floating means the group is not virtual pinned
        /// </summary>
        /// <param name="slave"></param>
        /// <returns></returns>
        public static bool IsHeadOfFloatingHcGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsHeadOfFloatingHcGroup(): slave is null!"))
                return false;
            if (slave.EniSlave == null)
                return false;

            return slave.EniSlave.IsHeadOfFloatingHcGroup();
        }

        /// <summary>
        /// get group for unique slave-id
        /// </summary>
        /// <param name="slave"></param>
        /// <param name="headSlaveOnly"></param>
        /// <returns>null of no group found</returns>
        public Group GetGroupData(EcSlave slave, bool headSlaveOnly = true)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.GetGroupData(): slave is null!"))
                return null;

            // With headSlaveOnly, the inner loop stops after the first member, so only the head id
            // is compared. For example, members {5, 7} match slave 7 only when headSlaveOnly is
            // false.
            foreach (var group in Groups)
            {
                foreach (var id in group.Members)
                {
                    if (id == slave.UniqueSlaveId)
                        return group;
                    if (headSlaveOnly)
                        break;
                }
            }
            // Also reached when Groups is empty, as before any Read().
            return null;
        }
        #endregion

        #region static: helper from EcSlave.cs

        /// <summary>
        /// returns true if two slaves are connected with mii
        /// </summary>
        /// <param name="slave1"></param>
        /// <param name="slave2"></param>
        /// <returns></returns>
        public static bool IsSlaveConnectedWithMii(EcSlave slave1, EcSlave slave2)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave1 != null, "EcDeviceGroups.IsSlaveConnectedWithMii(): slave1 is null!"))
                return false;
            if (EcResources.Logger.InternalError.AssertArgument(slave2 != null, "EcDeviceGroups.IsSlaveConnectedWithMii(): slave2 is null!"))
                return false;

            if (slave1.EniSlave == null || slave2.EniSlave == null)
                return false;

            return slave1.EniSlave.IsSlaveConnectedWithMii(slave2.EniSlave);
        }

        /// <summary>
        /// returns true if the slave is member of a group
        /// </summary>
        /// <param name="slave"></param>
        /// <returns></returns>
        public static bool IsMemberOfGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsMemberOfGroup(): slave is null!"))
                return false;

            if (slave.EniSlave == null)
                return false;

            return slave.EniSlave.IsMemberOfGroup();
        }

        /// <summary>
        /// returns true if the slave is head of a group
        /// </summary>
        /// <param name="slave"></param>
        /// <returns></returns>
        public static bool IsHeadOfGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsHeadOfGroup(): slave is null!"))
                return false;
            if (slave.EniSlave == null)
                return false;

            return slave.EniSlave.IsHeadOfGroup();
        }

        /// <summary>
        /// is head slave of a HC group
        /// </summary>
        /// <param name="slave"></param>
        /// <returns></returns>
        public static bool IsHeadOfHcGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsHeadOfHcGroup(): slave is null!"))
                return false;
            if (slave.EniSlave == null)
                return false;

            return slave.EniSlave.IsHeadOfHcGroup();
        }

        /// <summary>
        /// returns true if the slave is a single slave (not the head of a group) and the slave is member of an pin or hc-group 
        /// </summary>
        /// <param name="slave"></param>
        /// <returns></returns>
        public static bool IsHeadOfSingleGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsHeadOfSingleGroup(): slave is null!"))
                return false;
            if (slave.EniSlave == null)
                return false;

            return slave.EniSlave.IsHeadOfSingleGroup();
        }

        /// <summary>
        /// returns true if the slave is last slave the EtherCat bus.
        /// Means, this is the last strand-slave or the last slave (in Fieldbus) of a strand.
        /// </summary>
        /// <param name="slave"></param>
        /// <returns></returns>
        public static bool IsLastOfGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.IsLastOfGroup(): slave is null!"))
                return false;
            if (slave.EniSlave == null)
                return false;

            return slave.EniSlave.IsLastOfGroup();
        }

        /// <summary>
        /// get the parent-slave
        /// </summary>
        /// <param name="slave"></param>
        /// <returns></returns>
        public static EcSlave GetHeadOfGroup(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcDeviceGroups.GetHeadOfGroup(): slave is null!"))
                return null;
            if (slave.EniSlave == null)
                return null;

            EcEniSlave eniSlave = slave.EniSlave.GetHeadOfGroup();
            if (eniSlave == null)
                return null;

            // Maps the ENI head back to the EcSlave of the same device by reference. Returns null
            // when no slave wraps it.
            return slave.Device.Slaves.FirstOrDefault(s => s.EniSlave == eniSlave);
        }
        #endregion

        public class Group
        {
            /// <summary>
            /// slave ids of the group
            /// </summary>
            public System.Collections.Generic.List<uint> Members { get; set; }

            /// <summary>
            /// pin group?
            /// </summary>
            public bool PinGroup { get; set; }

            /// <summary>
            /// PDI in offset
            /// </summary>
            public uint PdiInOffset { get; set; }

            /// <summary>
            /// PDI out offset
            /// </summary>
            public uint PdiOutOffset { get; set; }

            /// <summary>
            /// HC Custom identification value
            /// </summary>
            public ushort? HcIdentificationValue { get; set; }

            /// <summary>
            /// HC group name
            /// </summary>
            public string HcGroupName { get; set; }

            /// <summary>
            /// ctor
            /// </summary>
            public Group()
            {
                // Members is never null on a newly built group, so converters can add to it at
                // once.
                Members = new System.Collections.Generic.List<uint>();
            }
        }
    }
}
