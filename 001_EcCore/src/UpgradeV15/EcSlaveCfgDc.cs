/*
 * Holds a slave's distributed-clock settings and the operation modes offered by its ENI DC data,
 * converted into local types. The mode list is built once in the constructor, while Settings stays
 * empty until Read copies the current mode and the DC active flag. Write queues an edit task for
 * the slave and asks for a reload when the mode's user-defined state changes. Static helpers copy
 * operation modes and sync units in both directions as new objects, so the two models share no
 * mode or sync unit instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcMasterDotNet;
using EcResources;

using EcEniEngine;
using Logger = EcResources.Logger;
namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgDc
    {
        /// <summary>
        /// Values 0 to 3 are cast by number to and from the ENI enum, so both enums must keep the
        /// same numbering.
        /// </summary>
        public enum ECylceTime
        {
            EOff = 0,
            EMaster = 1,
            ESyncUnit0 = 2,
            EUserDef = 3,
        }

        public class SyncUnit
        {
            public ECylceTime Mode { get; set; }
            public double CycleTime { get; set; }
            public double ShiftTime { get; set; }
        }

        public class OpModeEntry
        {
            public bool IsUserDefined { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public bool UseSyncUnits { get; set; }
            public ushort AssignActivate { get; set; }
            public bool Latch0Enabled { get; set; }
            public bool Latch1Enabled { get; set; }
            public SyncUnit SyncUnit0 { get; set; }
            public SyncUnit SyncUnit1 { get; set; }
            /// <summary>
            /// Key used to tell modes apart: the user-defined mode is keyed by its name alone, any
            /// other by name and description. For example, Name "Sync" with Description "Cyclic"
            /// gives "Sync.Cyclic".
            /// </summary>
            public string SearchKey
            {
                get
                {
                    if (Name.Equals("UserDefined")) { return Name; }
                    else { return Name + "." + Description; }
                }
            }

            /// <summary>
            /// Both sync units are created here, which UpdateUserDefinedOpMode relies on when it
            /// writes into them.
            /// </summary>
            public OpModeEntry()
            {
                SyncUnit0 = new SyncUnit();
                SyncUnit1 = new SyncUnit();
            }
        }

        public class DcSettings
        {
            /// <summary>
            /// The selected operation mode; it is null when the ENI settings carry none.
            /// </summary>
            public OpModeEntry OpMode { get; set; }
            public bool DcActive { get; set; }
        }

        public ReadOnlyCollection<OpModeEntry> OpModes { get; set; }
        public DcSettings Settings { get; set; }

        private readonly EcSlave _slave;

        private EcSlaveCfgDc(EcSlave slave)
        {
            _slave = slave;
            // These defaults keep OpModes and Settings non-null when the slave has no ENI data.
            OpModes = new List<OpModeEntry>().AsReadOnly();
            Settings = new DcSettings();

            if (slave.EniSlave != null)
            {
                // The mode list is taken at construction only; Read does not rebuild it.
                List<OpModeEntry> tmp = slave.EniSlave.DcData.OpModes.Select(ConvertOpMode).ToList();
                OpModes = tmp.AsReadOnly();
            }
        } /* EcSlaveDc(EcSlave) */

        public static EcSlaveCfgDc Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveDc: slave is null!")) { return null; }

            return new EcSlaveCfgDc(slave);
        } /* EcSlaveDc::Create(EcSlave) */

        public void Read()
        {
            if (_slave.EniSlave == null) { return; }

            // Settings is replaced by a new object, so references to the old one stop tracking it.
            Settings = CreateSettings(_slave.EniSlave);
        } /* EcSlaveDc::Read() */

        public bool Write(DcSettings settings, bool skipUpdateDependencies = false)
        {
            // A missing ENI slave or mode counts as not user-defined. Example: the current ENI
            // mode is user-defined and the new one is not, so true != false sets needReload, and
            // UpdateDependencies gets true.
            bool needReload = (_slave.EniSlave?.DcData.Settings.OpMode?.IsUserDefined ?? false) != (settings.OpMode?.IsUserDefined ?? false);
            _slave.Device.TaskList.Add(EcTaskList.EType.EEditDc, new object[] { _slave.UniqueSlaveId, settings });
            _slave.Device.UpdateDependencies(needReload); 
            return true;
        } /* EcSlaveDc::Write() */

        /// <summary>
        /// Returns null for a null slave; a null ENI mode becomes a null OpMode through the
        /// assertion in ConvertOpMode.
        /// </summary>
        public static DcSettings CreateSettings(EcEniEngine.EcEniSlave eniSlave)
        {
            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgDc.CreateSettings(): eniSlave is null!")) { return null; }
            EcEniEngine.EcEniSlaveDc.DcSettings ecDcSettings = eniSlave.DcData.Settings;
            DcSettings settings = new DcSettings
            {
                OpMode = EcSlaveCfgDc.ConvertOpMode(ecDcSettings.OpMode),
                DcActive = ecDcSettings.DcActive,
            };
            return settings;
        } /* EcSlaveCfgDc::CreateSettings(EcEniEngine.EcEniSlave) */

        public static OpModeEntry ConvertOpMode(EcEniEngine.EcEniSlaveDc.OpModeEntry ecOpMode)
        {
            if (Logger.InternalError.AssertArgument(ecOpMode != null, "EcSlaveCfgDc.ConvertOpMode(): ecOpMode is null!")) { return null; }
            OpModeEntry opMode = new OpModeEntry()
            {
                IsUserDefined   = ecOpMode.IsUserDefined,
                Name            = ecOpMode.Name,
                Description     = ecOpMode.Description,
                UseSyncUnits    = ecOpMode.UseSyncUnits,
                AssignActivate  = ecOpMode.AssignActivate,
                Latch0Enabled   = ecOpMode.Latch0Enabled,
                Latch1Enabled   = ecOpMode.Latch1Enabled,
                SyncUnit0 = ConvertSyncUnit(ecOpMode.SyncUnit0),
                SyncUnit1 = ConvertSyncUnit(ecOpMode.SyncUnit1),
            };
            return opMode;
        } /* EcSlaveCfgDc::ConvertOpMode(EcEniEngine.EcEniSlaveDc.OpModeEntry) */

        /// <summary>
        /// Reverse of the overload above; builds a new ENI mode from a local one.
        /// </summary>
        public static EcEniEngine.EcEniSlaveDc.OpModeEntry ConvertOpMode(OpModeEntry ecOpMode)
        {
            if (Logger.InternalError.AssertArgument(ecOpMode != null, "EcSlaveCfgDc.ConvertOpMode(): ecOpMode is null!")) { return null; }
            EcEniEngine.EcEniSlaveDc.OpModeEntry opMode = new EcEniSlaveDc.OpModeEntry()
            {
                IsUserDefined = ecOpMode.IsUserDefined,
                Name = ecOpMode.Name,
                Description = ecOpMode.Description,
                UseSyncUnits = ecOpMode.UseSyncUnits,
                AssignActivate = ecOpMode.AssignActivate,
                Latch0Enabled = ecOpMode.Latch0Enabled,
                Latch1Enabled = ecOpMode.Latch1Enabled,
                SyncUnit0 = ConvertSyncUnit(ecOpMode.SyncUnit0),
                SyncUnit1 = ConvertSyncUnit(ecOpMode.SyncUnit1),
            };
            return opMode;
        } /* EcSlaveCfgDc::ConvertOpMode(OpModeEntry) */

        /// <summary>
        /// Copies every setting except Name and IsUserDefined, so dst keeps its identity and the
        /// name part of its SearchKey. Sync unit values are written into the existing SyncUnit
        /// objects of dst, which must be non-null in both src and dst.
        /// </summary>
        public static void UpdateUserDefinedOpMode(OpModeEntry src, OpModeEntry dst)
        {
            if (Logger.InternalError.AssertArgument(src != null, "EcSlaveCfgDc.UpdateUserDefinedOpMode(): src is null!")) { return; }
            if (Logger.InternalError.AssertArgument(dst != null, "EcSlaveCfgDc.UpdateUserDefinedOpMode(): dst is null!")) { return; }
            dst.Description = src.Description;
            dst.UseSyncUnits = src.UseSyncUnits;
            dst.AssignActivate = src.AssignActivate;
            dst.Latch0Enabled = src.Latch0Enabled;
            dst.Latch1Enabled = src.Latch1Enabled;
            dst.SyncUnit0.Mode = src.SyncUnit0.Mode;
            dst.SyncUnit0.CycleTime = src.SyncUnit0.CycleTime;
            dst.SyncUnit0.ShiftTime = src.SyncUnit0.ShiftTime;
            dst.SyncUnit1.Mode = src.SyncUnit1.Mode;
            dst.SyncUnit1.CycleTime = src.SyncUnit1.CycleTime;
            dst.SyncUnit1.ShiftTime = src.SyncUnit1.ShiftTime;
        } /* EcSlaveCfgDc::UpdateUserDefinedOpMode(OpModeEntry,OpModeEntry) */

        /// <summary>
        /// Mode is mapped by numeric value; cycle and shift times are copied unchanged in whatever
        /// unit the ENI model uses.
        /// </summary>
        private static SyncUnit ConvertSyncUnit(EcEniEngine.EcEniSlaveDc.SyncUnit ecSyncUnit)
        {
            SyncUnit syncUnit = new SyncUnit()
            {
                Mode = (EcSlaveCfgDc.ECylceTime)ecSyncUnit.Mode,
                CycleTime = ecSyncUnit.CycleTime,
                ShiftTime = ecSyncUnit.ShiftTime,
            };
            return syncUnit;
        } /* EcSlaveCfgDc::ConvertSyncUnit(EcEniEngine.EcEniSlaveDc.SyncUnit) */

        private static EcEniEngine.EcEniSlaveDc.SyncUnit ConvertSyncUnit(SyncUnit ecSyncUnit)
        {
            EcEniEngine.EcEniSlaveDc.SyncUnit syncUnit = new EcEniEngine.EcEniSlaveDc.SyncUnit()
            {
                Mode = (EcEniSlaveDc.ECylceTime)ecSyncUnit.Mode,
                CycleTime = ecSyncUnit.CycleTime,
                ShiftTime = ecSyncUnit.ShiftTime,
            };
            return syncUnit;
        } /* EcSlaveCfgDc::ConvertSyncUnit(SyncUnit) */

    }
} /* namespace EcCore.UpgradeV15 */
