/*
 * Shows distributed-clock diagnosis for one slave: whether the sync pulse is active, the two sync
 * periods and the system time difference. It also shows a hint whose visibility follows the
 * device's sync window monitoring setting. After a bus scan finishes while this view is active and
 * the device is connected and scanned, a job monitor entry is started and a background action
 * reads the slave's bus info. A second scheduled action reads the object returned by
 * Read0X3000Object and copies its values into the nested SlaveDcDiagnosis. It then decodes the
 * time difference, raises change notifications and stops the job entry.
 */
using System.Windows;
using System.Windows.Threading;
using EcViewModel.TreeVM;
using EcCore;
using EcResources;
using Logger = EcResources.Logger;

namespace EcViewModel.ItemVM
{
    public class DiagSlaveDcViewModel : ViewModelBase
    {
        #region SlaveDcDiagnosis

        /// <summary>
        /// Plain holder for the values copied from the slave's DC object; the string properties
        /// format it for display.
        /// </summary>
        public class SlaveDcDiagnosis
        {
            public bool SyncPulseActive;
            public uint DcSync0Period;
            public uint DcSync1Period;

            #region Constructor & Destructor

            // CONSTRUCTOR

            public SlaveDcDiagnosis()
            {
            }

            #endregion
        }
        
        #endregion

        #region Fields

        // MEMBERS

        private readonly MainDialogViewModel _mainDialogVm;
        private readonly DeviceViewModel _deviceVm;
        private readonly EcSlave _slave;

        private readonly SlaveDcDiagnosis _slaveDcDiag;

        /// <summary>
        /// Signed value decoded from the bus info in UpdateFromBackground.
        /// </summary>
        private int _systemtimedifference;

        /// <summary>
        /// Backs MessageVisible and is changed only by Update.
        /// </summary>
        private bool _messagevisible;

        #endregion

        #region Properties

        // PROPERTIES

        public string SyncPulseActive
        {
            get
            {
                // The null check covers a view model whose constructor returned before the holder
                // was created.
                if (_slaveDcDiag != null && _slaveDcDiag.SyncPulseActive)
                {
                    return LangMan[20017].Text;
                }
                else
                {
                    return LangMan[20018].Text;
                }
            }
        }

        public string DcSync0Period
        {
            get
            {
                if (_slaveDcDiag != null)
                {
                    return _slaveDcDiag.DcSync0Period.ToString();
                }
                else
                {
                    return "0";
                }
            }
        }

        public string DcSync1Period
        {
            get
            {
                if (_slaveDcDiag != null)
                {
                    return _slaveDcDiag.DcSync1Period.ToString();
                }
                else
                {
                    return "0";
                }
            }
        }

        public string SystemTimeDifference
        {
            get
            {
                return _systemtimedifference.ToString();
            }
        }

        public Visibility MessageVisible
        {
            get
            {
                if (!_messagevisible)
                {
                    // Hidden rather than Collapsed, so the message keeps its layout space while
                    // not shown.
                    return Visibility.Hidden;
                }
                else return Visibility.Visible;
            }
        }

        #endregion

        #region Lifecycle

        // CONSTRUCTOR / DESTRUCTOR

        private readonly object _job = EcGuiDevice.JobMonitor.Create("DiagSlaveDCViewModel");
        public DiagSlaveDcViewModel(MainDialogViewModel mainDialogVm, DeviceViewModel deviceVm, EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(mainDialogVm != null, "DiagSlaveDcViewModel: mainDialogVm is null."))
                return;
            if (Logger.InternalError.AssertArgument(deviceVm != null, "DiagSlaveDcViewModel: deviceVm is null."))
                return;
            if (Logger.InternalError.AssertArgument(slave != null, "DiagSlaveDcViewModel: slave is null."))
                return;

            _mainDialogVm = mainDialogVm;
            _deviceVm = deviceVm;
            _slave = slave;

            // The holder starts with false and zero periods, so the view shows those values until
            // the first successful read.
            _slaveDcDiag = new SlaveDcDiagnosis();

            _messagevisible = false;

            // Init with default

            Update();
        }
        #endregion

        #region ViewModelBase Members 
        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            // Only a finished bus scan while this view is the active one triggers a reload; other
            // notifications are ignored.
            if (code == NotificationCode.EBusScanFinished && _mainDialogVm.IsActiveView(this))
            {
                // A scan that did not leave the device connected and scanned is not read from.
                if (_deviceVm.Device.State != EcMasterUnitState.EConnectedAndBusScanned)
                {
                    return;
                }
                Update();

                // If the job entry is still running from an earlier reload, this reload is skipped
                // rather than started twice.
                if (!_deviceVm.Device.JobMon.IsStopped(_job, 5))
                    return;

                _deviceVm.Device.JobMon.Start(_job);
                // The true argument becomes paramList[0] and tells the later steps that they own
                // the started job and must stop it.
                _deviceVm.Device.ScheduleAction(false, ReadItemsInBackground, true);
            }
        }
        #endregion

        #region Methods
        public void Update()
        {
            if (!ViewModelSettings.UseEcLyserMode)
            {
                // In EcLyser mode the flag is left alone and keeps its previous value, false after
                // construction; otherwise the hint shows while sync window monitoring is switched
                // off.
                _messagevisible = !_deviceVm.Device.Device.SettingsData.Settings.SyncWindowMonitoring;
            }
            // Raised every time, so the view re-reads visibility even when the flag did not
            // change.
            OnPropertyChanged("MessageVisible");
        }

        private void ReadItemsInBackground(object[] paramList)
        {
            // ******* Is in JAttached mode! No main or other thread call allowed!

            bool jobMonAlreadyStarted = (bool)paramList[0];

            // -------------------------------------------------------------------

            SlaveBusInfo busInfo;
            // When the bus info cannot be read, the update step is not scheduled.
            if (!_slave.ReadBusSlaveInfo(_slave.Address, out busInfo))
            {
                return;
            }
            // The follow-up action receives [jobMonAlreadyStarted, busInfo] in that order.
            _deviceVm.Device.ScheduleAction(true, UpdateFromBackground, jobMonAlreadyStarted, busInfo);
        }

        private void UpdateFromBackground(object[] paramList)
        {
            bool jobMonAlreadyStarted = (bool)paramList[0];
            SlaveBusInfo busInfo = (SlaveBusInfo)paramList[1];

            Od0X3000 dcInfo = _slave.Read0X3000Object();

            // Without DC object data nothing is updated, but a started job entry is still stopped
            // so the next bus scan can start a new one.
            if (dcInfo == null)
            {
                if (jobMonAlreadyStarted)
                    _deviceVm.Device.JobMon.Stop(_job);

                return;
            }
            
           _slaveDcDiag.SyncPulseActive = dcInfo.SyncPulseActive;
           // Both periods are integer-divided by 1000 before display, so 250000 becomes 250 and
           // any remainder below 1000 is dropped.
           _slaveDcDiag.DcSync0Period = dcInfo.DcSync0Period / 1000;
           _slaveDcDiag.DcSync1Period = dcInfo.DcSync1Period / 1000;
                               
                               
            OnPropertyChanged("SyncPulseActive");
            OnPropertyChanged("DcSync0Period");
            OnPropertyChanged("DcSync1Period");

            // Bit 31 carries the sign and the low 31 bits carry the magnitude. For example,
            // 0x80000005 masks to 5 and has the sign bit set, giving -5, while 0x00000005 stays 5.
            int buffer = (int)busInfo.SystemTimeDifference;
            _systemtimedifference = buffer & 0x7FFFFFFF;
            // unchecked lets the 0x80000000 mask be cast to int, where it equals int.MinValue.
            if ((buffer & unchecked((int)0x80000000)) != 0)
            {
                _systemtimedifference = -_systemtimedifference;
            }
            OnPropertyChanged("SystemTimeDifference");

            // The job entry is stopped only on the path that started it, after all notifications
            // have been raised.
            if (jobMonAlreadyStarted)
                _deviceVm.Device.JobMon.Stop(_job);
        }
        #endregion
    }
}
