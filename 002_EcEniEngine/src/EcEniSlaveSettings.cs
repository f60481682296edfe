/*
 * Copies the configuration of one EcEniSlave between its SlaveConfig sections (Settings,
 * Information, Dependency) and a flat SlaveSettings object. Create checks the slave, builds the
 * wrapper and may add a process-data feature flag to the slave. Read fills the SlaveSettings held
 * in Slave.SettingsData from the config. Write pushes a caller-supplied SlaveSettings back into
 * the config and, unless told to skip it, then calls Slave.Device.UpdateDependencies. Enum values
 * cross between the two sides through the ConvertCheckType overloads and inline switches, each
 * with a fallback for unmatched values.
 */
using System.Linq;
using EcResources;
using Logger = EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    /// Settings Helper Class for EcEniSlave.
    /// </summary>
    public class EcEniSlaveSettings
    {
        /// <summary>
        /// Gets slave.
        /// </summary>
        public EcEniSlave Slave { get; private set; }

        /// <summary>
        /// Gets settings.
        /// </summary>
        public SlaveSettings Settings { get; private set; }

        /// <summary>
        /// The constructor is private, so Create is the only way to get an instance. Settings
        /// starts as a fresh SlaveSettings with default values and is not filled by Read.
        /// </summary>
        private EcEniSlaveSettings(EcEniSlave slave)
        {
            Slave = slave;
            Settings = new SlaveSettings();
        }

        /// <summary>
        /// Create instance.
        /// </summary>
        /// <param name="slave">Slave</param>
        /// <returns>Instance</returns>
        public static EcEniSlaveSettings Create(EcEniSlave slave)
        {
            // When this assertion reports a failed check (slave is null), Create returns null
            // instead of an instance, so callers must be ready for a null result.
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveSettings: slave is null!"))
            {
                return null;
            }

            // The wrapper is built before the feature check below, so the feature update happens
            // only for a valid slave.
            var slaveSettings = new EcEniSlaveSettings(slave);

            // This check reads Information.UseLrdLwr, while Read and Write use Settings.UseLrw for
            // their UseLrdLwr value. Only slaves whose Information flag is false get the
            // EChangeProcessDataMode feature.
            if (!slave.SlaveConfig.Information.UseLrdLwr)
            {
                // All is true for an empty list and false once the feature is present, so the
                // feature is added at most once however often Create runs on the same slave.
                if (slave.Features.All(f => f != EcEniSlave.EFeature.EChangeProcessDataMode))
                {
                    slave.Features.Add(EcEniSlave.EFeature.EChangeProcessDataMode);
                }
            }

            return slaveSettings;
        }

        /// <summary>
        /// Read all settings from slave.
        /// </summary>
        public void Read()
        {
            // The target is the SlaveSettings object found in Slave.SettingsData, not this
            // wrapper's own Settings property. It is changed in place, so anyone holding that
            // object sees the new values after Read returns.
            var settings = Slave.SettingsData.Settings;

            settings.CheckVendorId = Slave.SlaveConfig.Settings.CheckVendorId;
            settings.CheckProductCode = Slave.SlaveConfig.Information.CheckProductCode;
            // Overload resolution picks the EcVersionCheckType-to-CheckType converter here. Any
            // value it does not list becomes CheckType.ENone.
            settings.CheckRevisionNo = ConvertCheckType(Slave.SlaveConfig.Information.CheckRevisionNo);
            settings.CheckSerialNo = Slave.SlaveConfig.Information.CheckSerialNo;
            // The flag is stored inverted. UseLrw = true gives UseLrdLwr = false, and Write
            // inverts it back, so a round trip keeps the value.
            settings.UseLrdLwr = !Slave.SlaveConfig.Settings.UseLrw;
            settings.WatchdogMultiplier = Slave.SlaveConfig.Information.WatchdogMultiplier;
            settings.PdiWatchdog = Slave.SlaveConfig.Information.PdiWatchdog;
            settings.SmWatchdog = Slave.SlaveConfig.Information.SmWatchdog;
            // Only EPolling yields true; every other mode yields false. Write turns false into
            // ECyclic, so after a round trip any non-polling mode ends up as ECyclic.
            settings.MailboxPollingMode = Slave.SlaveConfig.Settings.MailboxStateMode == EcMboxStateModeType.EPolling;
            settings.MailboxPollingPeriod = Slave.SlaveConfig.Settings.MailboxPollPeriod;
            settings.MailBoxInputSize = Slave.SlaveConfig.Settings.MailBoxInputSize;
            settings.MailBoxOutputSize = Slave.SlaveConfig.Settings.MailBoxOutputSize;
            settings.MailboxAccessTimout = Slave.SlaveConfig.Settings.MailboxAccessTimout;
            settings.PreopTimeout = Slave.SlaveConfig.Information.PreopTimeout;
            settings.SafeopOpTimeout = Slave.SlaveConfig.Information.SafeopOpTimeout;
            settings.BackToInitTimeout = Slave.SlaveConfig.Information.BackToInitTimeout;
            settings.BackToSafeopTimeout = Slave.SlaveConfig.Information.BackToSafeopTimeout;

            settings.Invisible = Slave.SlaveConfig.Information.Invisible;

            // When there is no Eeprom element, or its ByteSize is 0, the size falls back to 134.
            // Otherwise ByteSize is used; for example, ByteSize 2048 gives EepromSize 2048. The
            // value passes through int before the uint cast.
            settings.EepromSize = (uint)((Slave.SlaveConfig.Information.Eeprom == null) || (Slave.SlaveConfig.Information.Eeprom.ByteSize == 0)
                ? 134
                : (int)Slave.SlaveConfig.Information.Eeprom.ByteSize);
            // A missing Eeprom element reads as false, so this line does not throw when the
            // element is absent.
            settings.AssignToPdi = (Slave.SlaveConfig.Information.Eeprom == null) ? false : Slave.SlaveConfig.Information.Eeprom.AssignToPdi;
            // IdentificationAdo is filled here, but IdentificationValue and IdentificationActive
            // are left as they were; Write sets all three on the config.
            settings.IdentificationAdo = Slave.SlaveConfig.Information.IdentificationAdo;

            // These values come from the Dependency section, not from Information. Write does not
            // copy them back, and neither does it write EepromSize or AssignToPdi, so changes to
            // them in the settings object stay local.
            settings.ActualVoltageUs = Slave.SlaveConfig.Dependency.ActualVoltageUs;
            settings.ActualVoltageUp = Slave.SlaveConfig.Dependency.ActualVoltageUp;
            settings.ActualCurrentUs = Slave.SlaveConfig.Dependency.ActualCurrentUs;
            settings.DisplayCurrentUs = Slave.SlaveConfig.Dependency.DisplayCurrentUs;
            settings.DisplayCurrentUp = Slave.SlaveConfig.Dependency.DisplayCurrentUp;
            settings.ActualCurrentUp = Slave.SlaveConfig.Dependency.ActualCurrentUp;

            settings.EtherCatpSupported = Slave.SlaveConfig.Information.EtherCatpSupported;
            settings.UserVoltageUs = Slave.SlaveConfig.Information.UserVoltageUs;
            settings.UserVoltageUp = Slave.SlaveConfig.Information.UserVoltageUp;
            settings.WireGauge = Slave.SlaveConfig.Information.WireGauge;
            settings.WireLength = Slave.SlaveConfig.Information.WireLength;
            settings.PowerSupplyUs = Slave.SlaveConfig.Information.PowerSupplyUs;
            settings.MinVoltageUs = Slave.SlaveConfig.Information.MinVoltageUs;
            settings.CurrentUs = Slave.SlaveConfig.Information.CurrentUs;
            settings.LoadUs = Slave.SlaveConfig.Information.LoadUs;
            settings.LoadUp = Slave.SlaveConfig.Information.LoadUp;

            // The Us current type goes through an explicit case-by-case switch rather than a cast.
            // Any value not listed falls back to ESwRegulator, the same fallback Write uses in the
            // other direction.
            switch (Slave.SlaveConfig.Information.CurrentTypeUs)
            {
                case EcInfoSlave.CurrentTypes.ESwRegulator:
                    settings.CurrentTypeUs = CurrentTypes.ESwRegulator;
                    break;
                case EcInfoSlave.CurrentTypes.ELdo:
                    settings.CurrentTypeUs = CurrentTypes.ELdo;
                    break;
                case EcInfoSlave.CurrentTypes.EResistor:
                    settings.CurrentTypeUs = CurrentTypes.EResistor;
                    break;
                default:
                    settings.CurrentTypeUs = CurrentTypes.ESwRegulator;
                    break;
            }

            // MaxCurrentUs is read after the type switch but is independent of it, so reordering
            // these lines would not change the result.
            settings.MaxCurrentUs = Slave.SlaveConfig.Information.MaxCurrentUs;

            settings.PowerSupplyUp = Slave.SlaveConfig.Information.PowerSupplyUp;
            settings.MinVoltageUp = Slave.SlaveConfig.Information.MinVoltageUp;
            settings.CurrentUp = Slave.SlaveConfig.Information.CurrentUp;

            // This mirrors the Us switch for the Up supply. Unlisted values again become
            // ESwRegulator.
            switch (Slave.SlaveConfig.Information.CurrentTypeUp)
            {
                case EcInfoSlave.CurrentTypes.ESwRegulator:
                    settings.CurrentTypeUp = CurrentTypes.ESwRegulator;
                    break;
                case EcInfoSlave.CurrentTypes.ELdo:
                    settings.CurrentTypeUp = CurrentTypes.ELdo;
                    break;
                case EcInfoSlave.CurrentTypes.EResistor:
                    settings.CurrentTypeUp = CurrentTypes.EResistor;
                    break;
                default:
                    settings.CurrentTypeUp = CurrentTypes.ESwRegulator;
                    break;
            }

            settings.MaxCurrentUp = Slave.SlaveConfig.Information.MaxCurrentUp;

            settings.UsLoadEnable = Slave.SlaveConfig.Information.UsLoadEnable;
            settings.UpLoadEnable = Slave.SlaveConfig.Information.UpLoadEnable;

            // Read has a side effect on the config: a missing Dc element is created with
            // PotentialRefClock null and ActivatedAsPotentialRefClock false. The two lines below
            // can then dereference Dc, and later reads find the element already present.
            if (null == Slave.SlaveConfig.Information.Dc)
            {
                Slave.SlaveConfig.Information.Dc = new EcInfoDc(Slave.SlaveConfig.Information)
                {
                    PotentialRefClock = null,
                    ActivatedAsPotentialRefClock = false
                };
            }
            // PotentialRefClock is a bool? on both sides, so "not set" (null) survives the copy as
            // well as true and false.
            settings.PotentialRefClock = Slave.SlaveConfig.Information.Dc.PotentialRefClock;
            settings.ActivatedAsPotentialRefClock = Slave.SlaveConfig.Information.Dc.ActivatedAsPotentialRefClock;
        }

        /// <summary>
        /// Write all settings to slave.
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <param name="skipUpdateDependencies">No update dependencies</param>
        /// <returns>True success, else false</returns>
        public bool Write(SlaveSettings settings, bool skipUpdateDependencies = false)
        {
            // Write copies the given SlaveSettings field by field into the config and returns true
            // on every path. Nothing is validated, and a null settings argument would fail on this
            // first access.
            Slave.SlaveConfig.Settings.CheckVendorId = settings.CheckVendorId;
            Slave.SlaveConfig.Information.CheckProductCode = settings.CheckProductCode;
            // Overload resolution picks the CheckType-to-EcVersionCheckType converter here. Any
            // value it does not list becomes EcVersionCheckType.ENone.
            Slave.SlaveConfig.Information.CheckRevisionNo = ConvertCheckType(settings.CheckRevisionNo);
            Slave.SlaveConfig.Information.CheckSerialNo = settings.CheckSerialNo;
            // This is the inverse of the mapping in Read. UseLrdLwr = true stores UseLrw = false.
            Slave.SlaveConfig.Settings.UseLrw = !settings.UseLrdLwr;
            Slave.SlaveConfig.Information.WatchdogMultiplier = settings.WatchdogMultiplier;
            Slave.SlaveConfig.Information.PdiWatchdog = settings.PdiWatchdog;
            Slave.SlaveConfig.Information.SmWatchdog = settings.SmWatchdog;
            // Only two modes can be produced: true gives EPolling and false gives ECyclic.
            Slave.SlaveConfig.Settings.MailboxStateMode = settings.MailboxPollingMode ? EcMboxStateModeType.EPolling : EcMboxStateModeType.ECyclic;
            Slave.SlaveConfig.Settings.MailboxPollPeriod = settings.MailboxPollingPeriod;
            Slave.SlaveConfig.Settings.MailBoxInputSize = settings.MailBoxInputSize;
            Slave.SlaveConfig.Settings.MailBoxOutputSize = settings.MailBoxOutputSize;
            Slave.SlaveConfig.Settings.MailboxAccessTimout = settings.MailboxAccessTimout;
            Slave.SlaveConfig.Information.PreopTimeout = settings.PreopTimeout;
            Slave.SlaveConfig.Information.SafeopOpTimeout = settings.SafeopOpTimeout;
            Slave.SlaveConfig.Information.BackToInitTimeout = settings.BackToInitTimeout;
            Slave.SlaveConfig.Information.BackToSafeopTimeout = settings.BackToSafeopTimeout;

            // IdentificationValue is an object, and it is assigned as-is to Information.IdentValue
            // without conversion.
            Slave.SlaveConfig.Information.IdentValue = settings.IdentificationValue;

            Slave.SlaveConfig.Information.IdentificationActive = settings.IdentificationActive;

            Slave.SlaveConfig.Information.IdentificationAdo = settings.IdentificationAdo;

            // Invisible is written as-is. Nothing else in Write depends on it.
            Slave.SlaveConfig.Information.Invisible = settings.Invisible;
            

            Slave.SlaveConfig.Information.EtherCatpSupported = settings.EtherCatpSupported;

            Slave.SlaveConfig.Information.UserVoltageUs = settings.UserVoltageUs;
            Slave.SlaveConfig.Information.UserVoltageUp = settings.UserVoltageUp;
            
            Slave.SlaveConfig.Information.WireGauge = settings.WireGauge;
            Slave.SlaveConfig.Information.WireLength = settings.WireLength;

            Slave.SlaveConfig.Information.PowerSupplyUs = settings.PowerSupplyUs;
            Slave.SlaveConfig.Information.MinVoltageUs = settings.MinVoltageUs;
            Slave.SlaveConfig.Information.CurrentUs = settings.CurrentUs;
            Slave.SlaveConfig.Information.LoadUs = settings.LoadUs;
            Slave.SlaveConfig.Information.LoadUp = settings.LoadUp;

            // The Us current type is mapped back case by case. Values outside the three named
            // members fall to ESwRegulator.
            switch (settings.CurrentTypeUs)
            {
                case CurrentTypes.ESwRegulator:
                    Slave.SlaveConfig.Information.CurrentTypeUs = EcInfoSlave.CurrentTypes.ESwRegulator;
                    break;
                case CurrentTypes.ELdo:
                    Slave.SlaveConfig.Information.CurrentTypeUs = EcInfoSlave.CurrentTypes.ELdo;
                    break;
                case CurrentTypes.EResistor:
                    Slave.SlaveConfig.Information.CurrentTypeUs = EcInfoSlave.CurrentTypes.EResistor;
                    break;
                default:
                    Slave.SlaveConfig.Information.CurrentTypeUs = EcInfoSlave.CurrentTypes.ESwRegulator;
                    break;
            }

            Slave.SlaveConfig.Information.MaxCurrentUs = settings.MaxCurrentUs;

            Slave.SlaveConfig.Information.PowerSupplyUp = settings.PowerSupplyUp;
            Slave.SlaveConfig.Information.MinVoltageUp = settings.MinVoltageUp;
            Slave.SlaveConfig.Information.CurrentUp = settings.CurrentUp;

            // This mirrors the Us switch for the Up supply, with the same ESwRegulator fallback.
            switch (settings.CurrentTypeUp)
            {
                case CurrentTypes.ESwRegulator:
                    Slave.SlaveConfig.Information.CurrentTypeUp = EcInfoSlave.CurrentTypes.ESwRegulator;
                    break;
                case CurrentTypes.ELdo:
                    Slave.SlaveConfig.Information.CurrentTypeUp = EcInfoSlave.CurrentTypes.ELdo;
                    break;
                case CurrentTypes.EResistor:
                    Slave.SlaveConfig.Information.CurrentTypeUp = EcInfoSlave.CurrentTypes.EResistor;
                    break;
                default:
                    Slave.SlaveConfig.Information.CurrentTypeUp = EcInfoSlave.CurrentTypes.ESwRegulator;
                    break;
            }

            Slave.SlaveConfig.Information.MaxCurrentUp = settings.MaxCurrentUp;

            Slave.SlaveConfig.Information.UsLoadEnable = settings.UsLoadEnable;
            Slave.SlaveConfig.Information.UpLoadEnable = settings.UpLoadEnable;

            // Unlike Read, which fills a missing Dc element with null and false, Write fills a new
            // Dc element with the caller's values. When Dc already exists, it is updated in place,
            // so other holders of that Dc object see the change.
            if (null == Slave.SlaveConfig.Information.Dc)
            {
                Slave.SlaveConfig.Information.Dc = new EcInfoDc(Slave.SlaveConfig.Information)
                {
                    PotentialRefClock = settings.PotentialRefClock,
                    ActivatedAsPotentialRefClock = settings.ActivatedAsPotentialRefClock
                };
            }
            else
            {
                Slave.SlaveConfig.Information.Dc.PotentialRefClock = settings.PotentialRefClock;
                Slave.SlaveConfig.Information.Dc.ActivatedAsPotentialRefClock = settings.ActivatedAsPotentialRefClock;
            }

            // With skipUpdateDependencies true, the config is changed but
            // Slave.Device.UpdateDependencies is not called, and the caller is left to call it.
            // The return value is true either way.
            if (skipUpdateDependencies)
            {
                return true;
            }

            // The dependency update runs only after every field and the Dc element have been
            // written, so it sees the complete new state.
            Slave.Device.UpdateDependencies();

            return true;
        }

        #region Helpers

        /// <summary>
        /// Revision check type.
        /// </summary>
        public enum CheckType
        {
            /// <summary>
            /// The trailing comments give the matching token for each member. ENone is also the
            /// result both converters return for any unmatched input.
            /// </summary>
            ENone,  // NONE
            EEq,    // EQ
            EHwEq,  // HW_EQ
            ELwEq,  // LW_EQ
            EEqOrG, // EQ_OR_G
            ELwEqHwEqOrG,   // LW_EQ_HW_EQ_OR_G
            EHwEqLwEqOrG    // HW_EQ_LW_EQ_OR_G
        }

        /// <summary>
        /// Current types.
        /// </summary>
        public enum CurrentTypes
        {
            /// <summary>
            /// ESwRegulator is the first member, so it is both default(CurrentTypes) for a new
            /// SlaveSettings and the fallback in every current-type switch.
            /// </summary>
            ESwRegulator,
            ELdo, 
            EResistor
        }

        /// <summary>
        /// This maps the config-side EcVersionCheckType to the public CheckType. Six members map
        /// one-to-one, and everything else, including EcVersionCheckType.ENone, returns
        /// CheckType.ENone.
        /// </summary>
        internal static CheckType ConvertCheckType(EcVersionCheckType checkType)
        {
            switch (checkType)
            {
                case EcVersionCheckType.EEq:
                    return CheckType.EEq;
                case EcVersionCheckType.EHwEq:
                    return CheckType.EHwEq;
                case EcVersionCheckType.ELwEq:
                    return CheckType.ELwEq;
                case EcVersionCheckType.EEqOrG:
                    return CheckType.EEqOrG;
                case EcVersionCheckType.ELwEqHwEqOrG:
                    return CheckType.ELwEqHwEqOrG;
                case EcVersionCheckType.EHwEqLwEqOrG:
                    return CheckType.EHwEqLwEqOrG;
                default:
                    return CheckType.ENone;
            }
        }

        /// <summary>
        /// This is the reverse of the overload above. All seven CheckType values map to a matching
        /// EcVersionCheckType, so Read followed by Write keeps any of the six listed revision
        /// checks unchanged, and ENone stays ENone.
        /// </summary>
        internal static EcVersionCheckType ConvertCheckType(CheckType checkType)
        {
            switch (checkType)
            {
                case CheckType.EEq:
                    return EcVersionCheckType.EEq;
                case CheckType.EHwEq:
                    return EcVersionCheckType.EHwEq;
                case CheckType.ELwEq:
                    return EcVersionCheckType.ELwEq;
                case CheckType.EEqOrG:
                    return EcVersionCheckType.EEqOrG;
                case CheckType.ELwEqHwEqOrG:
                    return EcVersionCheckType.ELwEqHwEqOrG;
                case CheckType.EHwEqLwEqOrG:
                    return EcVersionCheckType.EHwEqLwEqOrG;
                default:
                    return EcVersionCheckType.ENone;
            }
        }

        #endregion



        /// <summary>
        /// Slave settings.
        /// </summary>
        public class SlaveSettings
        {
            /// <summary>
            /// Gets or sets CheckVendorId.
            /// </summary>
            public bool CheckVendorId { get; set; }

            /// <summary>
            /// Gets or sets CheckProductCode.
            /// </summary>
            public bool CheckProductCode { get; set; }

            /// <summary>
            /// Gets or sets CheckRevisionNo.
            /// </summary>
            public CheckType CheckRevisionNo { get; set; }

            /// <summary>
            /// Gets or sets CheckSerialNo.
            /// </summary>
            public bool CheckSerialNo { get; set; }

            /// <summary>
            /// Gets or sets UseLrdLwr.
            /// </summary>
            public bool UseLrdLwr { get; set; }

            /// <summary>
            /// Gets or sets WatchdogMultiplier.
            /// </summary>
            public uint? WatchdogMultiplier { get; set; }

            /// <summary>
            /// Gets or sets PdiWatchdog.
            /// </summary>
            public uint? PdiWatchdog { get; set; }

            /// <summary>
            /// Gets or sets SmWatchdog.
            /// </summary>
            public uint? SmWatchdog { get; set; }

            /// <summary>
            /// Gets or sets MailboxPollingMode.
            /// </summary>
            public bool MailboxPollingMode { get; set; }

            /// <summary>
            /// Gets or sets MailboxPollingPeriod.
            /// </summary>
            public uint MailboxPollingPeriod { get; set; }

            /// <summary>
            /// Gets or sets MailBoxInputSize.
            /// </summary>
            public uint? MailBoxInputSize { get; set; }

            /// <summary>
            /// Gets or sets MailBoxOutputSize.
            /// </summary>
            public uint? MailBoxOutputSize { get; set; }

            /// <summary>
            /// Gets or sets MailboxAccessTimout.
            /// </summary>
            public uint MailboxAccessTimout { get; set; }

            /// <summary>
            /// Gets or sets PreopTimeout.
            /// </summary>
            public uint PreopTimeout { get; set; }

            /// <summary>
            /// Gets or sets SafeopOpTimeout.
            /// </summary>
            public uint SafeopOpTimeout { get; set; }

            /// <summary>
            /// Gets or sets BackToInitTimeout.
            /// </summary>
            public uint BackToInitTimeout { get; set; }

            /// <summary>
            /// Gets or sets BackToSafeopTimeout.
            /// </summary>
            public uint BackToSafeopTimeout { get; set; }

            /// <summary>
            /// Gets EepromSize.
            /// </summary>
            public uint EepromSize { get; internal set; }

            /// <summary>
            /// Gets or sets AssignToPdi.
            /// </summary>
            public bool AssignToPdi { get; set; }

            /// <summary>
            /// Gets or sets IdentificationAdo.
            /// </summary>
            public ushort IdentificationAdo { get; set; }

            /// <summary>
            /// Gets or sets IdentificationValue.
            /// </summary>
            public object IdentificationValue { get; set; }

            /// <summary>
            /// Gets or sets IdentificationActive.
            /// </summary>
            public bool IdentificationActive { get; set; }

            /// <summary>
            /// Gets or sets Invisible.
            /// </summary>
            public bool Invisible { get; set; }

            /// <summary>
            /// Gets or sets PotentialRefClock.
            /// </summary>
            public bool? PotentialRefClock { get; set; }

            /// <summary>
            /// Gets or sets ActivatedAsPotentialRefClock.
            /// </summary>
            public bool ActivatedAsPotentialRefClock { get; set; }

            /// <summary>
            /// Gets or sets EtherCatpSupported.
            /// </summary>
            public bool EtherCatpSupported { get; set; }

            /// <summary>
            /// Gets or sets UserVoltageUs.
            /// </summary>
            public double UserVoltageUs { get; set; }

            /// <summary>
            /// Gets or sets UserVoltageUp.
            /// </summary>
            public double UserVoltageUp { get; set; }

            /// <summary>
            /// Gets or sets WireGauge.
            /// </summary>
            public string WireGauge { get; set; }

            /// <summary>
            /// Gets or sets WireLength.
            /// </summary>
            public double WireLength { get; set; }

            /// <summary>
            /// Gets or sets PowerSupplyUs.
            /// </summary>
            public bool PowerSupplyUs { get; set; }

            /// <summary>
            /// Gets or sets MinVoltageUs.
            /// </summary>
            public double MinVoltageUs { get; set; }

            /// <summary>
            /// Gets or sets CurrentUs.
            /// </summary>
            public double CurrentUs { get; set; }

            /// <summary>
            /// Gets or sets CurrentTypeUs.
            /// </summary>
            public CurrentTypes CurrentTypeUs { get; set; }

            /// <summary>
            /// Gets or sets MaxCurrentUs.
            /// </summary>
            public double MaxCurrentUs { get; set; }

            /// <summary>
            /// Gets or sets PowerSupplyUp.
            /// </summary>
            public bool PowerSupplyUp { get; set; }

            /// <summary>
            /// Gets or sets MinVoltageUp.
            /// </summary>
            public double MinVoltageUp { get; set; }

            /// <summary>
            /// Gets or sets CurrentUp.
            /// </summary>
            public double CurrentUp { get; set; }

            /// <summary>
            /// Gets or sets CurrentTypeUp.
            /// </summary>
            public CurrentTypes CurrentTypeUp { get; set; }

            /// <summary>
            /// Gets or sets MaxCurrentUp.
            /// </summary>
            public double MaxCurrentUp { get; set; }

            /// <summary>
            /// Gets or sets LoadUs.
            /// </summary>
            public double LoadUs { get; set; }

            /// <summary>
            /// Gets or sets LoadUp.
            /// </summary>
            public double LoadUp { get; set; }

            /// <summary>
            /// Gets or sets UsLoadEnable.
            /// </summary>
            public bool UsLoadEnable { get; set; }

            /// <summary>
            /// Gets or sets UpLoadEnable.
            /// </summary>
            public bool UpLoadEnable { get; set; }

            /// <summary>
            /// Gets or sets ActualVoltageUs.
            /// </summary>
            public double ActualVoltageUs { get; set; }

            /// <summary>
            /// Gets or sets ActualVoltageUp.
            /// </summary>
            public double ActualVoltageUp { get; set; }

            /// <summary>
            /// Gets or sets ActualCurrentUs.
            /// </summary>
            public double ActualCurrentUs { get; set; }

            /// <summary>
            /// Gets or sets DisplayCurrentUs.
            /// </summary>
            public double DisplayCurrentUs { get; set; }

            /// <summary>
            /// Gets or sets ActualCurrentUp.
            /// </summary>
            public double ActualCurrentUp { get; set; }

            /// <summary>
            /// Gets or sets DisplayCurrentUp.
            /// </summary>
            public double DisplayCurrentUp { get; set; }
        }
    }
}
