/*
 * Holds a device's master configuration as a serializable DeviceSettings object and moves it
 * between the device's EMI groups, its ENI settings data and callers. Create seeds the defaults
 * from the EMI master, parameter, DC and local-system groups. Read copies the ENI settings into
 * Settings. Write stores new settings, pushes them into the ENI device, queues tab notifications
 * and refreshes the device's dependencies. The two ConvertSettings overloads copy the same set of
 * fields in opposite directions, and cyclic tasks go through the matching ConvertCyclicTask
 * overload.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using EcEniEngine;
using EcResources;
using EcResources.Logger;

namespace EcCore
{
    public class EcDeviceCfgSettings
    {
        #region Constructor

        /// <summary>
        /// The device whose EMI groups, ENI device, notifier and dependencies this object reads and
        /// updates. The constructor is private, so instances come only from Create.
        /// </summary>
        private readonly EcDevice _device;

        private EcDeviceCfgSettings(EcDevice device)
        {
            _device = device;
            // Settings starts from defaults (bus-shift DC mode, empty lists), so Create only has
            // to overwrite the values the EMI actually supplies.
            Settings = new DeviceSettings();
        }

        #endregion

        #region Nested types

        public enum MasterMode
        {
            EOffline = 0,
            ERemote,
            ELocal,
            ECaptureFile
        }

        /// <summary>
        /// These are the first three members of MasterMode without ECaptureFile, with the same
        /// numeric values.
        /// </summary>
        public enum MasterModeUntilV28
        {
            EOffline = 0,
            ERemote,
            ELocal
        }

        /// <summary>
        /// ConvertSettings casts this enum to EcEniDevice.SettingsDcMode by numeric value, so
        /// reordering these members changes which ENI mode each one maps to.
        /// </summary>
        public enum SettingsDcMode
        {
            EDcModeMasterShift,
            EDcModeBusShift,
            EDcModeExternalSync
        }

        public class MasterProperty
        {
            public string Name;
            public string Value;
        }


        public class DeviceSettings
        {
            #region Constructor

            public DeviceSettings()
            {
                MasterProperties = new List<MasterProperty>();
                CyclicTasks = new List<CyclicTask>();
                // Create replaces this default only when ClockAdjustment is 1 or 2.
                DcMode = SettingsDcMode.EDcModeBusShift;
            }

            #endregion

            public int SelectedNetworkAdapter { get; set; }

            public bool EoeUseEndPointDriver { get; set; }
            public string EoeConnectionName { get; set; }

            public uint CycleTimeUs { get; set; }

            /// <summary>
            /// Both mode properties are serialized, each under its own element name: "Mode" for the
            /// three-value enum and "Mode2" for the one that includes ECaptureFile.
            /// </summary>
            [XmlElement("Mode")]
            public MasterModeUntilV28 ModeUntilV28 { get; set; }

            [XmlElement("Mode2")]
            public MasterMode Mode { get; set; }

            public uint InitCmdsRetries { get; set; }
            public string LocalEniFile { get; set; }
            public List<CyclicTask> CyclicTasks { get; set; }
            public SettingsDcMode DcMode { get; set; }
            public bool ContinuousRunTimeMeasuring { get; set; }
            public bool SyncWindowMonitoring { get; set; }
            public bool SystemTime64Bit { get; set; }
            public uint ExternalSyncSlaveAddress { get; set; }
            public byte[] SourceMacAddress { get; set; }
            public List<MasterProperty> MasterProperties { get; set; }

            // Capture file
            public string CaptureFile { get; set; }
            public uint CaptureFileIdx { get; set; }
        }

        public class CyclicTask
        {
            public string Comment { get; set; }
            /// <summary>
            /// This is nullable, and ConvertCyclicTask copies it unchanged in both directions,
            /// including null.
            /// </summary>
            public uint? CycleTime { get; set; }
            public string TaskId { get; set; }
        }

        #endregion

        #region Properties

        public DeviceSettings Settings { get; set; }

        #endregion

        #region Methods

        public static EcDeviceCfgSettings Create(EcDevice device)
        {
            // A null device yields null instead of an instance.
            if (InternalError.AssertArgument(device != null, "EcDeviceSettings: Device is null!")) return null;
            var info = new EcDeviceCfgSettings(device);

            // An empty value leaves CycleTimeUs at its default of 0. The same guard protects
            // InitCmdsRetries below.
            if (!string.IsNullOrEmpty(device.Emi.MasterGrp["CycleTime"].Value))
                info.Settings.CycleTimeUs = device.Emi.MasterGrp["CycleTime"].GetAsUint32();
            if (!string.IsNullOrEmpty(device.Emi.MasterGrp["InitCmdsRetries"].Value))
                info.Settings.InitCmdsRetries = device.Emi.MasterGrp["InitCmdsRetries"].GetAsUint32();
            // The master properties are replaced only when the parameter group exists and has
            // entries. Otherwise the list stays empty.
            if (device.Emi.ParamsGrp != null && device.Emi.ParamsGrp.Properties.Count > 0)
            {
                info.Settings.MasterProperties.Clear();
                // Properties is enumerated as key/value pairs, and each pair's Value is the
                // EcEmiProperty copied into a new MasterProperty.
                foreach (var property in device.Emi.ParamsGrp.Properties)
                {
                    EcEmiProperty prop = property.Value;
                    info.Settings.MasterProperties.Add(new MasterProperty {Name = prop.Name, Value = prop.Value});
                }
            }

            // Distributed clock (DC)
            if (device.Emi.DcGrp["ClockAdjustment"].GetAsUint32() != 0)
            {
                // A ClockAdjustment of 1 selects master shift and 2 selects bus shift. Any other
                // non-zero value, such as 3, leaves the default bus shift, and external sync is
                // never chosen here.
                if (device.Emi.DcGrp["ClockAdjustment"].GetAsUint32() == 1)
                    info.Settings.DcMode = SettingsDcMode.EDcModeMasterShift;

                if (device.Emi.DcGrp["ClockAdjustment"].GetAsUint32() == 2)
                    info.Settings.DcMode = SettingsDcMode.EDcModeBusShift;
            }
            // The flag is assigned only when it is true, which gives the same result as copying
            // it, since the default is false.
            if (device.Emi.DcGrp["ContinuousPropagationCompensation"].GetAsBoolean())
                info.Settings.ContinuousRunTimeMeasuring = device.Emi.DcGrp["ContinuousPropagationCompensation"].GetAsBoolean();
            if (device.Emi.DcGrp["SyncWindowMonitoring"].GetAsBoolean())
                info.Settings.SyncWindowMonitoring = device.Emi.DcGrp["SyncWindowMonitoring"].GetAsBoolean();

            // int.Parse throws on non-numeric text, and Create does not catch the exception. For
            // example, "2" sets SelectedNetworkAdapter to 2.
            if (!string.IsNullOrEmpty(device.Emi.LocalSystemGrp["NetworkAdapter"].Value))
                info.Settings.SelectedNetworkAdapter = int.Parse(device.Emi.LocalSystemGrp["NetworkAdapter"].Value);

            return info;
        }

        public void Read()
        {
            // Without an ENI device, Settings is left unchanged.
            if (_device.EniDevice == null) return;
            // This overwrites the fields of the existing Settings object in place instead of
            // replacing the object.
            ConvertSettings(_device.EniDevice.SettingsData, Settings);
        }

        public  bool Write(DeviceSettings settings, bool skipUpdateDependencies = false)
        {
            // The caller's object becomes Settings by reference, even when there is no ENI device
            // to update.
            Settings = settings;

            EcEniDevice eniDevice = _device.EniDevice;
            if (eniDevice != null)
            {
                // The current ENI settings are fetched, their mapped fields are overwritten, and
                // the object is handed back through SettingsUpdate. Fields that ConvertSettings
                // does not touch keep their ENI values.
                EcEniDevice.Settings info = eniDevice.SettingsData;
                ConvertSettings(settings, info);
                eniDevice.SettingsUpdate(info);
            }

            // Both the settings tab and the DC tab are notified, because DcMode is part of these
            // settings.
            _device.Notifier.Add(NotificationCode.EOnSettingsTabChanged);
            _device.Notifier.Add(NotificationCode.EOnDcTabChanged);

            _device.UpdateDependencies();
            
            return true;
        }

        /// <summary>
        /// Copies from DeviceSettings into the ENI settings. SelectedNetworkAdapter, the EoE
        /// fields, both mode fields and the capture file fields are not copied.
        /// </summary>
        public static void ConvertSettings(DeviceSettings settings, EcEniDevice.Settings eniSettings)
        {
            if (InternalError.AssertArgument(settings != null, "EcDeviceCfgSettings.ConvertSettings(): settings is null!")) return;
            if (InternalError.AssertArgument(eniSettings != null, "EcDeviceCfgSettings.ConvertSettings(): eniSettings is null!")) return;
            eniSettings.CycleTimeUs = settings.CycleTimeUs;
            eniSettings.InitCmdsRetries = settings.InitCmdsRetries;
            eniSettings.LocalEniFile = settings.LocalEniFile;
            eniSettings.DcMode = (EcEniDevice.SettingsDcMode)settings.DcMode;
            eniSettings.ContinuousRunTimeMeasuring = settings.ContinuousRunTimeMeasuring;
            eniSettings.SyncWindowMonitoring = settings.SyncWindowMonitoring;
            eniSettings.SystemTime64Bit = settings.SystemTime64Bit;
            eniSettings.ExternalSyncSlaveAddress = settings.ExternalSyncSlaveAddress;
            eniSettings.SourceMacAddress = settings.SourceMacAddress;
            // The target lists are cleared and rebuilt with new objects, so they share no entries
            // with the source lists.
            eniSettings.MasterProperties.Clear();
            foreach (MasterProperty param in settings.MasterProperties)
                eniSettings.MasterProperties.Add(new EcEniDevice.Settings.MasterProperty {Name = param.Name, Value = param.Value});
            eniSettings.CyclicTasks.Clear();
            foreach (var task in settings.CyclicTasks)
                eniSettings.CyclicTasks.Add(ConvertCyclicTask(task));
        }

        /// <summary>
        /// Here `settings` is the ENI source and `eniSettings` is the DeviceSettings target, the
        /// reverse of the other overload.
        /// </summary>
        public static void ConvertSettings(EcEniDevice.Settings settings, DeviceSettings eniSettings)
        {
            if (InternalError.AssertArgument(settings != null, "EcDeviceCfgSettings.ConvertSettings(): settings is null!")) return;
            if (InternalError.AssertArgument(eniSettings != null, "EcDeviceCfgSettings.ConvertSettings(): eniSettings is null!")) return;
            eniSettings.CycleTimeUs = settings.CycleTimeUs;
            eniSettings.InitCmdsRetries = settings.InitCmdsRetries;
            eniSettings.LocalEniFile = settings.LocalEniFile;
            // This is the same numeric cast as the other overload, in the opposite direction.
            eniSettings.DcMode = (EcDeviceCfgSettings.SettingsDcMode)settings.DcMode;
            eniSettings.ContinuousRunTimeMeasuring = settings.ContinuousRunTimeMeasuring;
            eniSettings.SyncWindowMonitoring = settings.SyncWindowMonitoring;
            eniSettings.SystemTime64Bit = settings.SystemTime64Bit;
            eniSettings.ExternalSyncSlaveAddress = settings.ExternalSyncSlaveAddress;
            eniSettings.SourceMacAddress = settings.SourceMacAddress;
            eniSettings.MasterProperties.Clear();
            foreach (EcEniDevice.Settings.MasterProperty property in settings.MasterProperties)
                eniSettings.MasterProperties.Add(new MasterProperty {Name = property.Name, Value = property.Value});
            eniSettings.CyclicTasks.Clear();
            foreach (EcEniDevice.Settings.CyclicTask task in settings.CyclicTasks)
                eniSettings.CyclicTasks.Add(ConvertCyclicTask(task));
        }

        /// <summary>
        /// Returns a new task with the three fields copied. A null input yields null.
        /// </summary>
        public static CyclicTask ConvertCyclicTask(EcEniDevice.Settings.CyclicTask ecCyclicTask)
        {
            if (InternalError.AssertArgument(ecCyclicTask != null, "EcDeviceCfgSettings.ConvertCyclicTask(): ecCyclicTask is null!")) return null;
            return new CyclicTask {Comment = ecCyclicTask.Comment, CycleTime = ecCyclicTask.CycleTime, TaskId = ecCyclicTask.TaskId};
        }

        public static EcEniDevice.Settings.CyclicTask ConvertCyclicTask(CyclicTask ecCyclicTask)
        {
            if (InternalError.AssertArgument(ecCyclicTask != null, "EcDeviceCfgSettings.ConvertCyclicTask(): ecCyclicTask is null!")) return null;
            return new EcEniDevice.Settings.CyclicTask {Comment = ecCyclicTask.Comment, CycleTime = ecCyclicTask.CycleTime, TaskId = ecCyclicTask.TaskId};
        }

        #endregion
    }
}
