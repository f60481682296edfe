/*
 * Maps a slave's configured op modes into two editable views and writes edits back into the
 * configuration. OpModeEntry2 mirrors the raw config fields: register bytes, signed cycle factors
 * and times kept 1000 times larger than CycleTimeUs. OpModeEntry turns each sync unit into a mode
 * plus cycle and shift times on the scale of the device's CycleTimeUs. Create builds the object,
 * and Read fills OpModes2, Settings2, OpModes, CycleTime and Settings in that order. A
 * user-defined Write depends on a prior Read, because the "UserDefined" entry that ConvertOpMode2
 * edits in place lives in OpModes2. Every successful write selects a config op mode and calls
 * UpdateDependencies on the device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
 
namespace EcEniEngine
{
    /// <summary>
    /// Built only through Create, which checks the slave argument before the private constructor
    /// reads the slave's configuration.
    /// </summary>
    public class EcEniSlaveDc
    {
 
        /// <summary>
        /// Source of all config data (SlaveConfig.Information.Dc) and of the device whose
        /// SettingsData.CycleTimeUs scales every cycle time here.
        /// </summary>
        private readonly EcEniSlave _slave;
 
        // Public Properties
        public ReadOnlyCollection<OpModeEntry> OpModes { get; set; }
        /// <summary>
        /// Raw entries rebuilt by Read; the "UserDefined" entry in this list is the instance that
        /// ConvertOpMode2(OpModeEntry) overwrites.
        /// </summary>
        public ReadOnlyCollection<OpModeEntry2> OpModes2 { get; set; }
        public DcSettings Settings { get; set; }
        /// <summary>
        /// Device cycle time captured at the end of the last Read; stays 0 until the first Read, so
        /// the first Read never reuses old OpModes entries.
        /// </summary>
        public uint CycleTime { get; set; }
        public DcSettings2 Settings2 { get; set; }
 
        /// <summary>
        /// The "UserDefined" op mode is added to the config list only when the slave supports the
        /// feature. ConvertOpMode(OpModeEntry2) returns null without it, and user-defined writes
        /// then fail.
        /// </summary>
        private EcEniSlaveDc(EcEniSlave slave)
        {
            _slave = slave;
            OpModes = new List<OpModeEntry>().AsReadOnly();
            Settings = new DcSettings();
            OpModes2 = new List<OpModeEntry2>().AsReadOnly();
            Settings2 = new DcSettings2();
 
            if (_slave.SlaveConfig.Information.DcSupported)
            {
                // Create Userdefined OpMode if not exists
                if (_slave.SlaveConfig.Information.Dc.OpModes.FirstOrDefault(o => o.Name.Equals("UserDefined")) == null)
                    _slave.SlaveConfig.Information.Dc.OpModes.Add(new EcInfoDcOpMode(_slave.SlaveConfig.Information.Dc)
                    {
                        Name = "UserDefined",
                        Desc = "User-Defined",
                    });
            }
        }
 
        /// <summary>
        /// Returns null when the assertion on the argument reports a failure. Otherwise it adds the
        /// EDc and EDcWithOversampling features as the slave's information flags allow.
        /// </summary>
        public static EcEniSlaveDc Create(EcEniSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlaveDc: slave is null!")) return null;
 
            var return_ = new EcEniSlaveDc(slave);
            if (slave.SlaveConfig.Information.DcSupported) slave.Features.Add(EcEniSlave.EFeature.EDc);
            if (slave.SlaveConfig.Information.DcWithOversampling) slave.Features.Add(EcEniSlave.EFeature.EDcWithOversampling);
 
            return return_;
        }
 
        /// <summary>
        /// The order of steps matters. OpModes is derived from OpModes2, and
        /// ConvertOpMode2(OpModeEntry2) compares the old CycleTime with the device's current value,
        /// so CycleTime is refreshed only after OpModes is rebuilt. Settings is built last because
        /// it looks up its entry in the new OpModes.
        /// </summary>
        public void Read()
        {
            // OpModes2
            List<OpModeEntry2> opModes = new List<OpModeEntry2>();
            foreach (EcInfoDcOpMode opMode in _slave.SlaveConfig.Information.Dc.OpModes)
            {
                // Config modes sharing a SearchKey collapse to the first one. For example, two
                // modes named "A" with description "B" both give "A.B", and only the first is
                // kept.
                OpModeEntry2 foundOpMode = opModes.FirstOrDefault(o => o.SearchKey.Equals(opMode.SearchKey));
                if (foundOpMode == null)
                {
                    opModes.Add(ConvertOpMode(opMode));
                }
            }
 
            OpModes2 = opModes.AsReadOnly();
 
            // Settings2
            Settings2.OpMode = OpModes2.FirstOrDefault(o => o.SearchKey.Equals(_slave.SlaveConfig.Information.Dc.SelectedOpMode.SearchKey));
            // A selected mode whose key matches no listed entry is converted on its own. In that
            // case Settings.OpMode below finds no match in OpModes and ends up null.
            if (Settings2.OpMode == null) Settings2.OpMode = ConvertOpMode(_slave.SlaveConfig.Information.Dc.SelectedOpMode);
            Settings2.DcActive = _slave.SlaveConfig.Information.Dc.DcEnabled();
 
            // OpModes
            OpModes = OpModes2.Select(ConvertOpMode2).ToList().AsReadOnly();
 
            // CycleTime
            CycleTime = _slave.Device.SettingsData.CycleTimeUs;
 
            // Settings
            Settings = new DcSettings
            {
                OpMode = OpModes.FirstOrDefault(o => o.SearchKey.Equals(Settings2.OpMode.SearchKey)),
                DcActive = Settings2.DcActive,
            };
        }
 
        /// <summary>
        /// A user-defined entry is converted into the shared "UserDefined" OpModeEntry2 and sent
        /// through Write2. Any other entry is matched by SearchKey against the config list. Returns
        /// false when no config mode or no user-defined slot is found.
        /// </summary>
        public bool Write(DcSettings settings, bool skipUpdateDependencies = false)
        {
            // settings and settings.OpMode are dereferenced without checks, so both must be
            // non-null.
            if (settings.OpMode.IsUserDefined)
            {
                DcSettings2 settings2 = new DcSettings2();
                settings2.OpMode = ConvertOpMode2(settings.OpMode);
                settings2.DcActive = settings.DcActive;
                return Write2(settings2, skipUpdateDependencies);
            }
            else
            {
                // Only a reference is stored as the selection; the config mode's fields are left
                // unchanged on this path.
                EcInfoDcOpMode ecOpMode = _slave.SlaveConfig.Information.Dc.OpModes.FirstOrDefault(o => o.SearchKey.Equals(settings.OpMode.SearchKey));
                if (ecOpMode == null) return false;
                _slave.SlaveConfig.Information.Dc.SelectedOpMode = ecOpMode;
                // Recomputes the device's dependent settings after the selection changes.
                _slave.Device.UpdateDependencies();
                return true;
            }
        }
 
        /// <summary>
        /// The user-defined branch writes the entry's timing fields into the config's "UserDefined"
        /// mode and selects it. The other branch only selects the existing config mode with the
        /// same SearchKey.
        /// </summary>
        public bool Write2(DcSettings2 settings, bool skipUpdateDependencies = false)
        {
            if (settings.OpMode.IsUserDefined)
            {
                OpModeEntry2 ecOpModeEntry = settings.OpMode;
                EcInfoDcOpMode ecOpMode = ConvertOpMode(ecOpModeEntry);
                // Null here means the config list holds no mode named "UserDefined".
                if (ecOpMode == null) return false;
                _slave.SlaveConfig.Information.Dc.SelectedOpMode = ecOpMode;
                _slave.Device.UpdateDependencies();
                return true;
            }
            else
            {
                EcInfoDcOpMode ecOpMode = _slave.SlaveConfig.Information.Dc.OpModes.FirstOrDefault(o => o.SearchKey.Equals(settings.OpMode.SearchKey));
                if (ecOpMode == null) return false;
                _slave.SlaveConfig.Information.Dc.SelectedOpMode = ecOpMode;
                _slave.Device.UpdateDependencies();
                return true;
            }
        }
 
        /// <summary>
        /// Copies one config mode's fields onto another. SmList is replaced with a new list holding
        /// the same Sm objects, and it is left untouched when the source list is null.
        /// </summary>
        private static void UpdateUserDefinedOpMode(EcInfoDcOpMode src, EcInfoDcOpMode dst)
        {
            dst.Desc = src.Desc;
            dst.RegLatch = src.RegLatch;
            dst.RegSyncControl = src.RegSyncControl;
            dst.FactorCycleTimeSync0 = src.FactorCycleTimeSync0;
            dst.CycleTimeSync0 = src.CycleTimeSync0;
            dst.FactorShiftTimeSync0 = src.FactorShiftTimeSync0;
            dst.ShiftTimeSync0 = src.ShiftTimeSync0;
            dst.FactorCycleTimeSync1 = src.FactorCycleTimeSync1;
            dst.CycleTimeSync1 = src.CycleTimeSync1;
            dst.ShiftTimeSync1 = src.ShiftTimeSync1;
 
            if (src.SmList != null)
            {
                // A fresh list is assigned, so the destination no longer shares the source's list
                // object, only its items.
                dst.SmList = new List<EcInfoDcOpMode.Sm> { };
                foreach (EcInfoDcOpMode.Sm srcSm in src.SmList)
                {
                    dst.SmList.Add(srcSm);
                }
            }
        }
 
        /// <summary>
        /// Same copy for raw entries. Unlike the overload above, SmList is cleared and refilled in
        /// place, so any holder of the destination list sees the new items.
        /// </summary>
        private static void UpdateUserDefinedOpMode(OpModeEntry2 src, OpModeEntry2 dst)
        {
            dst.Description = src.Description;
            dst.RegLatch = src.RegLatch;
            dst.RegSyncControl = src.RegSyncControl;
            dst.FactorCycleTimeSync0 = src.FactorCycleTimeSync0;
            dst.CycleTimeSync0 = src.CycleTimeSync0;
            dst.FactorShiftTimeSync0 = src.FactorShiftTimeSync0;
            dst.ShiftTimeSync0 = src.ShiftTimeSync0;
            dst.FactorCycleTimeSync1 = src.FactorCycleTimeSync1;
            dst.CycleTimeSync1 = src.CycleTimeSync1;
            dst.FactorShiftTimeSync1 = src.FactorShiftTimeSync1;
            dst.ShiftTimeSync1 = src.ShiftTimeSync1;
 
            if (src.SmList != null)
            {
                dst.SmList.Clear();
                foreach (Sm srcSm in src.SmList)
                {
                    dst.SmList.Add(srcSm);
                }
            }
        }
 
        /// <summary>
        /// The result is a signed whole-number ratio: a positive value multiplies the base, and a
        /// negative value divides it. For example, base 1000 with cycle 4000 gives 4, base 1000
        /// with 250 gives -4, and equal values give 1. Ratios are truncated, so 1000 with 1500
        /// gives 1.
        /// </summary>
        public static int CalcMultiplicator(double baseCycleTime, double cycleTime)
        {
            if (cycleTime > baseCycleTime) return (int)(cycleTime / baseCycleTime);
            if (baseCycleTime > cycleTime) return (int)(baseCycleTime / cycleTime) * -1;
            return 1;
        }
 
        /// <summary>
        /// Field-by-field copy of a config mode into a new raw entry. SmList is not filled here, so
        /// it stays the empty list made by the OpModeEntry2 constructor.
        /// </summary>
        private OpModeEntry2 ConvertOpMode(EcInfoDcOpMode ecOpMode)
        {
            return new OpModeEntry2
            {
                IsUserDefined = ecOpMode.Name.Equals("UserDefined"),
                Name = ecOpMode.Name,
                Description = ecOpMode.Desc,
                RegLatch = ecOpMode.RegLatch,
                RegSyncControl = ecOpMode.RegSyncControl,
                FactorCycleTimeSync0 = ecOpMode.FactorCycleTimeSync0,
                CycleTimeSync0 = ecOpMode.CycleTimeSync0,
                FactorShiftTimeSync0 = ecOpMode.FactorShiftTimeSync0,
                ShiftTimeSync0 = ecOpMode.ShiftTimeSync0,
                FactorCycleTimeSync1 = ecOpMode.FactorCycleTimeSync1,
                CycleTimeSync1 = ecOpMode.CycleTimeSync1,
                FactorShiftTimeSync1 = ecOpMode.FactorShiftTimeSync1,
                ShiftTimeSync1 = ecOpMode.ShiftTimeSync1,
            };
        }
 
        /// <summary>
        /// Loads the raw entry's values into the config's single "UserDefined" mode and returns
        /// that same instance, or null when it is missing.
        /// </summary>
        private EcInfoDcOpMode ConvertOpMode(OpModeEntry2 ecOpMode)
        {
            EcInfoDcOpMode found = _slave.SlaveConfig.Information.Dc.OpModes.FirstOrDefault(o => o.Name.Equals("UserDefined"));
            if (found == null) return null;
            // A config mode whose Desc matches the entry's Description is first copied into
            // "UserDefined". This is the only way SmList and other fields not set below reach it.
            // Desc must be non-null on every config mode, because Equals is called on it.
            EcInfoDcOpMode foundExisting = _slave.SlaveConfig.Information.Dc.OpModes.FirstOrDefault(o => o.Desc.Equals(ecOpMode.Description));
            if (foundExisting != null && !ReferenceEquals(foundExisting, found)) UpdateUserDefinedOpMode(foundExisting, found);
            found.Desc = ecOpMode.Description;
            found.RegLatch = ecOpMode.RegLatch;
            found.RegSyncControl = ecOpMode.RegSyncControl;
            found.FactorCycleTimeSync0 = ecOpMode.FactorCycleTimeSync0;
            found.CycleTimeSync0 = ecOpMode.CycleTimeSync0;
            found.FactorShiftTimeSync0 = ecOpMode.FactorShiftTimeSync0;
            found.ShiftTimeSync0 = ecOpMode.ShiftTimeSync0;
            found.FactorCycleTimeSync1 = ecOpMode.FactorCycleTimeSync1;
            found.CycleTimeSync1 = ecOpMode.CycleTimeSync1;
            found.FactorShiftTimeSync1 = ecOpMode.FactorShiftTimeSync1;
            found.ShiftTimeSync1 = ecOpMode.ShiftTimeSync1;
            return found;
        }
 
        /// <summary>
        /// Reuse happens only when a previous Read saw the same non-zero device cycle time. In that
        /// case the existing non-user-defined entry with the same Name is returned unchanged,
        /// keeping instance identity across Reads.
        /// </summary>
        private OpModeEntry ConvertOpMode2(OpModeEntry2 ecOpMode)
        {
            // Return existing mode
            if (CycleTime > 0 && CycleTime == _slave.Device.SettingsData.CycleTimeUs)
            {
                OpModeEntry foundOpMode = OpModes.FirstOrDefault(o => o.IsUserDefined == false && o.Name.Equals(ecOpMode.Name));
                if (foundOpMode != null) return foundOpMode;
            }
 
            // Create new OpMode
            OpModeEntry opMode = new OpModeEntry();
            opMode.IsUserDefined = ecOpMode.Name.Equals("UserDefined");
            opMode.Name = ecOpMode.Name;
            opMode.Description = ecOpMode.Description;
            // These flags are read live from RegSyncControl and RegLatch through the helper.
            opMode.UseSyncUnits = ecOpMode.RegHelper.SyncOutEnabled;
            opMode.AssignActivate = ecOpMode.RegHelper.AssignActivate;
            opMode.Latch0Enabled = ecOpMode.RegHelper.Latch0Enabled;
            opMode.Latch1Enabled = ecOpMode.RegHelper.Latch1Enabled;
            OpModeEntry2 o2 = ecOpMode;
 
            // Set SyncUnit0
            bool sync0Enabled = ecOpMode.RegHelper.Sync0Enabled;
            // A non-zero raw Sync0 cycle time wins over the factor. For example, CycleTimeSync0
            // 500000 gives EUserDef with 500, whatever the factor is.
            CycleTimeMode mode0 = (o2.CycleTimeSync0 > 0) ? CycleTimeMode.EUserDef : CycleTimeMode.ESyncUnit;
            double factor0 = 1;
            // A negative factor divides and a positive one multiplies. With CycleTimeUs 1000,
            // factor -4 gives 0.25 and cycleTime0 250; factor 2 gives 2000; null or 0 keeps 1000.
            if (o2.FactorCycleTimeSync0 != null && o2.FactorCycleTimeSync0 != 0) factor0 = o2.FactorCycleTimeSync0 < 0 ? 1 / Math.Abs((double)o2.FactorCycleTimeSync0) : (double)o2.FactorCycleTimeSync0;
            double cycleTime0 = factor0 * _slave.Device.SettingsData.CycleTimeUs;
            double userCycleTime0 = o2.CycleTimeSync0 > 0 ? (double)o2.CycleTimeSync0 / 1000 : cycleTime0;
            double shiftTime0 = (double)o2.ShiftTimeSync0 / 1000;
            // Starts as EOff, so a disabled Sync0 leaves CycleTime and ShiftTime at their default
            // values.
            opMode.SyncUnit0.Mode = ECylceTime.EOff;
            if (sync0Enabled)
            {
                if (mode0 == CycleTimeMode.ESyncUnit)
                {
                    opMode.SyncUnit0.Mode = ECylceTime.EMaster;
                    opMode.SyncUnit0.CycleTime = cycleTime0;
                }
                if (mode0 == CycleTimeMode.EUserDef)
                {
                    opMode.SyncUnit0.Mode = ECylceTime.EUserDef;
                    opMode.SyncUnit0.CycleTime = userCycleTime0;
                }
                opMode.SyncUnit0.ShiftTime = shiftTime0;
            }
 
            // Set SyncUnit1
            bool sync1Enabled = ecOpMode.RegHelper.Sync1Enabled;
            // Mapping of the raw factor: a negative value follows the master cycle (ESyncUnit), a
            // positive value follows Sync0 (ESyncUnit0), and null or 0 means a user-defined time.
            // The numeric values of CycleTimeMode differ from ECylceTime, so they must not be cast
            // into each other.
            CycleTimeMode mode1 = (o2.FactorCycleTimeSync1 != null && o2.FactorCycleTimeSync1 != 0) ?
                                    ((o2.FactorCycleTimeSync1 >= 0) ? CycleTimeMode.ESyncUnit0 : CycleTimeMode.ESyncUnit) : CycleTimeMode.EUserDef;
            double factor1master = 1;
            if (o2.FactorCycleTimeSync1 != null && o2.FactorCycleTimeSync1 < 0) factor1master = Math.Abs((double)o2.FactorCycleTimeSync1);
            // The master-based time is taken from ConfigurationDevice.Settings.CycleTimeUs, not
            // from Device.SettingsData. For example, factor -3 with 1000 gives 3000.
            double cycleTime1master = (_slave.SlaveConfig.ConfigurationDevice.Settings.CycleTimeUs) * factor1master;
            double factor1back = 1;
            if (o2.FactorCycleTimeSync1 != null && o2.FactorCycleTimeSync1 > 0) factor1back = Math.Abs((double)o2.FactorCycleTimeSync1);
            // Scales whichever Sync0 time applies. For example, factor 2 with a factor-based
            // cycleTime0 of 1000 gives 2000.
            double cycleTime1back = ((mode0 == CycleTimeMode.ESyncUnit) ? cycleTime0 : userCycleTime0) * factor1back;
            // When the raw Sync1 cycle time is 0, the user-defined time falls back to the
            // Sync0-based value above.
            double userCycleTime1 = o2.CycleTimeSync1 > 0 ? (double)o2.CycleTimeSync1 / 1000 : cycleTime1back;
            double shiftTime1 = (double)o2.ShiftTimeSync1 / 1000;
            opMode.SyncUnit1.Mode = ECylceTime.EOff;
            if (sync1Enabled)
            {
                if (mode1 == CycleTimeMode.ESyncUnit)
                {
                    opMode.SyncUnit1.Mode = ECylceTime.EMaster;
                    opMode.SyncUnit1.CycleTime = cycleTime1master;
                }
                if (mode1 == CycleTimeMode.ESyncUnit0)
                {
                    opMode.SyncUnit1.Mode = ECylceTime.ESyncUnit0;
                    opMode.SyncUnit1.CycleTime = cycleTime1back;
                }
                if (mode1 == CycleTimeMode.EUserDef)
                {
                    opMode.SyncUnit1.Mode = ECylceTime.EUserDef;
                    opMode.SyncUnit1.CycleTime = userCycleTime1;
                }
                opMode.SyncUnit1.ShiftTime = shiftTime1;
            }
 
            // Patch Sync1 back from 0
            if (opMode.SyncUnit0.Mode == ECylceTime.EOff && opMode.SyncUnit1.Mode == ECylceTime.ESyncUnit0)
                opMode.SyncUnit1.Mode = ECylceTime.EUserDef;
 
            // Return new OpMode
            return opMode;
        }
 
        /// <summary>
        /// The reverse conversion. A non-user-defined entry maps back to the OpModes2 entry with
        /// the same Name. Otherwise the shared "UserDefined" raw entry is rewritten and returned,
        /// or null when OpModes2 has none, as before any Read. AssignActivate is not carried back;
        /// only the individual bits are set.
        /// </summary>
        private OpModeEntry2 ConvertOpMode2(OpModeEntry ecOpMode)
        {
            OpModeEntry2 foundOpMode = OpModes2.FirstOrDefault(o => o.IsUserDefined == false && o.Name.Equals(ecOpMode.Name));
            if (foundOpMode != null) return foundOpMode;
            OpModeEntry2 found2 = OpModes2.FirstOrDefault(o => o.Name.Equals("UserDefined"));
            if (found2 == null) return null;
            // A match on Description may be the "UserDefined" entry itself; copying onto itself
            // then leaves it unchanged.
            OpModeEntry2 foundExisting = OpModes2.FirstOrDefault(o => o.Description.Equals(ecOpMode.Description));
            if (foundExisting != null) UpdateUserDefinedOpMode(foundExisting, found2);
            OpModeEntry o1 = ecOpMode;
            found2.Description = o1.Description;
            found2.RegHelper.SyncOutEnabled = ecOpMode.UseSyncUnits;
            found2.RegHelper.Latch0Enabled = ecOpMode.Latch0Enabled;
            found2.RegHelper.Latch1Enabled = ecOpMode.Latch1Enabled;
 
            if (o1.SyncUnit0.Mode != ECylceTime.EOff)
            {
                found2.RegHelper.Sync0Enabled = true;
                found2.ShiftTimeSync0 = (int)(o1.SyncUnit0.ShiftTime * 1000);
                // Writes back into the caller's entry: a zero cycle time becomes the device cycle
                // time before the factor is computed.
                if (o1.SyncUnit0.CycleTime == 0) o1.SyncUnit0.CycleTime = _slave.Device.SettingsData.CycleTimeUs;
                if (o1.SyncUnit0.Mode == ECylceTime.EMaster)
                {
                    found2.CycleTimeSync0 = 0;
                    // Round-trips with the forward conversion. Device 1000 with Sync0 250 gives
                    // factor -4, and the forward step then yields 1000 / 4 = 250. A Sync0 mode of
                    // ESyncUnit0 matches neither branch, so only the enable bit and shift time are
                    // set.
                    found2.FactorCycleTimeSync0 = CalcMultiplicator(_slave.Device.SettingsData.CycleTimeUs, o1.SyncUnit0.CycleTime);
                }
                else if (o1.SyncUnit0.Mode == ECylceTime.EUserDef)
                {
                    found2.CycleTimeSync0 = (uint)(o1.SyncUnit0.CycleTime * 1000);
                    found2.FactorCycleTimeSync0 = null;
                }
            }
            else
            {
                found2.RegHelper.Sync0Enabled = false;
            }
 
            if (o1.SyncUnit1.Mode != ECylceTime.EOff)
            {
                found2.RegHelper.Sync1Enabled = true;
                found2.ShiftTimeSync1 = (int)(o1.SyncUnit1.ShiftTime * 1000);
                if (o1.SyncUnit1.CycleTime == 0) o1.SyncUnit1.CycleTime = _slave.Device.SettingsData.CycleTimeUs;
                if (o1.SyncUnit1.Mode == ECylceTime.EMaster)
                {
                    found2.CycleTimeSync1 = 0;
                    // The sign is flipped because a negative Sync1 factor means master-based.
                    // Device 1000 with Sync1 3000 gives 3, stored as -3. A Sync1 shorter than the
                    // device cycle, such as 500, gives -2, flipped to 2 and then clamped to -1.
                    found2.FactorCycleTimeSync1 = CalcMultiplicator(_slave.Device.SettingsData.CycleTimeUs, o1.SyncUnit1.CycleTime) * -1;
                    if (found2.FactorCycleTimeSync1 >= 0) found2.FactorCycleTimeSync1 = -1;
                }
                else if (o1.SyncUnit1.Mode == ECylceTime.ESyncUnit0)
                {
                    found2.CycleTimeSync1 = 0;
                    // The ratio is taken to Sync0's time and forced positive. For example, Sync0
                    // 1000 with Sync1 2000 gives 2; a Sync1 shorter than Sync0 gives a negative
                    // ratio and is clamped to 1.
                    found2.FactorCycleTimeSync1 = CalcMultiplicator(o1.SyncUnit0.CycleTime, o1.SyncUnit1.CycleTime);
                    if (found2.FactorCycleTimeSync1 <= 0) found2.FactorCycleTimeSync1 = 1;
                }
                else if (o1.SyncUnit1.Mode == ECylceTime.EUserDef)
                {
                    // User-defined times are scaled back up by 1000 into the raw field, and the
                    // factor is cleared so the forward step picks EUserDef.
                    found2.CycleTimeSync1 = (uint)(o1.SyncUnit1.CycleTime * 1000);
                    found2.FactorCycleTimeSync1 = null;
                }
            }
            else
            {
                found2.RegHelper.Sync1Enabled = false;
            }
 
            return found2;
        }
 
        // ------------------------------------------------------------------------------------------
        // Nested Types
        // ------------------------------------------------------------------------------------------
 
        public class SyncUnit
        {
            /// <summary>
            /// One sync unit as seen in OpModeEntry. CycleTime and ShiftTime are on the CycleTimeUs
            /// scale, that is, the raw fields divided by 1000.
            /// </summary>
            public ECylceTime Mode { get; set; }
            public double CycleTime { get; set; }
            public double ShiftTime { get; set; }
        }
 
        /// <summary>
        /// Sync unit modes: EOff disables the unit, EMaster derives the cycle from the master or
        /// device cycle, ESyncUnit0 derives it from Sync0, and EUserDef uses an explicit time.
        /// </summary>
        public enum ECylceTime
        {
            EOff = 0,
            EMaster = 1,
            ESyncUnit0 = 2,
            EUserDef = 3,
        };
 
        /// <summary>
        /// Classification of the raw fields in ConvertOpMode2(OpModeEntry2); used only there.
        /// </summary>
        private enum CycleTimeMode
        {
            ESyncUnit = 0,
            EUserDef = 1,
            ESyncUnit0 = 2,
        };
 
        /// <summary>
        /// View of an op mode with both sync units expanded; produced from OpModeEntry2 by
        /// ConvertOpMode2 and turned back by its overload.
        /// </summary>
        public class OpModeEntry
        {
            public bool IsUserDefined { get; set; }
            public String Name { get; set; }
            public String Description { get; set; }
            public bool UseSyncUnits { get; set; }
            public ushort AssignActivate { get; set; }
            public bool Latch0Enabled { get; set; }
            public bool Latch1Enabled { get; set; }
            public SyncUnit SyncUnit0 { get; set; }
            public SyncUnit SyncUnit1 { get; set; }
            /// <summary>
            /// "UserDefined" is its own key whatever its description; other entries combine Name
            /// and Description, for example "A" and "B" give "A.B". Returns null when the assertion
            /// reports a null Name.
            /// </summary>
            public string SearchKey
            {
                get
                {
                    if (EcResources.Logger.InternalError.AssertArgument(Name != null, "EcEniSlaveDc.OpModeEntry.SearchKey: Name is null!")) return null;
                    if (Name.Equals("UserDefined")) return Name;
                    return Name + "." + Description;
                }
            }
 
            /// <summary>
            /// Both sync units always exist, so the conversions can set their fields without null
            /// checks.
            /// </summary>
            public OpModeEntry()
            {
                SyncUnit0 = new SyncUnit();
                SyncUnit1 = new SyncUnit();
            }
 
            /// <summary>
            /// Returns Description, or Name when Description is null.
            /// </summary>
            public override string ToString()
            {
                return Description ?? Name;
            }
        }
 
        /// <summary>
        /// Exposes the two register bytes that OpModeEntryHelper reads and writes.
        /// </summary>
        public interface IOpModeEntry
        {
            byte RegLatch { get; set; }
            byte RegSyncControl { get; set; }
        }
 
        /// <summary>
        /// Bit view over an entry's register bytes. It stores no state of its own, so every read
        /// and write goes straight to the wrapped entry.
        /// </summary>
        public class OpModeEntryHelper
        {
            private readonly IOpModeEntry _entry;
 
            private byte RegLatch
            {
                get { return _entry.RegLatch; }
                set { _entry.RegLatch = value; }
            }
 
            private byte RegSyncControl
            {
                get { return _entry.RegSyncControl; }
                set { _entry.RegSyncControl = value; }
            }
 
            public ushort AssignActivate
            {
                // RegSyncControl is the high byte and RegLatch the low byte. For example, 0x07 and
                // 0x30 give 0x0730, and setting 0x0730 splits back into the same two bytes.
                get { return (ushort)((RegSyncControl << 8) | RegLatch); }
                set
                {
                    RegLatch = (byte)value;
                    RegSyncControl = (byte)(value >> 8);
                }
            }
 
            public bool SyncOutEnabled
            {
                // Bit 0 of RegSyncControl; each clear mask below removes only its own bit.
                get { return (RegSyncControl & 0x01) != 0; }
                set
                {
                    if (value) RegSyncControl |= 0x01;
                    else RegSyncControl &= 0xfe;
                }
            }
 
            public bool Sync0Enabled
            {
                // Bit 1 of RegSyncControl.
                get { return (RegSyncControl & 0x02) != 0; }
                set
                {
                    if (value) RegSyncControl |= 0x02;
                    else RegSyncControl &= 0xfd;
                }
            }
 
            public bool Sync1Enabled
            {
                // Bit 2 of RegSyncControl.
                get { return (RegSyncControl & 0x04) != 0; }
                set
                {
                    if (value) RegSyncControl |= 0x04;
                    else RegSyncControl &= 0xfb;
                }
            }
 
            public bool Latch0Enabled
            {
                // Bit 4 of RegLatch.
                get { return (RegLatch & 0x10) != 0; }
                set
                {
                    if (value) RegLatch |= 0x10;
                    else RegLatch &= 0xef;
                }
            }
 
            public bool Latch1Enabled
            {
                // Bit 5 of RegLatch.
                get { return (RegLatch & 0x20) != 0; }
                set
                {
                    if (value) RegLatch |= 0x20;
                    else RegLatch &= 0xdf;
                }
            }
 
            public OpModeEntryHelper(IOpModeEntry entry)
            {
                _entry = entry;
            }
        }
 
        /// <summary>
        /// Raw op mode mirroring the config fields. Factors are nullable so that "no factor" stays
        /// distinct from 0, and the cycle and shift times are kept 1000 times larger than the
        /// CycleTimeUs scale.
        /// </summary>
        public class OpModeEntry2 : IOpModeEntry
        {
            private readonly OpModeEntryHelper _helper;
 
            public bool IsUserDefined { get; set; }
            public String Name { get; set; }
            public String Description { get; set; }
            public byte RegLatch { get; set; }
            public byte RegSyncControl { get; set; }
            public int? FactorCycleTimeSync0 { get; set; }
            public uint CycleTimeSync0 { get; set; }
            public int? FactorShiftTimeSync0 { get; set; }
            public int ShiftTimeSync0 { get; set; }
            public int? FactorCycleTimeSync1 { get; set; }
            public uint CycleTimeSync1 { get; set; }
            public int? FactorShiftTimeSync1 { get; set; }
            public int ShiftTimeSync1 { get; set; }
            public List<Sm> SmList { get; set; }
            public OpModeEntryHelper RegHelper
            {
                get { return _helper; }
            }
            /// <summary>
            /// Built by the same rule as OpModeEntry.SearchKey, so an entry and its converted
            /// counterpart share a key.
            /// </summary>
            public string SearchKey
            {
                get
                {
                    if (EcResources.Logger.InternalError.AssertArgument(Name != null, "EcEniSlaveDc.OpModeEntry2.SearchKey: Name is null!")) return null;
                    if (Name.Equals("UserDefined")) return Name;
                    return Name + "." + Description;
                }
            }
 
            public OpModeEntry2()
            {
                // The helper wraps this instance, so RegHelper changes this entry's RegLatch and
                // RegSyncControl directly.
                _helper = new OpModeEntryHelper(this);
                SmList = new List<Sm>();
            }
 
            public override string ToString()
            {
                return Description ?? Name;
            }
        }
 
        public class Sm
        {
            public int No { get; set; }
            /// <summary>
            /// The setter is protected, so outside code can change the list's items but not replace
            /// the list.
            /// </summary>
            public List<Pdo> Pdos { get; protected set; }
            public Sm()
            {
                Pdos = new List<Pdo>();
            }
            public class Pdo
            {
                public uint Index { get; set; }
                public int? OsFac { get; set; }
            }
        }
 
        /// <summary>
        /// Selection in view terms; Read fills it from Settings2 by SearchKey.
        /// </summary>
        public class DcSettings
        {
            public OpModeEntry OpMode { get; set; }
            public bool DcActive { get; set; }
        }
 
        /// <summary>
        /// Selection in raw terms; Read sets DcActive from the config's DcEnabled().
        /// </summary>
        public class DcSettings2
        {
            public OpModeEntry2 OpMode { get; set; }
            public bool DcActive { get; set; }
        }
    }
 
}
