using EcCore;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for the distributed clocks tab of the master: the DC mode and the DC flags
    /// of the device settings, written through the device's settings.
    /// </summary>
    public class CfgMasterDcViewModel : ViewModelBase
    {
        public CfgMasterDcViewModel(DeviceViewModel deviceVm)
        {
            DeviceVm = deviceVm;
        }

        public DeviceViewModel DeviceVm { get; private set; }

        private EcDeviceCfgSettings SettingsData
        {
            // Resolved on every access, so reads and writes always go to the device's current
            // settings object.
            get { return DeviceVm.Device.Device.SettingsData; }
        }

        public EcDeviceCfgSettings.SettingsDcMode DcMode
        {
            get { return SettingsData.Settings.DcMode; }
            set
            {
                // An unchanged value returns early: no write and no notifications.
                if (value == SettingsData.Settings.DcMode) return;
                SettingsData.Settings.DcMode = value;
                // Every change writes the whole Settings object, not just the changed field.
                SettingsData.Write(SettingsData.Settings, false);
                OnPropertyChanged("DcMode");
                // The three mode flags are derived from DcMode, so each mode change notifies all
                // of them; a new mode flag has to be notified here too.
                OnPropertyChanged("IsMasterShift");
                OnPropertyChanged("IsBusShift");
                OnPropertyChanged("IsExternalSync");
            }
        }

        public bool IsMasterShift
        {
            get { return DcMode == EcDeviceCfgSettings.SettingsDcMode.EDcModeMasterShift; }
            // Only true changes the mode; false is ignored, so clearing a flag never leaves the
            // settings without a DC mode.
            set { if (value) DcMode = EcDeviceCfgSettings.SettingsDcMode.EDcModeMasterShift; }
        }

        public bool IsBusShift
        {
            get { return DcMode == EcDeviceCfgSettings.SettingsDcMode.EDcModeBusShift; }
            set { if (value) DcMode = EcDeviceCfgSettings.SettingsDcMode.EDcModeBusShift; }
        }

        public bool IsExternalSync
        {
            get { return DcMode == EcDeviceCfgSettings.SettingsDcMode.EDcModeExternalSync; }
            set { if (value) DcMode = EcDeviceCfgSettings.SettingsDcMode.EDcModeExternalSync; }
        }

        public bool ContinuousRunTimeMeasuring
        {
            get { return SettingsData.Settings.ContinuousRunTimeMeasuring; }
            set
            {
                if (value == SettingsData.Settings.ContinuousRunTimeMeasuring) return;
                SettingsData.Settings.ContinuousRunTimeMeasuring = value;
                SettingsData.Write(SettingsData.Settings, false);
                OnPropertyChanged("ContinuousRunTimeMeasuring");
            }
        }

        public bool SyncWindowMonitoring
        {
            get { return SettingsData.Settings.SyncWindowMonitoring; }
            set
            {
                if (value == SettingsData.Settings.SyncWindowMonitoring) return;
                SettingsData.Settings.SyncWindowMonitoring = value;
                SettingsData.Write(SettingsData.Settings, false);
                OnPropertyChanged("SyncWindowMonitoring");
            }
        }
    }
}
