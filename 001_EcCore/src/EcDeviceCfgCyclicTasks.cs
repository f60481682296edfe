/*
 * Mirrors the device's ENI cyclic-task data as local lists of plain objects: the master sync
 * units, and the pairs that bind a slave's sync unit to one of them. Read copies the ENI lists
 * into the local ones. Write takes new local lists, rebuilds the ENI lists from them, has the ENI
 * object write them, raises the tab-change notifications and by default updates device
 * dependencies. ChangeSlaveSu edits the local pairs and then calls Write with both local lists, so
 * Read should have filled them first, or the ENI lists become whatever the local lists hold. The
 * static Convert overloads copy field by field in both directions.
 */
using System.Collections.Generic;
using System.Linq;
using EcEniEngine;
using EcResources;
using EcResources.Logger;

namespace EcCore
{
    public class EcDeviceCfgCyclicTasks
    {
        /// <summary>
        /// Source of the ENI data, settings, groups, process image and notifier that every instance
        /// method uses.
        /// </summary>
        private readonly EcDevice _device;
        public List<MasterSyncUnit> MasterSyncUnits { get; set; }
        public List<SyncUnitPair> SyncUnitPairs { get; set; }

        /// <summary>
        /// Private, so instances come only from Create, which refuses a null device.
        /// </summary>
        private EcDeviceCfgCyclicTasks(EcDevice device)
        {
            _device = device;
            MasterSyncUnits = new List<MasterSyncUnit>();
            SyncUnitPairs = new List<SyncUnitPair>();
        }

        public static EcDeviceCfgCyclicTasks Create(EcDevice device)
        {
            // A null device yields null, so callers must check the result.
            if (InternalError.AssertArgument(device != null, "EcDeviceCfgTasks: device is null!"))
                return null;

            return new EcDeviceCfgCyclicTasks(device);
        }

        /// <summary>
        /// Fill data from file
        /// </summary>
        public bool Read()
        {            
            // Returns true on every path; there is no failure result.
            EcEniDeviceCyclicTasks ecCyclicTasks = _device.EniDevice.CyclicTasksData;

            EcDeviceCfgCyclicTasks cyclicTasks = this;
            // Clearing first makes Read a full replace, so calling it twice does not duplicate
            // entries.
            cyclicTasks.MasterSyncUnits.Clear();
            foreach (EcEniDeviceCyclicTasks.MasterSyncUnit ecMasterSyncUnit in ecCyclicTasks.MasterSyncUnits)
                cyclicTasks.MasterSyncUnits.Add(ConvertMasterSyncUnit(ecMasterSyncUnit));

            cyclicTasks.SyncUnitPairs.Clear();
            foreach (EcEniDeviceCyclicTasks.SyncUnitPair ecSyncUnitPair in ecCyclicTasks.SyncUnitPairs)
                cyclicTasks.SyncUnitPairs.Add(ConvertSyncUnitPair(ecSyncUnitPair));

            return true;
        }

        /// <summary>
        /// Write data to file (XML + slave files)
        /// </summary>
        public bool Write(List<MasterSyncUnit> masterSyncUnits, List<SyncUnitPair> syncUnitPairs, bool skipUpdateDependencies = false)
        {            
            if (InternalError.AssertListArgument(masterSyncUnits, "EcDeviceCfgCyclicTasks.Write: masterSyncUnits is null!"))
                return false;
            if (InternalError.AssertListArgument(syncUnitPairs, "EcDeviceCfgCyclicTasks.Write: syncUnitPairs is null!"))
                return false;

            // The caller's lists are kept by reference, so later edits to them change this
            // object's state without a Write.
            MasterSyncUnits = masterSyncUnits;
            SyncUnitPairs = syncUnitPairs;

            EcEniDevice eniDevice = _device.EniDevice;
            EcEniDeviceCyclicTasks ecCyclicTasks = eniDevice.CyclicTasksData;
            // The ENI lists are cleared and refilled, so the passed lists become the complete set;
            // an empty list removes every entry.
            ecCyclicTasks.MasterSyncUnits.Clear();

            foreach (EcDeviceCfgCyclicTasks.MasterSyncUnit ownMasterSyncUnit in MasterSyncUnits)
            {
                EcEniDeviceCyclicTasks.MasterSyncUnit ecMasterSyncUnit = ConvertMasterSyncUnit(ownMasterSyncUnit);
                ecCyclicTasks.MasterSyncUnits.Add(ecMasterSyncUnit);
            }

            ecCyclicTasks.SyncUnitPairs.Clear();
            foreach (EcDeviceCfgCyclicTasks.SyncUnitPair ownSyncUnitPair in SyncUnitPairs)
            {
                EcEniDeviceCyclicTasks.SyncUnitPair ecSyncUnitPair = ConvertSyncUnitPair(ownSyncUnitPair);
                ecCyclicTasks.SyncUnitPairs.Add(ecSyncUnitPair);
            }


            // The ENI object's Write is called only after both of its lists are rebuilt. The three
            // notifications that follow then flag the settings, DC and cyclic-task tabs as
            // changed.
            eniDevice.CyclicTasksData.Write(ecCyclicTasks.MasterSyncUnits, ecCyclicTasks.SyncUnitPairs, false);
            _device.Notifier.Add(NotificationCode.EOnSettingsTabChanged, null);
            _device.Notifier.Add(NotificationCode.EOnDcTabChanged, null);
            _device.Notifier.Add(NotificationCode.EOnCyclicTasksTabChanged, null);

            // Passing skipUpdateDependencies as true leaves UpdateDependencies to the caller.
            if (!skipUpdateDependencies)
                _device.UpdateDependencies(false);

            return true;
        }

        /// <summary>
        /// Checks if slave has only change task
        /// </summary>
        public static bool IsSlaveWithChangeOnlyTasks(EcSlave slave)
        {
            if (InternalError.AssertArgument(slave != null, "EcDeviceCfgCyclicTasks.IsSlaveWithChangeOnlyTasks: slave is null"))
                return false;

            // True only when the slave is in a group and that group has PinGroup set; a slave in
            // no group gives false.
            EcDeviceCfgGroups.Group group = slave.Device.GroupsData.GetGroupByMemberSlave(slave);
            if (group == null)
                return false;
            return group.PinGroup;
        }

        /// <summary>
        /// Checks if slave use peculiar task (not default)
        /// </summary>
        public static bool IsSlaveWithoutDefaultMsu(EcSlave slave)
        {
            if (InternalError.AssertArgument(slave != null, "EcDeviceCfgCyclicTasks.IsSlaveWithChangeOnlyTasks: slave is null"))
                return false;

            EcDeviceCfgGroups.Group group = slave.Device.GroupsData.GetGroupByMemberSlave(slave);
            // Membership in any group counts, PinGroup or not; only a slave in no group gives
            // false.
            return (group != null);
        }

        /// <summary>
        /// Change slave points to sync unit in sync unit pair configuration
        /// </summary>
        /// <param name="slave"></param>
        /// <param name="su"></param>
        /// <param name="msuId">new slave's msu id</param>
        public void ChangeSlaveSu(EcSlave slave, int su, uint msuId)
        {
            if (InternalError.AssertArgument(slave != null, "EcDeviceCfgCyclicTasks.ChangeSlaveSu: slave is null!"))
                return;

            // Only the first pair with the same slave address and slave sync unit index is
            // removed, whereas RemoveSyncUnitPairs removes all of them. Example: moving the slave
            // at address 1001, su 0, to msuId 3 leaves the single pair (3, 1001, 0), provided at
            // most one such pair existed before.
            SyncUnitPair sync = SyncUnitPairs.FirstOrDefault(p => p.SlaveAddress == slave.Address && p.SlaveSu == su);
            if (sync != null)
                SyncUnitPairs.Remove(sync);

            var syncUnitPair = new SyncUnitPair
            {
                SyncUnit = msuId,
                SlaveAddress = slave.Address,
                SlaveSu = su
            };

            SyncUnitPairs.Add(syncUnitPair);
            // Each call does a full Write with dependency update, so it raises all three
            // notifications and also writes the local MasterSyncUnits to the ENI data.
            Write(MasterSyncUnits, SyncUnitPairs, false);
        }

        /// <summary>
        /// Generates new msu id
        /// </summary>
        public ushort GenerateMsuId()
        {
            // Returns 0 when the process image has no ENI device; otherwise the id comes from the
            // ENI cyclic-task data.
            EcEniDevice device = _device.ProcessImage.GetDevice();
            if (device == null)
                return 0;
            return device.CyclicTasksData.GenerateMsuId();
        }

        /// <summary>
        /// Changes task of generated msu
        /// </summary>
        /// <param name="msuId"></param>
        /// <param name="taskId">id of the cyclic task to assign</param>
        public void ChangeTaskOfGeneratedMsu(int msuId, string taskId)
        {
            // Each step below returns silently if its lookup fails: unknown task id, no ENI
            // device, no generated MSU with msuId, no slaves in it, or no group holding those
            // slaves.
            EcDeviceCfgSettings.CyclicTask valTask = _device.SettingsData.Settings.CyclicTasks.FirstOrDefault(t => t.TaskId.Equals(taskId));
            if (valTask == null)
                return;

            EcEniDevice device = _device.ProcessImage.GetDevice();
            if (device == null)
                return;

            List<EcEniDeviceCyclicTasks.MasterSyncUnit> ecMasterSyncUnits = device.CyclicTasksData.ReadGeneratedMasterSyncUnits(true);
            if (ecMasterSyncUnits == null)
                return;

            // msuId is an int compared with the ushort SyncUnitId after widening, so a negative
            // value never matches.
            EcEniDeviceCyclicTasks.MasterSyncUnit ecMasterSyncUnit = ecMasterSyncUnits.FirstOrDefault(m => m.SyncUnitId == msuId);
            if (ecMasterSyncUnit == null)
                return;

            List<EcSlave> ecSlaves = _device.ProcessImage.ConvertEniSlaves(EcEniDeviceCyclicTasks.GetSlavesOfMasterSyncUnits(device, ecMasterSyncUnit)).ToList();
            if (ecSlaves.Count == 0)
                return;

            // The group is found from the MSU's slaves rather than from msuId, so the change
            // applies to whichever group holds them.
            EcDeviceCfgGroups.Group group = _device.GroupsData.GetGroupBySlaves(ecSlaves);
            if (group == null)
                return;

            // The group stores the task's position in the settings list, not its TaskId string: if
            // taskId names the third configured task, group.TaskId becomes 2. IndexOf cannot
            // return -1 here because valTask was found in the same list.
            var assignedTaskIdIndex = (ushort) _device.SettingsData.Settings.CyclicTasks.IndexOf(valTask);

            group.TaskId = assignedTaskIdIndex;
            _device.GroupsData.Update(group, true);
        }

        /// <summary>
        /// The Where result is copied with ToList before removing, because removing from
        /// syncUnitPairs while enumerating a lazy query over it throws InvalidOperationException.
        /// Every pair matching both slaveAddress and slaveSu is removed.
        /// </summary>
        public static void RemoveSyncUnitPairs(List<SyncUnitPair> syncUnitPairs, uint slaveAddress, int slaveSu)
        {
            if (InternalError.AssertListArgument(syncUnitPairs, "EcDeviceCfgCyclicTasks.RemoveSyncUnitPairs: syncUnitPairs is null!"))
                return;

            //remove previous su
            foreach (SyncUnitPair sync in syncUnitPairs.Where((s) => s.SlaveAddress == slaveAddress && s.SlaveSu == slaveSu).ToList())
                syncUnitPairs.Remove(sync);
        }

        /// <summary>
        /// Copies the six fields from the ENI form into the local form; null input gives null.
        /// </summary>
        public static MasterSyncUnit ConvertMasterSyncUnit(EcEniDeviceCyclicTasks.MasterSyncUnit ecMasterSyncUnit)
        {
            if (InternalError.AssertArgument(ecMasterSyncUnit != null, "EcDeviceCfgSettings.ConvertMasterSyncUnit(): ecMasterSyncUnit is null!"))
                return null;

            return new MasterSyncUnit
            {
                SyncUnitId = ecMasterSyncUnit.SyncUnitId,
                TaskId = ecMasterSyncUnit.TaskId,
                Name = ecMasterSyncUnit.Name,
                UseFixedOffsets = ecMasterSyncUnit.UseFixedOffsets,
                InputOffset = ecMasterSyncUnit.InputOffset,
                OutputOffset = ecMasterSyncUnit.OutputOffset
            };
        }

        /// <summary>
        /// Reverse of the overload above, building the ENI form from the local one; null input
        /// gives null.
        /// </summary>
        public static EcEniDeviceCyclicTasks.MasterSyncUnit ConvertMasterSyncUnit(MasterSyncUnit ecMasterSyncUnit)
        {
            if (InternalError.AssertArgument(ecMasterSyncUnit != null, "EcDeviceCfgSettings.ConvertMasterSyncUnit(): ecMasterSyncUnit is null!"))
                return null;

            return new EcEniDeviceCyclicTasks.MasterSyncUnit
            {
                SyncUnitId = ecMasterSyncUnit.SyncUnitId,
                TaskId = ecMasterSyncUnit.TaskId,
                Name = ecMasterSyncUnit.Name,
                UseFixedOffsets = ecMasterSyncUnit.UseFixedOffsets,
                InputOffset = ecMasterSyncUnit.InputOffset,
                OutputOffset = ecMasterSyncUnit.OutputOffset
            };
        }

        /// <summary>
        /// Copies the three pair fields in each direction, in this overload and the next; null
        /// input gives null.
        /// </summary>
        public static SyncUnitPair ConvertSyncUnitPair(EcEniDeviceCyclicTasks.SyncUnitPair ecSyncUnitPair)
        {
            if (InternalError.AssertArgument(ecSyncUnitPair != null, "EcDeviceCfgSettings.ConvertSyncUnitPair(): ecSyncUnitPair is null!"))
                return null;

            return new SyncUnitPair
            {
                SyncUnit = ecSyncUnitPair.SyncUnit,
                SlaveAddress = ecSyncUnitPair.SlaveAddress,
                SlaveSu = ecSyncUnitPair.SlaveSu
            };
        }

        public static EcEniDeviceCyclicTasks.SyncUnitPair ConvertSyncUnitPair(SyncUnitPair ecSyncUnitPair)
        {
            if (InternalError.AssertArgument(ecSyncUnitPair != null, "EcDeviceCfgSettings.ConvertSyncUnitPair(): ecSyncUnitPair is null!"))
                return null;

            return new EcEniDeviceCyclicTasks.SyncUnitPair
            {
                SyncUnit = ecSyncUnitPair.SyncUnit,
                SlaveAddress = ecSyncUnitPair.SlaveAddress,
                SlaveSu = ecSyncUnitPair.SlaveSu
            };
        }

        /// <summary>
        /// Local copy of one master sync unit; SyncUnitPair.SyncUnit refers to a unit by this
        /// SyncUnitId, widened to uint.
        /// </summary>
        public class MasterSyncUnit
        {
            public ushort SyncUnitId { get; set; }
            public string TaskId { get; set; }
            public string Name { get; set; }
            public bool UseFixedOffsets { get; set; }
            public uint InputOffset { get; set; }
            public uint OutputOffset { get; set; }
        }

        /// <summary>
        /// Binds sync unit index SlaveSu of the slave at SlaveAddress to master sync unit SyncUnit.
        /// ChangeSlaveSu and RemoveSyncUnitPairs treat the address together with SlaveSu as the
        /// key.
        /// </summary>
        public class SyncUnitPair
        {
            public uint SyncUnit { get; set; }
            public uint SlaveAddress { get; set; }
            public int SlaveSu { get; set; }
        }
    }
}
