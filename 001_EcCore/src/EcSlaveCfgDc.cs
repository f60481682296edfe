/*
 * Wraps a slave's distributed-clock configuration, taken from its ENI data, in two parallel
 * models. One is a flat model (OpModeEntry) whose sync units each carry a mode, cycle time and
 * shift time. The other is a register-level model (OpModeEntry2) holding raw factors and times.
 * Create copies the op-mode lists from the ENI slave and then calls Read to load the current
 * settings. Write2 pushes settings back into the ENI data, posts a change notification and updates
 * slave dependencies. The ConvertOpMode2 overloads translate between the two models using the
 * device's master cycle time, and UpdateSyncUnit0/1 round-trip through both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcCore
{
    /// <summary>
    /// Instances come only from Create, because the constructor is private. OpModes and OpModes2
    /// are never null after construction.
    /// </summary>
    public class EcSlaveCfgDc
    {
        /// <summary>
        /// Supplies the ENI slave data and the owning device, whose master cycle time feeds every
        /// conversion between the two models.
        /// </summary>
        private readonly EcSlave _slave;

        /// <summary>
        /// Holds the ENI cycle time at which OpModes was last loaded. Read compares against it to
        /// decide whether to rebuild that list.
        /// </summary>
        private uint _cycleTimeUs;

        public ReadOnlyCollection<OpModeEntry> OpModes { get; set; }

        public ReadOnlyCollection<OpModeEntry2> OpModes2 { get; set; }

        public DcSettings Settings { get; set; }

        public DcSettings2 Settings2 { get; set; }

        /// <summary>
        /// Fills empty defaults first, so a slave without ENI data still has empty lists and blank
        /// settings rather than nulls.
        /// </summary>
        private EcSlaveCfgDc(EcSlave slave)
        {
            _slave = slave;
            OpModes = new List<OpModeEntry>().AsReadOnly();
            OpModes2 = new List<OpModeEntry2>().AsReadOnly();
            Settings = new DcSettings();
            Settings2 = new DcSettings2();
            if (_slave.EniSlave == null)
                return;
            // Each ENI entry is copied into a new object, so later edits to these lists do not
            // touch the ENI data directly.
            var opModes = _slave.EniSlave.DcData.OpModes.Select(ConvertOpMode).ToList();
            OpModes = opModes.AsReadOnly();
            var opModes2 = _slave.EniSlave.DcData.OpModes2.Select(ConvertOpMode).ToList();
            OpModes2 = opModes2.AsReadOnly();
            _cycleTimeUs = _slave.EniSlave.DcData.CycleTime;
        }

        /// <summary>
        /// Returns null when the slave check fails. Otherwise it constructs the object and runs
        /// Read at once, so Settings and Settings2 reflect the ENI data.
        /// </summary>
        public static EcSlaveCfgDc Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveDc: slave is null!"))
                return null;
            var slaveCfgDc = new EcSlaveCfgDc(slave);
            slaveCfgDc.Read();
            return slaveCfgDc;
        }

        /// <summary>
        /// Leaves the current values untouched when there is no ENI slave or the slave does not
        /// support DC. Only OpModes is reloaded here; OpModes2 keeps the list built in the
        /// constructor.
        /// </summary>
        public void Read()
        {
            if (_slave.EniSlave == null)
                return;
            if (!_slave.EniSlave.IsSupported(EcEniSlave.EFeature.EDc))
                return;
            // Reloads when nothing is cached yet (zero) or the ENI cycle time moved. For example,
            // a cached 1000 against an ENI value of 2000 rebuilds the list and caches 2000.
            if (_cycleTimeUs == 0U || _cycleTimeUs != _slave.EniSlave.DcData.CycleTime)
            {
                var opModes = _slave.EniSlave.DcData.OpModes.Select(ConvertOpMode).ToList();
                OpModes = opModes.AsReadOnly();
                _cycleTimeUs = _slave.EniSlave.DcData.CycleTime;
            }
            // Both settings objects are rebuilt as fresh copies on every successful Read, even
            // when the op-mode list was kept.
            Settings = CreateSettingsInt(_slave.EniSlave);
            Settings2 = CreateSettings2(_slave.EniSlave);
        }

        /// <summary>
        /// Maps the flat op mode onto an OpModes2 entry and delegates to Write2. If ConvertOpMode2
        /// finds neither a matching name nor a "UserDefined" entry, OpMode is passed on as null.
        /// </summary>
        [Obsolete("Please use 'Write2' instead.")]
        public bool Write(DcSettings settings, bool skipUpdateDependencies = false)
        {
            if (Logger.InternalError.AssertArgument(settings != null, "EcSlaveCfgDc.Write: settings is null!"))
                return false;
            var newSettings = new DcSettings2
            {
                OpMode = ConvertOpMode2(settings.OpMode),
                DcActive = settings.DcActive
            };
            return Write2(newSettings, skipUpdateDependencies);
        }

        /// <summary>
        /// The order matters: the caller's object is stored, copied into the ENI Settings2, and
        /// that ENI object is written before observers are notified. The dependency update runs
        /// last, so it sees the new values. The caller's instance is kept by reference.
        /// </summary>
        public bool Write2(DcSettings2 settings, bool skipUpdateDependencies = false)
        {
            if (Logger.InternalError.AssertArgument(settings != null, "EcSlaveCfgDc.Write2: settings is null!"))
                return false;
            Settings2 = settings;
            // Writes a new ENI op-mode copy into the existing ENI settings object rather than
            // replacing that object.
            ConvertSettings(Settings2, _slave.EniSlave.DcData.Settings2);
            _slave.EniSlave.DcData.Write2(_slave.EniSlave.DcData.Settings2, false);
            _slave.Device.Notifier.Add(NotificationCode.EOnDcTabChanged, null);
            _slave.UpdateSlaveDependencies(skipUpdateDependencies);
            return true;
        }

        /// <summary>
        /// Copies the op mode and the active flag into an existing ENI object. It returns without
        /// change if either argument is null.
        /// </summary>
        internal static void ConvertSettings(DcSettings settings, EcEniSlaveDc.DcSettings eniSettings)
        {
            if (Logger.InternalError.AssertArgument(settings != null, "EcSlaveCfgDc.ConvertSettings(): settings is null!"))
                return;
            if (Logger.InternalError.AssertArgument(eniSettings != null, "EcSlaveCfgDc.ConvertSettings(): eniSettings is null!"))
                return;
            eniSettings.OpMode = ConvertOpMode(settings.OpMode);
            eniSettings.DcActive = settings.DcActive;
        }

        internal static void ConvertSettings(DcSettings2 settings, EcEniSlaveDc.DcSettings2 eniSettings)
        {
            if (Logger.InternalError.AssertArgument(settings != null, "EcSlaveCfgDc.ConvertSettings(): settings is null!"))
                return;
            if (Logger.InternalError.AssertArgument(eniSettings != null, "EcSlaveCfgDc.ConvertSettings(): eniSettings is null!"))
                return;
            eniSettings.OpMode = ConvertOpMode(settings.OpMode);
            eniSettings.DcActive = settings.DcActive;
        }

        [Obsolete("CreateSettings is deprecated, please use CreateSettings2 instead.")]
        public static DcSettings CreateSettings(EcEniSlave eniSlave) => CreateSettingsInt(eniSlave);

        /// <summary>
        /// Returns null for a null ENI slave. Otherwise it builds a fresh DcSettings from the ENI
        /// flat settings, with the op mode copied rather than shared.
        /// </summary>
        private static DcSettings CreateSettingsInt(EcEniSlave eniSlave)
        {
            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgDc.CreateSettings(): eniSlave is null!"))
                return null;
            EcEniSlaveDc.DcSettings settings = eniSlave.DcData.Settings;
            return new DcSettings
            {
                OpMode = ConvertOpMode(settings.OpMode),
                DcActive = settings.DcActive
            };
        }

        /// <summary>
        /// Returns false (treated as unchanged) when either side is null. Otherwise it reports a
        /// change when DcActive differs or EcListHelper.PropertiesEquals, given the property name
        /// RegHelper, finds the op modes unequal.
        /// </summary>
        public static bool SettingsChanged(DcSettings2 settings1, DcSettings2 settings2)
        {
            if (Logger.InternalError.AssertArgument(settings1 != null, "EcSlaveCfgDc.SettingsChanged: settings1 is null!"))
                return false;
            if (Logger.InternalError.AssertArgument(settings2 != null, "EcSlaveCfgDc.SettingsChanged: settings2 is null!"))
                return false;
            return settings1.DcActive != settings2.DcActive || !EcListHelper.PropertiesEquals(settings1.OpMode, settings2.OpMode, "RegHelper");
        }

        /// <summary>
        /// Like CreateSettingsInt but for the register-level settings; returns null for a null ENI
        /// slave.
        /// </summary>
        public static DcSettings2 CreateSettings2(EcEniSlave eniSlave)
        {
            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgDc.CreateSettings2(): eniSlave is null!"))
                return null;
            EcEniSlaveDc.DcSettings2 settings = eniSlave.DcData.Settings2;
            return new DcSettings2
            {
                OpMode = ConvertOpMode(settings.OpMode),
                DcActive = settings.DcActive
            };
        }

        /// <summary>
        /// Copies fields one by one. The new entry builds its own RegHelper in its constructor, so
        /// no helper is carried over from the ENI object.
        /// </summary>
        public static OpModeEntry2 ConvertOpMode(EcEniSlaveDc.OpModeEntry2 ecOpMode)
        {
            if (Logger.InternalError.AssertArgument(ecOpMode != null, "EcSlaveCfgDc.ConvertOpMode(): ecOpMode is null!"))
                return null;
            return new OpModeEntry2
            {
                IsUserDefined = ecOpMode.IsUserDefined,
                Name = ecOpMode.Name,
                Description = ecOpMode.Description,
                RegLatch = ecOpMode.RegLatch,
                RegSyncControl = ecOpMode.RegSyncControl,
                FactorCycleTimeSync0 = ecOpMode.FactorCycleTimeSync0,
                CycleTimeSync0 = ecOpMode.CycleTimeSync0,
                FactorShiftTimeSync0 = ecOpMode.FactorShiftTimeSync0,
                ShiftTimeSync0 = ecOpMode.ShiftTimeSync0,
                FactorCycleTimeSync1 = ecOpMode.FactorCycleTimeSync1,
                CycleTimeSync1 = ecOpMode.CycleTimeSync1,
                FactorShiftTimeSync1 = ecOpMode.FactorShiftTimeSync1,
                ShiftTimeSync1 = ecOpMode.ShiftTimeSync1
            };
        }

        /// <summary>
        /// Reuses a non-user-defined entry from OpModes when the name matches. That instance is the
        /// list element itself, so callers that modify the result also modify OpModes. Otherwise it
        /// derives sync units from the register values and the master cycle time.
        /// </summary>
        public OpModeEntry ConvertOpMode2(OpModeEntry2 ecOpMode)
        {
            OpModeEntry opModeEntry1 = OpModes.FirstOrDefault((OpModeEntry o) => !o.IsUserDefined && o.Name.Equals(ecOpMode.Name));
            if (opModeEntry1 != null)
                return opModeEntry1;
            var opModeEntry2 = new OpModeEntry()
            {
                IsUserDefined = ecOpMode.Name.Equals("UserDefined"),
                Name = ecOpMode.Name,
                Description = ecOpMode.Description,
                UseSyncUnits = ecOpMode.RegHelper.SyncOutEnabled,
                AssignActivate = ecOpMode.RegHelper.AssignActivate,
                Latch0Enabled = ecOpMode.RegHelper.Latch0Enabled,
                Latch1Enabled = ecOpMode.RegHelper.Latch1Enabled
            };

            var ecOpModeCopy2 = ecOpMode;
            var sync0 = ecOpMode.RegHelper.Sync0Enabled;
            // An explicit sync 0 cycle time greater than zero selects the user-defined mode; zero
            // means the time follows the master cycle.
            var sync0CycleTimeMode = ecOpMode.CycleTimeSync0 > 0U ? ECylceTime.EUserDef : ECylceTime.EMaster;

            var sync0FactorVal = 1.0;
            // A positive factor multiplies the master cycle time and a negative one divides it.
            // With a master time of 1000, factor 2 gives 2000 and factor -4 gives 250. A null or
            // zero factor leaves the time at 1000.
            if (ecOpModeCopy2.FactorCycleTimeSync0 != null && ecOpModeCopy2.FactorCycleTimeSync0.Value != 0)
                sync0FactorVal = ecOpModeCopy2.FactorCycleTimeSync0.Value < 0
                    ? 1.0 / Math.Abs(ecOpModeCopy2.FactorCycleTimeSync0.Value)
                    : ecOpModeCopy2.FactorCycleTimeSync0.Value;

            var masterCt = sync0FactorVal * _slave.Device.SettingsData.Settings.CycleTimeUs;
            // An explicit value is divided by 1000, so 500000 becomes 500.0. Without one, the
            // master-derived time is used.
            var sync0CycleTime = ecOpModeCopy2.CycleTimeSync0 > 0U ? ecOpModeCopy2.CycleTimeSync0 / 1000.0 : masterCt;
            var sync0ShiftTime = ecOpModeCopy2.ShiftTimeSync0 / 1000.0;
            // Defaults to off, so the sync 0 mode and times are filled in only when the register
            // helper reports sync 0 enabled.
            opModeEntry2.SyncUnit0.Mode = ECylceTime.EOff;
            if (sync0)
            {
                if (sync0CycleTimeMode == ECylceTime.EMaster)
                {
                    opModeEntry2.SyncUnit0.Mode = ECylceTime.EMaster;
                    opModeEntry2.SyncUnit0.CycleTime = masterCt;
                }
                if (sync0CycleTimeMode == ECylceTime.EUserDef)
                {
                    opModeEntry2.SyncUnit0.Mode = ECylceTime.EUserDef;
                    opModeEntry2.SyncUnit0.CycleTime = sync0CycleTime;
                }

                opModeEntry2.SyncUnit0.ShiftTime = sync0ShiftTime;
            }

            var sync1 = ecOpMode.RegHelper.Sync1Enabled;
            // A null or zero factor means user-defined, a negative factor means relative to the
            // master cycle, and a positive factor means relative to sync unit 0.
            var sync1CycleTimeMode = ecOpModeCopy2.FactorCycleTimeSync1 == null || ecOpModeCopy2.FactorCycleTimeSync1.Value == 0 ? ECylceTime.EUserDef : ecOpModeCopy2.FactorCycleTimeSync1.Value < 0 ? ECylceTime.EMaster : ECylceTime.ESyncUnit0;

            var sync1FactorValMaster = 1.0;
            // Unlike sync 0, a negative sync 1 factor multiplies: factor -3 with a master time of
            // 1000 gives 3000.
            if (ecOpModeCopy2.FactorCycleTimeSync1 != null && ecOpModeCopy2.FactorCycleTimeSync1.Value < 0)
                sync1FactorValMaster = Math.Abs(ecOpModeCopy2.FactorCycleTimeSync1.Value);
            var masterSyncUnit1Ct = _slave.Device.SettingsData.Settings.CycleTimeUs * sync1FactorValMaster;

            var sync1FactorValUnit0 = 1.0;
            if (ecOpModeCopy2.FactorCycleTimeSync1 != null && ecOpModeCopy2.FactorCycleTimeSync1.Value > 0)
                sync1FactorValUnit0 = Math.Abs(ecOpModeCopy2.FactorCycleTimeSync1.Value);
            // A positive factor scales the sync 0 cycle time: factor 2 with a sync 0 time of 250
            // gives 500. A non-positive factor leaves the sync 0 time unchanged.
            var syncUnit0SyncUnit1Ct = (sync0CycleTimeMode == ECylceTime.EMaster ? masterCt : sync0CycleTime) * sync1FactorValUnit0;

            // A user-defined sync 1 with no explicit time falls back to the sync-0-based value
            // computed above.
            var sync1CycleTime = ecOpModeCopy2.CycleTimeSync1 > 0U ? ecOpModeCopy2.CycleTimeSync1 / 1000.0 : syncUnit0SyncUnit1Ct;
            var sync1ShiftTime = ecOpModeCopy2.ShiftTimeSync1 / 1000.0;
            opModeEntry2.SyncUnit1.Mode = ECylceTime.EOff;
            if (sync1)
            {
                if (sync1CycleTimeMode == ECylceTime.EMaster)
                {
                    opModeEntry2.SyncUnit1.Mode = ECylceTime.EMaster;
                    opModeEntry2.SyncUnit1.CycleTime = masterSyncUnit1Ct;
                }
                if (sync1CycleTimeMode == ECylceTime.ESyncUnit0)
                {
                    opModeEntry2.SyncUnit1.Mode = ECylceTime.ESyncUnit0;
                    opModeEntry2.SyncUnit1.CycleTime = syncUnit0SyncUnit1Ct;
                }
                if (sync1CycleTimeMode == ECylceTime.EUserDef)
                {
                    opModeEntry2.SyncUnit1.Mode = ECylceTime.EUserDef;
                    opModeEntry2.SyncUnit1.CycleTime = sync1CycleTime;
                }
                opModeEntry2.SyncUnit1.ShiftTime = sync1ShiftTime;
            }

            // A sync 1 defined relative to a disabled sync 0 is relabelled user-defined. It keeps
            // the cycle time already computed.
            if (opModeEntry2.SyncUnit0.Mode == ECylceTime.EOff && opModeEntry2.SyncUnit1.Mode == ECylceTime.ESyncUnit0)
                opModeEntry2.SyncUnit1.Mode = ECylceTime.EUserDef;

            return opModeEntry2;
        }

        /// <summary>
        /// Returns the unchanged OpModes2 entry when a non-user-defined entry shares the name; the
        /// sync unit values are then ignored. Otherwise it edits the shared "UserDefined" entry of
        /// OpModes2 in place and returns it, or returns null if no such entry exists.
        /// </summary>
        public OpModeEntry2 ConvertOpMode2(OpModeEntry ecOpMode)
        {
            OpModeEntry2 opModeEntry1 = OpModes2.FirstOrDefault((OpModeEntry2 o) => !o.IsUserDefined && o.Name.Equals(ecOpMode.Name));
            if (opModeEntry1 != null)
                return opModeEntry1;
            OpModeEntry2 opModeEntry2 = OpModes2.FirstOrDefault((OpModeEntry2 o) => o.Name.Equals("UserDefined"));
            if (opModeEntry2 == null)
                return null;
            // When an entry's description equals the incoming one, its register values are first
            // copied into the user-defined entry as a base. The fields below then overwrite the
            // sync settings.
            OpModeEntry2 opModeEntry3 = OpModes2.FirstOrDefault((OpModeEntry2 o) => o.Description != null && o.Description.Equals(ecOpMode.Description));
            if (opModeEntry3 != null)
                UpdateUserDefinedOpMode(opModeEntry3, opModeEntry2);
            // This is the same reference as the argument. The zero cycle times replaced below are
            // therefore written back into the caller's SyncUnit objects.
            OpModeEntry ecOpModeCopy = ecOpMode;
            opModeEntry2.Description = ecOpModeCopy.Description;
            opModeEntry2.RegHelper.SyncOutEnabled = ecOpMode.UseSyncUnits;
            if (ecOpModeCopy.SyncUnit0.Mode != ECylceTime.EOff)
            {
                opModeEntry2.RegHelper.Sync0Enabled = true;
                // The shift time is scaled by 1000 and truncated to int, so 12.5 becomes 12500.
                opModeEntry2.ShiftTimeSync0 = (int)(ecOpModeCopy.SyncUnit0.ShiftTime * 1000.0);
                if (ecOpModeCopy.SyncUnit0.CycleTime == 0.0)
                    ecOpModeCopy.SyncUnit0.CycleTime = _slave.Device.SettingsData.Settings.CycleTimeUs;
                if (ecOpModeCopy.SyncUnit0.Mode == ECylceTime.EMaster)
                {
                    opModeEntry2.CycleTimeSync0 = 0U;
                    // Master mode stores no explicit time and records the ratio from
                    // EcEniSlaveDc.CalcMultiplicator as the factor. The decoding in the other
                    // overload reads that factor back as a multiplier or divisor.
                    opModeEntry2.FactorCycleTimeSync0 = new int?(EcEniSlaveDc.CalcMultiplicator(_slave.Device.SettingsData.Settings.CycleTimeUs, ecOpModeCopy.SyncUnit0.CycleTime));
                }
                else if (ecOpModeCopy.SyncUnit0.Mode == ECylceTime.EUserDef)
                {
                    // User-defined mode stores the time scaled by 1000 and clears the factor, so
                    // 250.0 becomes 250000. Decoding then sees an explicit time and chooses
                    // user-defined again.
                    opModeEntry2.CycleTimeSync0 = (uint)(ecOpModeCopy.SyncUnit0.CycleTime * 1000.0);
                    opModeEntry2.FactorCycleTimeSync0 = new int?();
                }
            }
            else
                opModeEntry2.RegHelper.Sync0Enabled = false;
            if (ecOpModeCopy.SyncUnit1.Mode != ECylceTime.EOff)
            {
                opModeEntry2.RegHelper.Sync1Enabled = true;
                opModeEntry2.ShiftTimeSync1 = (int)(ecOpModeCopy.SyncUnit1.ShiftTime * 1000.0);
                if (ecOpModeCopy.SyncUnit1.CycleTime == 0.0)
                    ecOpModeCopy.SyncUnit1.CycleTime = _slave.Device.SettingsData.Settings.CycleTimeUs;
                if (ecOpModeCopy.SyncUnit1.Mode == ECylceTime.EMaster)
                {
                    opModeEntry2.CycleTimeSync1 = 0U;
                    // The factor is negated because decoding treats a negative sync 1 factor as
                    // master-relative. A result that is not negative is forced to -1, so it cannot
                    // be misread as sync-0-relative or user-defined.
                    opModeEntry2.FactorCycleTimeSync1 = new int?(EcEniSlaveDc.CalcMultiplicator(_slave.Device.SettingsData.Settings.CycleTimeUs, ecOpModeCopy.SyncUnit1.CycleTime) * -1);
                    if (opModeEntry2.FactorCycleTimeSync1 >= 0)
                        opModeEntry2.FactorCycleTimeSync1 = new int?(-1);
                }
                else if (ecOpModeCopy.SyncUnit1.Mode == ECylceTime.ESyncUnit0)
                {
                    opModeEntry2.CycleTimeSync1 = 0U;
                    // A factor of zero or below would decode as user-defined or master-relative,
                    // so it is clamped to 1 to stay sync-0-relative.
                    opModeEntry2.FactorCycleTimeSync1 = new int?(EcEniSlaveDc.CalcMultiplicator(ecOpModeCopy.SyncUnit0.CycleTime, ecOpModeCopy.SyncUnit1.CycleTime));
                    if (opModeEntry2.FactorCycleTimeSync1 <= 0)
                        opModeEntry2.FactorCycleTimeSync1 = new int?(1);
                }
                else if (ecOpModeCopy.SyncUnit1.Mode == ECylceTime.EUserDef)
                {
                    // Same encoding as the user-defined sync 0 case: the time is scaled by 1000
                    // into an unsigned value and the factor is cleared.
                    opModeEntry2.CycleTimeSync1 = (uint)(ecOpModeCopy.SyncUnit1.CycleTime * 1000.0);
                    opModeEntry2.FactorCycleTimeSync1 = new int?();
                }
            }
            else
                opModeEntry2.RegHelper.Sync1Enabled = false;
            return opModeEntry2;
        }

        /// <summary>
        /// Field-by-field copy back into a new ENI object; it returns null for a null argument.
        /// RegHelper is not part of the copy.
        /// </summary>
        public static EcEniSlaveDc.OpModeEntry2 ConvertOpMode(OpModeEntry2 ecOpMode)
        {
            if (Logger.InternalError.AssertArgument(ecOpMode != null, "EcSlaveCfgDc.ConvertOpMode(): ecOpMode is null!"))
                return null;
            return new EcEniSlaveDc.OpModeEntry2()
            {
                IsUserDefined = ecOpMode.IsUserDefined,
                Name = ecOpMode.Name,
                Description = ecOpMode.Description,
                RegLatch = ecOpMode.RegLatch,
                RegSyncControl = ecOpMode.RegSyncControl,
                FactorCycleTimeSync0 = ecOpMode.FactorCycleTimeSync0,
                CycleTimeSync0 = ecOpMode.CycleTimeSync0,
                FactorShiftTimeSync0 = ecOpMode.FactorShiftTimeSync0,
                ShiftTimeSync0 = ecOpMode.ShiftTimeSync0,
                FactorCycleTimeSync1 = ecOpMode.FactorCycleTimeSync1,
                CycleTimeSync1 = ecOpMode.CycleTimeSync1,
                FactorShiftTimeSync1 = ecOpMode.FactorShiftTimeSync1,
                ShiftTimeSync1 = ecOpMode.ShiftTimeSync1
            };
        }

        /// <summary>
        /// Copies the flat ENI entry, converting each sync unit into a new object so the result
        /// shares no sync unit with the ENI data.
        /// </summary>
        public static OpModeEntry ConvertOpMode(EcEniSlaveDc.OpModeEntry ecOpMode)
        {
            if (Logger.InternalError.AssertArgument(ecOpMode != null, "EcSlaveCfgDc.ConvertOpMode(): ecOpMode is null!"))
                return null;
            return new OpModeEntry()
            {
                IsUserDefined = ecOpMode.IsUserDefined,
                Name = ecOpMode.Name,
                Description = ecOpMode.Description,
                UseSyncUnits = ecOpMode.UseSyncUnits,
                AssignActivate = ecOpMode.AssignActivate,
                Latch0Enabled = ecOpMode.Latch0Enabled,
                Latch1Enabled = ecOpMode.Latch1Enabled,
                SyncUnit0 = ConvertSyncUnit(ecOpMode.SyncUnit0),
                SyncUnit1 = ConvertSyncUnit(ecOpMode.SyncUnit1)
            };
        }

        /// <summary>
        /// The inverse of the previous overload, building new ENI sync unit objects from the flat
        /// entry.
        /// </summary>
        public static EcEniSlaveDc.OpModeEntry ConvertOpMode(OpModeEntry ecOpMode)
        {
            if (Logger.InternalError.AssertArgument(ecOpMode != null, "EcSlaveCfgDc.ConvertOpMode(): ecOpMode is null!"))
                return null;
            return new EcEniSlaveDc.OpModeEntry()
            {
                IsUserDefined = ecOpMode.IsUserDefined,
                Name = ecOpMode.Name,
                Description = ecOpMode.Description,
                UseSyncUnits = ecOpMode.UseSyncUnits,
                AssignActivate = ecOpMode.AssignActivate,
                Latch0Enabled = ecOpMode.Latch0Enabled,
                Latch1Enabled = ecOpMode.Latch1Enabled,
                SyncUnit0 = ConvertSyncUnit(ecOpMode.SyncUnit0),
                SyncUnit1 = ConvertSyncUnit(ecOpMode.SyncUnit1)
            };
        }

        /// <summary>
        /// Copies everything except Name and IsUserDefined. Sync unit values go into dst's existing
        /// SyncUnit objects, not shared references, and the method returns silently if either entry
        /// is null.
        /// </summary>
        public static void UpdateUserDefinedOpMode(OpModeEntry src, OpModeEntry dst)
        {
            if (Logger.InternalError.AssertArgument(src != null, "EcSlaveCfgDc.UpdateUserDefinedOpMode(): src is null!"))
                return;
            if (Logger.InternalError.AssertArgument(dst != null, "EcSlaveCfgDc.UpdateUserDefinedOpMode(): dst is null!"))
                return;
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
        }

        /// <summary>
        /// Register-level counterpart: copies the description and all register and timing fields,
        /// leaving Name, IsUserDefined and the helper of dst as they were.
        /// </summary>
        public static void UpdateUserDefinedOpMode(OpModeEntry2 src, OpModeEntry2 dst)
        {
            if (Logger.InternalError.AssertArgument(src != null, "EcSlaveCfgDc.UpdateUserDefinedOpMode(): src is null!"))
                return;
            if (Logger.InternalError.AssertArgument(dst != null, "EcSlaveCfgDc.UpdateUserDefinedOpMode(): dst is null!"))
                return;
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
        }

        /// <summary>
        /// The mode is cast by numeric value, which relies on both ECylceTime enums numbering their
        /// members the same way.
        /// </summary>
        private static SyncUnit ConvertSyncUnit(EcEniSlaveDc.SyncUnit ecSyncUnit) => new SyncUnit()
        {
            Mode = (EcSlaveCfgDc.ECylceTime)ecSyncUnit.Mode,
            CycleTime = ecSyncUnit.CycleTime,
            ShiftTime = ecSyncUnit.ShiftTime
        };

        /// <summary>
        /// Same numeric cast in the opposite direction.
        /// </summary>
        private static EcEniSlaveDc.SyncUnit ConvertSyncUnit(SyncUnit ecSyncUnit) => new EcEniSlaveDc.SyncUnit()
        {
            Mode = (EcEniSlaveDc.ECylceTime)ecSyncUnit.Mode,
            CycleTime = ecSyncUnit.CycleTime,
            ShiftTime = ecSyncUnit.ShiftTime
        };

        /// <summary>
        /// Decodes against the current master cycle time. For a named non-user-defined mode it
        /// returns the stored OpModes sync unit itself, not a copy.
        /// </summary>
        public SyncUnit CalculateSyncUnit0(OpModeEntry2 ecOpMode) => ConvertOpMode2(ecOpMode).SyncUnit0;

        public SyncUnit CalculateSyncUnit1(OpModeEntry2 ecOpMode) => ConvertOpMode2(ecOpMode).SyncUnit1;

        /// <summary>
        /// Round-trips the entry: decode, swap in the new sync unit 0, re-encode, then copy only
        /// the sync 0 register fields back. The re-encode step may also edit the shared
        /// "UserDefined" entry of OpModes2. If it finds no entry to return, the copy-back fails on
        /// a null result.
        /// </summary>
        public void UpdateSyncUnit0(OpModeEntry2 ecOpMode, SyncUnit syncUnit)
        {
            var opModeEntry = ConvertOpMode2(ecOpMode);
            opModeEntry.SyncUnit0 = syncUnit;
            var opModeEntry2 = ConvertOpMode2(opModeEntry);
            ecOpMode.RegHelper.Sync0Enabled = opModeEntry2.RegHelper.Sync0Enabled;
            ecOpMode.CycleTimeSync0 = opModeEntry2.CycleTimeSync0;
            ecOpMode.FactorCycleTimeSync0 = opModeEntry2.FactorCycleTimeSync0;
            ecOpMode.ShiftTimeSync0 = opModeEntry2.ShiftTimeSync0;
        }

        /// <summary>
        /// Same round-trip for sync unit 1; the sync 0 fields of ecOpMode are left untouched.
        /// </summary>
        public void UpdateSyncUnit1(OpModeEntry2 ecOpMode, SyncUnit syncUnit)
        {
            var opModeEntry = ConvertOpMode2(ecOpMode);
            opModeEntry.SyncUnit1 = syncUnit;
            var opModeEntry2 = ConvertOpMode2(opModeEntry);
            ecOpMode.RegHelper.Sync1Enabled = opModeEntry2.RegHelper.Sync1Enabled;
            ecOpMode.CycleTimeSync1 = opModeEntry2.CycleTimeSync1;
            ecOpMode.FactorCycleTimeSync1 = opModeEntry2.FactorCycleTimeSync1;
            ecOpMode.ShiftTimeSync1 = opModeEntry2.ShiftTimeSync1;
        }

        /// <summary>
        /// Serialized under the XML type name DcSyncUnit. CycleTime and ShiftTime share the scale
        /// of the device cycle time, and the register fields use 1000 times that scale.
        /// </summary>
        [XmlType("DcSyncUnit")]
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
            /// Returns the bare name for the user-defined entry and "Name.Description" for all
            /// others. It returns null when Name is null.
            /// </summary>
            public string SearchKey
            {
                get
                {
                    if (Logger.InternalError.AssertArgument(Name != null, "EcSlaveCfgDc.OpModeEntry.SearchKey: Name is null!"))
                        return null;
                    if (Name.Equals("UserDefined"))
                        return Name;
                    return Name + "." + Description;
                }
            }

            /// <summary>
            /// Creates both sync units up front, so the conversion code can set their members
            /// without null checks.
            /// </summary>
            public OpModeEntry()
            {
                SyncUnit0 = new SyncUnit();
                SyncUnit1 = new SyncUnit();
            }

            /// <summary>
            /// Falls back to Name when there is no description.
            /// </summary>
            public override string ToString() => Description ?? Name;
        }

        public class OpModeEntry2 : EcEniSlaveDc.IOpModeEntry
        {
            /// <summary>
            /// Built once in the constructor and bound to this entry; RegHelper exposes it, and the
            /// copy and update methods never replace it.
            /// </summary>
            private readonly EcEniSlaveDc.OpModeEntryHelper _helper;

            public bool IsUserDefined { get; set; }

            public string Name { get; set; }

            public string Description { get; set; }

            public byte RegLatch { get; set; }

            public byte RegSyncControl { get; set; }

            /// <summary>
            /// A null factor means the cycle time is given explicitly; ConvertOpMode2 reads the
            /// sign of a non-null factor as described there.
            /// </summary>
            public int? FactorCycleTimeSync0 { get; set; }

            public uint CycleTimeSync0 { get; set; }

            public int? FactorShiftTimeSync0 { get; set; }

            public int ShiftTimeSync0 { get; set; }

            /// <summary>
            /// For sync 1 the sign of a non-null factor selects the reference: negative means the
            /// master cycle, positive means sync unit 0.
            /// </summary>
            public int? FactorCycleTimeSync1 { get; set; }

            public uint CycleTimeSync1 { get; set; }

            public int? FactorShiftTimeSync1 { get; set; }

            public int ShiftTimeSync1 { get; set; }

            public EcEniSlaveDc.OpModeEntryHelper RegHelper => _helper;

            public string SearchKey
            {
                get
                {
                    if (Logger.InternalError.AssertArgument(Name != null, "EcSlaveCfgDc.OpModeEntry2.SearchKey: Name is null!"))
                        return null;
                    if (Name.Equals("UserDefined"))
                        return Name;
                    return Name + "." + Description;
                }
            }

            /// <summary>
            /// Passes this entry to the helper, so RegHelper is bound to this instance.
            /// </summary>
            public OpModeEntry2() => _helper = new EcEniSlaveDc.OpModeEntryHelper(this);

            public override string ToString() => Description ?? Name;
        }

        /// <summary>
        /// Flat-model settings: the chosen op mode plus whether DC is active.
        /// </summary>
        public class DcSettings
        {
            public OpModeEntry OpMode { get; set; }

            public bool DcActive { get; set; }
        }

        /// <summary>
        /// Register-level settings, as written to the ENI data by Write2.
        /// </summary>
        public class DcSettings2
        {
            public OpModeEntry2 OpMode { get; set; }

            public bool DcActive { get; set; }
        }

        /// <summary>
        /// The numeric values matter, because ConvertSyncUnit casts between this enum and the ENI
        /// enum by number.
        /// </summary>
        public enum ECylceTime
        {
            EOff = 0,
            EMaster = 1,
            ESyncUnit0 = 2,
            EUserDef = 3,
        }
    }
}
