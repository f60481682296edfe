/*
 * Holds one slave's general configuration settings as an editable snapshot taken from its ENI
 * data. Create starts with default settings, and Read replaces them with a copy built by
 * CreateSettings; Read does nothing when the slave has no ENI data. Write leaves the snapshot
 * alone: it queues the given settings on the device's task list and, unless skipped, calls
 * UpdateDependencies. Settings itself changes only through Read.
 */
using System;
using EcEniEngine;

namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgSettings
    {
        /// <summary>
        /// Values are implicit, counting up from 0 for ENone in declaration order, and
        /// CreateSettings casts the ENI value by number, so reordering these members changes how
        /// each revision check maps.
        /// </summary>
        public enum CheckType
        {
            ENone,
            EEq,
            EHwEq,
            ELwEq,
            EEqOrG,
            ELwEqHwEqOrG,
            EHwEqLwEqOrG,
        }

        /// <summary>
        /// Plain property bag filled by CreateSettings; it performs no checks, so whatever values a
        /// caller sets are queued by Write as given.
        /// </summary>
        public class SlaveSettings
        {
            public bool CheckVendorId { get; set; }
            public bool CheckProductCode { get; set; }
            public CheckType CheckRevisionNo { get; set; }
            public bool CheckSerialNo { get; set; }
            public bool UseLrdLwr { get; set; }
            public uint? WatchdogMultiplier { get; set; }
            public uint? PdiWatchdog { get; set; }
            public uint? SmWatchdog { get; set; }
            public bool MailboxPollingMode { get; set; }
            public uint MailboxPollingPeriod { get; set; }
            public uint? MailBoxInputSize { get; set; }
            public uint? MailBoxOutputSize { get; set; }
            public uint MailboxAccessTimout { get; set; }

            public uint PreopTimeout { get; set; }
            public uint SafeopOpTimeout { get; set; }
            public uint BackToInitTimeout { get; set; }
            public uint BackToSafeopTimeout { get; set; }

            public uint EepromSize { get; set; }

            public bool AssignToPdi { get; set; }

            public UInt16 IdentificationAdo { get; set; }

            public Object IdentificationValue { get; set; }

            public bool IdentificationActive { get; set; }

            public bool Invisible { get; set; }

            public bool? PotentialRefClock { get; set; }
            public bool ActivatedAsPotentialRefClock { get; set; }
        }

        private readonly EcSlave _slave;

        /// <summary>
        /// Never null: the constructor sets a default instance, Read replaces it only when ENI data
        /// exists, and CreateSettings returns null only for a null ENI slave.
        /// </summary>
        public SlaveSettings Settings { get; private set; }

        private EcSlaveCfgSettings(EcSlave slave)
        {
            _slave = slave;
            Settings = new SlaveSettings();
        }

        public static EcSlaveCfgSettings Create(EcSlave slave)
        {
            // AssertArgument returning true means the check failed, so a null slave yields null
            // rather than an instance.
            if(EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlaveSettings: slave is null!"))
            {
                return null;
            }

            return new EcSlaveCfgSettings(slave);
        }

        public void Read()
        {
            if(_slave.EniSlave == null)
            {
                return;
            }

            Settings = CreateSettings(_slave.EniSlave);
        }

        /// <summary>
        /// The settings object goes into the task as it is; the method returns true in every case,
        /// and skipUpdateDependencies lets several queued edits share one UpdateDependencies call.
        /// </summary>
        public bool Write(SlaveSettings settings, bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EEditSlaveSettings, new object[] { _slave.UniqueSlaveId, settings });
            if (!skipUpdateDependencies)
            {
                _slave.Device.UpdateDependencies();
            }
            return true;
        }

        /// <summary>
        /// Static, so it can build settings from any ENI slave, not just this instance's. Every
        /// value comes from SettingsData.Settings, and only the revision check needs a cast, by
        /// number.
        /// </summary>
        public static SlaveSettings CreateSettings(EcEniSlave eniSlave)
        {
            if(EcResources.Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgSettings.CreateSettings(): eniSlave is null!"))
            {
                return null;
            }

            return new SlaveSettings()
            {
                CheckVendorId = eniSlave.SettingsData.Settings.CheckVendorId,
                CheckProductCode = eniSlave.SettingsData.Settings.CheckProductCode,
                CheckRevisionNo = (EcSlaveCfgSettings.CheckType)eniSlave.SettingsData.Settings.CheckRevisionNo,
                CheckSerialNo = eniSlave.SettingsData.Settings.CheckSerialNo,
                UseLrdLwr = eniSlave.SettingsData.Settings.UseLrdLwr,

                WatchdogMultiplier = eniSlave.SettingsData.Settings.WatchdogMultiplier,
                PdiWatchdog = eniSlave.SettingsData.Settings.PdiWatchdog,
                SmWatchdog = eniSlave.SettingsData.Settings.SmWatchdog,

                MailboxPollingMode = eniSlave.SettingsData.Settings.MailboxPollingMode,
                MailboxPollingPeriod = eniSlave.SettingsData.Settings.MailboxPollingPeriod,
                MailBoxInputSize = eniSlave.SettingsData.Settings.MailBoxInputSize,
                MailBoxOutputSize = eniSlave.SettingsData.Settings.MailBoxOutputSize,
                MailboxAccessTimout = eniSlave.SettingsData.Settings.MailboxAccessTimout,

                PreopTimeout = eniSlave.SettingsData.Settings.PreopTimeout,
                SafeopOpTimeout = eniSlave.SettingsData.Settings.SafeopOpTimeout,
                BackToInitTimeout = eniSlave.SettingsData.Settings.BackToInitTimeout,
                BackToSafeopTimeout = eniSlave.SettingsData.Settings.BackToSafeopTimeout,

                EepromSize = eniSlave.SettingsData.Settings.EepromSize,
                AssignToPdi = eniSlave.SettingsData.Settings.AssignToPdi,
                IdentificationAdo = eniSlave.SettingsData.Settings.IdentificationAdo,
                IdentificationValue = eniSlave.SettingsData.Settings.IdentificationValue,
                IdentificationActive = eniSlave.SettingsData.Settings.IdentificationActive,
                Invisible = eniSlave.SettingsData.Settings.Invisible,
                PotentialRefClock = eniSlave.SettingsData.Settings.PotentialRefClock,
                ActivatedAsPotentialRefClock = eniSlave.SettingsData.Settings.ActivatedAsPotentialRefClock,
            };
        }
    }
}
