/*
 * Keeps an editable copy of a device's master sync units and sync unit pairs and moves it to and
 * from the device's configuration settings. Read rebuilds both lists from the settings. For each
 * master sync unit whose settings object appears in the dependency process image, it also fills in
 * the sizes and lowest command offset. Write takes new lists, rebuilds the settings from them and,
 * by default, asks the device to update its dependencies. The ReadGenerated methods read straight
 * from the process image instead, and GenerateMsuId uses that view to pick the next free id.
 */
using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    public class EcEniDeviceCyclicTasks
    {
        /// <summary>
        /// Flat view of one master sync unit. Write stores only the identity and offset fields back
        /// to settings; InputSize, OutputSize, CmdOffset and the dependency object are filled only
        /// when reading from a process image.
        /// </summary>
        public class MasterSyncUnit
        {
            public ushort SyncUnitId { get; set; }
            public string TaskId { get; set; }
            public string Name { get; set; }
            public bool UseFixedOffsets { get; set; }
            public uint InputOffset { get; set; }
            public uint OutputOffset { get; set; }
            public uint InputSize { get; set; }
            public uint OutputSize { get; set; }
            public uint CmdOffset { get; set; }
            /// <summary>
            /// Set only by the ConvertMsu overload that takes a dependency unit; units built from
            /// settings leave it null. EcMasterSyncUnit casts it directly, so a non-null value of
            /// another type throws InvalidCastException.
            /// </summary>
            public object EcMasterSyncUnitObject { get; set; }

            internal EcDependencyMasterSyncUnit EcMasterSyncUnit
            { get { return (EcDependencyMasterSyncUnit)EcMasterSyncUnitObject; } }
        }

        public class SyncUnitPair
        {
            public uint SyncUnit { get; set; }
            public uint SlaveAddress { get; set; }
            public int SlaveSu { get; set; }
        }

        /// <summary>
        /// Ids at or above this value count as user-defined; the ReadGenerated methods, when
        /// generatedOnly is true, keep only entries below it.
        /// </summary>
        public const int UserDefinedSyncUnitId = 1000;
        /// <summary>
        /// Lowest id GenerateMsuId will return, also used when no generated units exist.
        /// </summary>
        public const int GeneratedSyncUnitId = 10;

        public List<MasterSyncUnit> MasterSyncUnits { get; set; }       
        
        public List<SyncUnitPair> SyncUnitPairs { get; set; }

        public const string DefaultSyncUnitNamePerTask = "Default";

        private readonly EcEniDevice _device;

        /// <summary>
        /// Private so that instances come only from Create, which rejects a null device.
        /// </summary>
        private EcEniDeviceCyclicTasks(EcEniDevice device)
        {
            _device = device;
            MasterSyncUnits = new List<MasterSyncUnit>();
            SyncUnitPairs = new List<SyncUnitPair>();
        }

        public static EcEniDeviceCyclicTasks Create(EcEniDevice device)
        {
            // AssertArgument reports a failed condition by returning true, so a null device yields
            // a null result rather than an exception.
            if (EcResources.Logger.InternalError.AssertArgument(device != null,
                "EcEniDeviceTasks: device is null!")) return null;

            return new EcEniDeviceCyclicTasks(device);
        }

        public bool Read()
        {
            // Iterates a snapshot of the settings list while the public list is cleared and
            // refilled.
            var masterSyncUnits = new List<EcConfigDeviceMasterSyncUnit>();
            masterSyncUnits.AddRange(_device.ConfigDevice.Settings.MasterSyncUnits);
            MasterSyncUnits.Clear();
            for (var i = 0; i < masterSyncUnits.Count; i++)
            {
                var masterSyncUnit = masterSyncUnits[i];
                var msu = ConvertMsu(masterSyncUnit);

                // Without a process image, InputSize, OutputSize and CmdOffset stay 0 for every
                // unit.
                if (_device.ConfigDevice.Dependency.ProcessImage != null)
                {
                    // Matches by reference to the very same settings object, not by id, so a
                    // settings entry with no twin in the current image gets no sizes.
                    var mUnit =
                        _device.ConfigDevice.Dependency.ProcessImage.MasterSyncUnits.FirstOrDefault(s => ReferenceEquals(s.Settings, masterSyncUnit));
                    if (mUnit != null)
                    {
                        msu.InputSize = mUnit.InputSize;
                        msu.OutputSize = mUnit.OutputSize;
                        if (mUnit.Commands.Count > 0)
                        {
                            // CmdOffset is the smallest command input offset; for commands at
                            // offsets 26 and 14 it becomes 14, and it stays 0 when there are no
                            // commands.
                            msu.CmdOffset = mUnit.Commands.Min(c => c.Command.InputOffs);
                        }
                    }
                }
                MasterSyncUnits.Add(msu);
            }

            SyncUnitPairs.Clear();
            foreach (var devSetting in _device.ConfigDevice.Settings.SyncUnitPairs)
            {
                var syncUnitPair = new SyncUnitPair
                {
                    SyncUnit = devSetting.SyncUnit,
                    SlaveAddress = devSetting.SlaveAddress,
                    SlaveSu = devSetting.SlaveSu
                };
                SyncUnitPairs.Add(syncUnitPair);
            }
            return true;
        }

        /// <summary>
        /// Adopts the caller's list instances as this object's state rather than copying them, then
        /// clears and rebuilds both settings lists from them. Sizes, CmdOffset and the dependency
        /// reference are not written. Pass skipUpdateDependencies to batch several edits before one
        /// update.
        /// </summary>
        public bool Write(List<MasterSyncUnit> masterSyncUnits, List<SyncUnitPair> syncUnitPairs, bool skipUpdateDependencies = false)
        {
            MasterSyncUnits = masterSyncUnits;
            SyncUnitPairs = syncUnitPairs;
            _device.ConfigDevice.Settings.MasterSyncUnits.Clear();
            if (MasterSyncUnits.Count > 0)
            {
                foreach (var masterSyncUnit in MasterSyncUnits)
                {
                    _device.ConfigDevice.Settings.MasterSyncUnits.Add(
                        new EcConfigDeviceMasterSyncUnit
                        {
                            SyncUnitId = masterSyncUnit.SyncUnitId,
                            TaskId = masterSyncUnit.TaskId,
                            Name = masterSyncUnit.Name,
                            UseFixedOffsets = masterSyncUnit.UseFixedOffsets,
                            InputOffset = masterSyncUnit.InputOffset,
                            OutputOffset = masterSyncUnit.OutputOffset
                        }
                    );
                }               
            }

            _device.ConfigDevice.Settings.SyncUnitPairs.Clear();
            if (SyncUnitPairs.Count > 0)
            {
                foreach (var syncUnitPair in SyncUnitPairs)
                {
                    _device.ConfigDevice.Settings.SyncUnitPairs.Add(
                        new EcConfigDeviceSyncUnitPair()                        
                        {
                            SyncUnit = syncUnitPair.SyncUnit,
                            SlaveAddress = syncUnitPair.SlaveAddress,
                            SlaveSu = syncUnitPair.SlaveSu
                        }
                    );
                }
            }

            if (!skipUpdateDependencies)
            {
                // Runs after both settings lists are rebuilt so the device sees the complete new
                // configuration.
                _device.UpdateDependencies();
            }

            return true;
        }

        /// <summary>
        /// Replaces the first pair for this slave address and slave sync unit with one pointing at
        /// taskId, then writes both lists back, which also triggers a dependency update. When no
        /// pair matches, the new pair is simply appended.
        /// </summary>
        public void ChangeSlaveSu(EcEniSlave slave, int su, uint taskId)
        {
            var existing = SyncUnitPairs.FirstOrDefault(
                    p => p.SlaveAddress == slave.Address
                    && p.SlaveSu == su);
            if (existing != null)
            {
                SyncUnitPairs.Remove(existing);
            }
            var newP = new SyncUnitPair { SyncUnit = taskId, SlaveAddress = slave.Address, SlaveSu = su };
            SyncUnitPairs.Add(newP);
            Write(MasterSyncUnits, SyncUnitPairs);
        }

        /// <summary>
        /// Builds units from the process image rather than from settings, so each result carries
        /// its dependency object, sizes and lowest command offset. Returns an empty list, not null,
        /// when there is no process image. With generatedOnly false, user-defined units are
        /// included too.
        /// </summary>
        public List<MasterSyncUnit> ReadGeneratedMasterSyncUnits(bool generatedOnly = true)
        {
            var msus = new List<MasterSyncUnit>();
            if (_device.ConfigDevice.Dependency.ProcessImage == null)
            {
                return msus;
            }
            foreach (var masterSyncUnit in _device.ConfigDevice.Dependency.ProcessImage.MasterSyncUnits)
            {
                if (!generatedOnly || masterSyncUnit.Settings.SyncUnitId < UserDefinedSyncUnitId)
                {
                    var msu = ConvertMsu(masterSyncUnit);
                    msu.InputSize = masterSyncUnit.InputSize;
                    msu.OutputSize = masterSyncUnit.OutputSize;
                    if (masterSyncUnit.Commands.Count > 0)
                    {
                        msu.CmdOffset = masterSyncUnit.Commands.Min(c => c.Command.InputOffs);
                    }
                    msus.Add(msu);
                }
            }
            return msus;
        }

        /// <summary>
        /// Same filtering as ReadGeneratedMasterSyncUnits, applied to the pairs in the process
        /// image; returns an empty list when there is no image.
        /// </summary>
        public List<SyncUnitPair> ReadGeneratedSyncUnitPairs(bool generatedOnly = true)
        {
            var syncUnitPairs = new List<SyncUnitPair>();
            if (_device.ConfigDevice.Dependency.ProcessImage == null)
            {
                return syncUnitPairs;
            }
            foreach (var devSetting in _device.ConfigDevice.Dependency.ProcessImage.MasterSyncUnitPairs)
            {
                if (!generatedOnly || devSetting.SyncUnit < UserDefinedSyncUnitId)
                {
                    var syncUnitPair = new SyncUnitPair
                    {
                        SlaveAddress = devSetting.SlaveAddress,
                        SlaveSu = devSetting.SlaveSu,
                        SyncUnit = devSetting.SyncUnit
                    };
                    syncUnitPairs.Add(syncUnitPair);
                }
            }
            return syncUnitPairs;
        }

        /// <summary>
        /// Returns one more than the highest generated id, but never less than GeneratedSyncUnitId.
        /// For example, ids 10 and 12 give 13, a single id 3 gives 4 which is raised to 10, and no
        /// units give 10.
        /// </summary>
        public ushort GenerateMsuId()
        {
            var msus = ReadGeneratedMasterSyncUnits();
            if (msus == null)
            {
                return 0;
            }
            
            // Max of ushort ids plus 1 is computed as int, so the comparison below runs before
            // narrowing back to ushort.
            var newMsuId = msus.Count > 0 ? msus.Max(s => s.SyncUnitId) + 1 : GeneratedSyncUnitId;
            return (ushort)(newMsuId < GeneratedSyncUnitId ? GeneratedSyncUnitId : newMsuId);
        }

        /// <summary>
        /// Returns null for a null device or unit. Returns an empty list when the unit has no
        /// dependency object or sync unit group, as happens for units produced by Read. Otherwise
        /// keeps the device's slaves, in device order, whose SlaveConfig is the same instance as a
        /// group member.
        /// </summary>
        public static List<EcEniSlave> GetSlavesOfMasterSyncUnits(EcEniDevice device, MasterSyncUnit msu)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null,
                "EcEniDeviceCyclicTasks.GetSlavesOfMasterSyncUnits: device is null!")) return null;
            if (EcResources.Logger.InternalError.AssertArgument(msu != null,
                "EcEniDeviceCyclicTasks.GetSlavesOfMasterSyncUnits: msu is null!")) return null;

            if (msu.EcMasterSyncUnit == null || msu.EcMasterSyncUnit.SyncUnitGroup == null)
            {
                return new List<EcEniSlave>();
            }

            return device.Slaves.Where(slave =>
                {
                    return msu.EcMasterSyncUnit.SyncUnitGroup.Slaves.Any(s => ReferenceEquals(s, slave.SlaveConfig));
                }).ToList();
        }

        /// <summary>
        /// Copies only settings fields; sizes and CmdOffset are 0 and the dependency object is
        /// null.
        /// </summary>
        internal static MasterSyncUnit ConvertMsu(EcConfigDeviceMasterSyncUnit masterSyncUnit)
        {
            return new MasterSyncUnit()
            {
                SyncUnitId = masterSyncUnit.SyncUnitId,
                TaskId = masterSyncUnit.TaskId,
                Name = masterSyncUnit.Name,
                UseFixedOffsets = masterSyncUnit.UseFixedOffsets,
                InputOffset = masterSyncUnit.InputOffset,
                OutputOffset = masterSyncUnit.OutputOffset,
            };
        }

        /// <summary>
        /// Keeps a reference to the dependency unit so GetSlavesOfMasterSyncUnits can reach its
        /// sync unit group.
        /// </summary>
        internal static MasterSyncUnit ConvertMsu(EcDependencyMasterSyncUnit masterSyncUnit)
        {
            return new MasterSyncUnit()
            {
                EcMasterSyncUnitObject = masterSyncUnit,
                SyncUnitId = masterSyncUnit.Settings.SyncUnitId,
                TaskId = masterSyncUnit.Settings.TaskId,
                Name = masterSyncUnit.Settings.Name,
                UseFixedOffsets = masterSyncUnit.Settings.UseFixedOffsets,
                InputOffset = masterSyncUnit.Settings.InputOffset,
                OutputOffset = masterSyncUnit.Settings.OutputOffset,
            };
        }
    }
}
