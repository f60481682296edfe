using System;
using System.Collections.Generic;

namespace EcCore.UpgradeV15
{
    /// <summary>
    /// read and write ENI settings section data
    /// </summary>
    public class EcDeviceCfgSettings
    {
        /// <summary>
        /// master mode
        /// </summary>
        public enum MasterMode
        {
            /// <summary>
            /// The explicit numbers keep these values stable if members are reordered.
            /// </summary>
            EOffline = 0,
            ERemote = 1,
            ELocal = 2,
        }

        private readonly EcDevice _device;

        /// <summary>
        /// settings data
        /// </summary>
        public DeviceSettings Settings { get; set; }

        private EcDeviceCfgSettings(EcDevice device)
        {
            _device = device;
            Settings = new DeviceSettings();
        }

        /// <summary>
        /// create new EcDeviceCfgSettings from device.
        /// call Read() after
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static EcDeviceCfgSettings Create(EcDevice device)
        {
            // A rejected device argument yields null instead of a settings object.
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcDeviceSettings: Device is null!"))
                return null;

            EcDeviceCfgSettings si = new EcDeviceCfgSettings(device);

            #region read ...
            // Empty values are skipped, so the corresponding fields keep their defaults (0).
            if (!string.IsNullOrEmpty(device.Emi.MasterGrp["CycleTime"].Value))
                si.Settings.CycleTimeUs = device.Emi.MasterGrp["CycleTime"].GetAsUint32(EcEmiProperty.EObject.EValue);

            if (!string.IsNullOrEmpty(device.Emi.MasterGrp["InitCmdsRetries"].Value))
                si.Settings.InitCmdsRetries = device.Emi.MasterGrp["InitCmdsRetries"].GetAsUint32(EcEmiProperty.EObject.EValue);

            // The property list is replaced only when the group has entries. Otherwise it stays as
            // the empty list from the constructor.
            if (device.Emi.ParamsGrp != null && device.Emi.ParamsGrp.Properties.Count > 0)
            {
                si.Settings.MasterProperties.Clear();
                foreach (var strProperty in device.Emi.ParamsGrp.Properties)
                {
                    EcEmiProperty eProp = strProperty.Value;
                    si.Settings.MasterProperties.Add(new MasterProperty { Name = eProp.Name, Value = eProp.Value });
                }
            }

            #region dc
            // ClockAdjustment 1 selects master shift and 2 selects bus shift. Both 0 and any other
            // value keep the default bus shift.
            if (device.Emi.DcGrp["ClockAdjustment"].GetAsUint32(EcEmiProperty.EObject.EValue) != 0)
            {
                if (device.Emi.DcGrp["ClockAdjustment"].GetAsUint32(EcEmiProperty.EObject.EValue) == 1)
                    si.Settings.DcMode = SettingsDcMode.EDcModeMasterShift;
                if (device.Emi.DcGrp["ClockAdjustment"].GetAsUint32(EcEmiProperty.EObject.EValue) == 2)
                    si.Settings.DcMode = SettingsDcMode.EDcModeBusShift;
            }
            // Only a true value is copied, and false is already the default, so the outcome
            // matches a direct assignment.
            if (device.Emi.DcGrp["ContinuousPropagationCompensation"].GetAsBoolean(EcEmiProperty.EObject.EValue))
                si.Settings.ContinuousRunTimeMeasuring = device.Emi.DcGrp["ContinuousPropagationCompensation"].GetAsBoolean(EcEmiProperty.EObject.EValue);
            // Same pattern as above: only true is copied over the default false.
            if (device.Emi.DcGrp["SyncWindowMonitoring"].GetAsBoolean(EcEmiProperty.EObject.EValue))
                si.Settings.SyncWindowMonitoring = device.Emi.DcGrp["SyncWindowMonitoring"].GetAsBoolean(EcEmiProperty.EObject.EValue);
            #endregion

            // Int32.Parse throws on a non-numeric adapter value, while an empty value leaves the
            // adapter at 0.
            if (!string.IsNullOrEmpty(device.Emi.LocalSystemGrp["NetworkAdapter"].Value))
                si.Settings.SelectedNetworkAdapter = Int32.Parse(device.Emi.LocalSystemGrp["NetworkAdapter"].Value);
            #endregion
            return si;
        }

        /// <summary>
        /// read data from device using EcEniEngine
        /// device.EniDevice
        /// </summary>
        public void Read()
        {
            if (_device.EniDevice == null)
                return;

            DeviceSettings settings = _device.SettingsData.Settings;

            settings.CycleTimeUs = _device.EniDevice.SettingsData.CycleTimeUs; // a must

            settings.InitCmdsRetries = _device.EniDevice.SettingsData.InitCmdsRetries;
            settings.LocalEniFile = _device.EniDevice.SettingsData.LocalEniFile;
            // With no reference clock set, the address is stored as 0.
            settings.ReferenceClock = _device.EniDevice.SettingsData.ReferenceClock != null ? _device.EniDevice.SettingsData.ReferenceClock.Address : 0;
            settings.DcMode = (EcDeviceCfgSettings.SettingsDcMode)_device.EniDevice.SettingsData.DcMode;
            settings.ContinuousRunTimeMeasuring = _device.EniDevice.SettingsData.ContinuousRunTimeMeasuring;
            settings.SyncWindowMonitoring = _device.EniDevice.SettingsData.SyncWindowMonitoring;
            settings.SystemTime64Bit = _device.EniDevice.SettingsData.SystemTime64Bit;
            settings.ExternalSyncSlaveAddress = _device.EniDevice.SettingsData.ExternalSyncSlaveAddress;
            settings.SourceMacAddress = _device.EniDevice.SettingsData.SourceMacAddress;
            // The list is cleared before refilling, so repeated Read() calls do not duplicate
            // entries. The same applies to CyclicTasks below.
            settings.MasterProperties.Clear();
            foreach (var propery in _device.EniDevice.SettingsData.MasterProperties)
                settings.MasterProperties.Add(new MasterProperty { Name = propery.Name, Value = propery.Value });
            settings.CyclicTasks.Clear();
            foreach (var task in _device.EniDevice.SettingsData.CyclicTasks)
                settings.CyclicTasks.Add(ConvertCyclicTask(task));
        }

        /// <summary>
        /// write settings to device.
        /// do not forget to call device.UpdateDependencies() after changing all 
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="skipUpdateDependencies">if more than one actions are wanted use this true and this.UpdateDependencies() must be called</param>
        /// <returns></returns>
        public bool Write(DeviceSettings settings, bool skipUpdateDependencies = false)
        {
            // The settings object is handed to the task list as is and is applied only when the
            // task runs. This always returns true.
            _device.TaskList.Add(EcTaskList.EType.EEditDeviceSettings, settings);
            _device.UpdateDependencies();
            return true;
        }

        #region cyclicTasks

        /// <summary>
        /// cyclic task data
        /// </summary>
        public class CyclicTask
        {
            /// <summary>
            /// comment
            /// </summary>
            public string Comment { get; set; }

            /// <summary>
            /// cycle time in us
            /// </summary>
            public uint? CycleTime { get; set; }

            /// <summary>
            /// task id
            /// </summary>
            public string TaskId { get; set; }

            /// <summary>
            /// input (pdi-size to master)
            /// </summary>
            public uint InputPdoSize { get; set; }

            /// <summary>
            /// output (pdi-size from master)
            /// </summary>
            public uint OutputPdoSize { get; set; }

            /// <summary>
            /// ethernet
            /// </summary>
            public uint EthernetSize { get; set; }
        }

        /// <summary>
        /// convert EcEniEngine.EcEniDevice.Settings.CyclicTask to CyclicTask
        /// </summary>
        /// <param name="ecCyclicTask"></param>
        /// <returns></returns>
        public static CyclicTask ConvertCyclicTask(EcEniEngine.EcEniDevice.Settings.CyclicTask ecCyclicTask)
        {
            // A rejected argument yields null instead of a converted task.
            if (EcResources.Logger.InternalError.AssertArgument(ecCyclicTask != null, "EcDeviceCfgSettings.ConvertCyclicTask(): ecCyclicTask is null!"))
                return null;

            // A field-by-field copy. CycleTime stays nullable in both directions.
            return new CyclicTask
            {
                Comment = ecCyclicTask.Comment,
                CycleTime = ecCyclicTask.CycleTime,
                TaskId = ecCyclicTask.TaskId,
                InputPdoSize = ecCyclicTask.InputPdoSize,
                OutputPdoSize = ecCyclicTask.OutputPdoSize,
                EthernetSize = ecCyclicTask.EthernetSize
            };
        }

        /// <summary>
        /// convert CyclicTask to EcEniEngine.EcEniDevice.Settings.CyclicTask
        /// </summary>
        /// <param name="ecCyclicTask"></param>
        /// <returns></returns>
        public static EcEniEngine.EcEniDevice.Settings.CyclicTask ConvertCyclicTask(CyclicTask ecCyclicTask)
        {
            // A rejected argument yields null instead of a converted task.
            if (EcResources.Logger.InternalError.AssertArgument(ecCyclicTask != null, "EcDeviceCfgSettings.ConvertCyclicTask(): ecCyclicTask is null!"))
                return null;

            return new EcEniEngine.EcEniDevice.Settings.CyclicTask
            {
                Comment = ecCyclicTask.Comment,
                CycleTime = ecCyclicTask.CycleTime,
                TaskId = ecCyclicTask.TaskId,
                InputPdoSize = ecCyclicTask.InputPdoSize,
                OutputPdoSize = ecCyclicTask.OutputPdoSize,
                EthernetSize = ecCyclicTask.EthernetSize
            };
        }
        #endregion

        #region additional data

        /// <summary>
        /// Master properties
        /// </summary>
        public class MasterProperty
        {
            /// <summary>
            /// value
            /// </summary>
            public string Value;

            /// <summary>
            /// name
            /// </summary>
            public string Name;
        }

        /// <summary>
        /// settings DC mode
        /// </summary>
        public enum SettingsDcMode
        {
            /// <summary>
            /// With implicit numbering, master shift is 0 and therefore default(SettingsDcMode).
            /// This is why the DeviceSettings constructor sets bus shift explicitly.
            /// </summary>
            EDcModeMasterShift, // due to this side effect IN and OUT PDI offsets in the process data section have to be re-calculated
            EDcModeBusShift,
            EDcModeExternalSync, // when using this mode deviceAddress has to be changed and pdi-offsets has to be re-caclculated
        };
        #endregion

        #region DeviceSettings class for properties

        /// <summary>
        /// device settings data
        /// </summary>
        public class DeviceSettings
        {
            /// <summary>
            /// ctor
            /// </summary>
            public DeviceSettings()
            {
                // Both lists are never null on a new instance, so readers can Clear() and Add()
                // without checks.
                MasterProperties = new System.Collections.Generic.List<MasterProperty>();
                CyclicTasks = new System.Collections.Generic.List<CyclicTask>();
                // Overrides the enum default (master shift, value 0) so that unread settings use
                // bus shift.
                DcMode = SettingsDcMode.EDcModeBusShift;
            }

            /// <summary>
            /// selected network adapter
            /// changing this will break the communication which should be blocked in UI
            /// </summary>
            public int SelectedNetworkAdapter { get; set; }

            /// <summary>
            /// Eoe use end point driver
            /// </summary>
            public bool EoeUseEndPointDriver { get; set; }

            /// <summary>
            /// Eoe connection name
            /// </summary>
            public string EoeConnectionName { get; set; }

            /// <summary>
            /// cycle time in us
            /// </summary>
            public uint CycleTimeUs { get; set; }

            /// <summary>
            /// master mode
            /// </summary>
            public MasterMode Mode { get; set; }

            /// <summary>
            /// number of init command retries
            /// </summary>
            public uint InitCmdsRetries { get; set; }

            /// <summary>
            /// local ENI file
            /// </summary>
            public string LocalEniFile { get; set; }

            /// <summary>
            /// cyclic tasks
            /// </summary>
            public List<CyclicTask> CyclicTasks { get; set; }

            /// <summary>
            /// slave address
            /// </summary>
            public uint ReferenceClock { get; set; }

            /// <summary>
            /// DC mode
            /// </summary>
            public SettingsDcMode DcMode { get; set; }

            /// <summary>
            /// Continuous run time measuring
            /// </summary>
            public bool ContinuousRunTimeMeasuring { get; set; }

            /// <summary>
            /// sync window monitoring
            /// </summary>
            public bool SyncWindowMonitoring { get; set; }

            /// <summary>
            /// system time is 64 bit of 32 bit
            /// </summary>
            public bool SystemTime64Bit { get; set; }

            /// <summary>
            /// external sync slave address
            /// </summary>
            public uint ExternalSyncSlaveAddress { get; set; }

            /// <summary>
            /// source mac address
            /// </summary>
            public byte[] SourceMacAddress { get; set; }

            /// <summary>
            /// master-properties
            /// </summary>
            public List<MasterProperty> MasterProperties { get; set; }
        }
        #endregion
    }
}
