/*
 * Backs a view for reading and writing a slave's AoE data through an EcSlaveDiagAoe object that is
 * created from the slave when the view is first activated or refreshed. Update shows a progress
 * dialog whose action builds that object. A second scheduled action then stores the object and
 * fills TargetNetId from its NetId. The read and write commands stay disabled until an object with
 * a non-empty NetId is stored, and they send the port, index group, index offset and size bound
 * through the properties. Results appear in ValueToRead, and failures go to the device's master
 * error display.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using EcCore;
using EcEniEngine;
using EcResources;
using EcViewModel.DialogsVM;
using EcViewModel.DialogService;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    public class DiagSlaveAoeViewModel : ViewModelBase
    {
        #region Fields

        // MEMBERS

        private readonly MainDialogViewModel _mainVm;
        private readonly DeviceViewModel _deviceVm;
        private readonly EcSlave _slave;

        /// <summary>
        /// Set only by UpdateItemsIfChanged and null until the first scheduled update has run,
        /// which is what CanRead and CanWrite test before Read or Write use it.
        /// </summary>
        private EcSlaveDiagAoe _slaveDiagAoe;

        private string _targetNetId;
        private ushort _targetPort;
        private uint _indexGroup;
        private uint _indexOffset;
        private uint _dataSize;
        private uint _timeout;
        private string _valueToWrite;
        private string _valueToRead;

        private RelayCommand _readCommand;
        private RelayCommand _writeCommand;

        /// <summary>
        /// Guards Update against being entered again while its progress dialog is still running.
        /// </summary>
        private bool _updateInProgress;

        #endregion

        #region Properties

        // PROPERTIES

        public string TargetNetId
        {
            get
            {
                return _targetNetId;
            }
            set
            {
                if (value != _targetNetId)
                {
                    _targetNetId = value;
                    OnPropertyChanged("TargetNetId");
                }
            }
        }

        public ushort TargetPort
        {
            get
            {
                return _targetPort;
            }
            set
            {
                if (value != _targetPort)
                {
                    _targetPort = value;
                    OnPropertyChanged("TargetPort");
                }
            }
        }

        public uint IndexGroup
        {
            get
            {
                return _indexGroup;
            }
            set
            {
                if (_indexGroup != value)
                {
                    _indexGroup = value;
                    OnPropertyChanged("IndexGroup");
                }
            }
        }

        public uint IndexOffset
        {
            get
            {
                return _indexOffset;
            }
            set
            {
                if (_indexOffset != value)
                {
                    _indexOffset = value;
                    OnPropertyChanged("IndexOffset");
                }
            }
        }

        public uint DataSize
        {
            get
            {
                return _dataSize;
            }
            set
            {
                if (_dataSize != value)
                {
                    _dataSize = value;
                    OnPropertyChanged("DataSize");
                }
            }
        }

        public uint Timeout
        {
            get
            {
                return _timeout;
            }
            set
            {
                if (_timeout != value)
                {
                    _timeout = value;
                    OnPropertyChanged("Timeout");
                }
            }
        }

        public string ValueToWrite
        {
            get
            {
                return _valueToWrite;
            }
            set
            {
                if (_valueToWrite != value)
                {
                    _valueToWrite = value;
                    OnPropertyChanged("ValueToWrite");
                }
            }
        }

        public string ValueToRead
        {
            get
            {
                return _valueToRead;
            }
            set
            {
                if (_valueToRead != value)
                {
                    _valueToRead = value;
                    OnPropertyChanged("ValueToRead");
                }
            }
        }

        /// <summary>
        /// Reading needs a stored diag object with a NetId. An empty NetId keeps both commands
        /// disabled, even though TargetNetId then shows fallback text.
        /// </summary>
        private bool CanRead
        {
            get
            {
                return _slaveDiagAoe != null && !string.IsNullOrEmpty(_slaveDiagAoe.NetId);
            }
        }

        private bool CanWrite
        {
            get
            {
                // Writing is also blocked while the view model is disposing or the device works
                // from a capture file.
                if (IsDisposing || _deviceVm.IsCaptureFileMode)
                    return false;
                return _slaveDiagAoe != null && !string.IsNullOrEmpty(_slaveDiagAoe.NetId);
            }
        }

        #endregion

        #region Lifecycle

        // CONSTRUCTOR & DESTRUCTOR

        private readonly object _job = EcGuiDevice.JobMonitor.Create("DiagSlaveAoeViewModel");

        public DiagSlaveAoeViewModel(MainDialogViewModel mainVm, DeviceViewModel deviceVm, EcSlave slave)
        {
            _mainVm = mainVm;
            _deviceVm = deviceVm;
            _slave = slave;

            // Defaults go into the backing fields directly, so construction raises no change
            // notifications; the target NetId stays null until the first update.
            _targetPort = 100;
            _indexGroup = 0xf302;
            _indexOffset = 0x0;
            _dataSize = 2;
            _timeout = 3000;
        }

        public ICommand ReadCommand
        {
            get
            {
                // The command is built once on first access and then cached; its can-execute check
                // reads CanRead each time it is queried.
                return this._readCommand ?? (this._readCommand = new RelayCommand(
                    param =>
                    {
                        this.Read();
                    },
                    param => this.CanRead));
            }
        }

        public ICommand WriteCommand
        {
            get
            {
                return this._writeCommand ?? (this._writeCommand = new RelayCommand(
                    param =>
                    {
                        this.Write();
                    },
                    param => this.CanWrite));
            }
        }
        #endregion

        #region ViewModelBase Members

        // VIEWMODEL BASE

        public override void OnActivation()
        {
            base.OnActivation();
            // _targetNetId is null only until an update stores a value, so later activations don't
            // reload. If EcSlaveDiagAoe.Create returned null, the field stays null and the next
            // activation tries again.
            if (_targetNetId == null)
            {
                // BeginInvoke queues Update on the current dispatcher instead of running it inside
                // OnActivation, so activation returns first.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(Update));
            }
        }

        public override void OnRefresh()
        {
            // A refresh always reloads, unlike activation, which loads only while no NetId text
            // has been set.
            Update();
        }

        #endregion

        #region Methods

        // METHODS

        public void Update()
        {
            // A second call is refused while the flag is set; the flag is cleared as soon as Show
            // returns.
            if(_updateInProgress)
            {
                return;
            }
            _updateInProgress = true;

            // The action passes false as the job flag, so ReadItemsInBackground does not stop the
            // job monitor entry on this path.
            ProgressDialogViewModelHelper.Show(_mainVm, LangMan[3113].Text, () =>
                {
                    // Not in foreground thread to not block the main thread
                    ReadItemsInBackground(new object[] { false });
                }, false);
            _updateInProgress = false;
        }

        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            if (code == NotificationCode.EOnSwitchToDiagMode)
            {
                this._mainVm.IsActiveView(this);
            }
        }

        private void ReadItemsInBackground(object[] paramList)
        {
            // ******* Is in JAttached mode! No main or other thread call allowed!

            bool jobMonAlreadyStarted = (bool)paramList[0];

            // -------------------------------------------------------------------

            var slaveDiagAoe = EcSlaveDiagAoe.Create(_slave);

            if (slaveDiagAoe != null)
            {
                // Storing the object and updating TargetNetId happen in a separate action
                // scheduled with true; its paramList is [jobMonAlreadyStarted, slaveDiagAoe].
                _deviceVm.Device.ScheduleAction(true, UpdateItemsIfChanged, jobMonAlreadyStarted, slaveDiagAoe);
            }
            else
            {
                // Without an object nothing is stored; the job entry is stopped only if the caller
                // reported that it had started it.
                if (jobMonAlreadyStarted)
                {
                    _deviceVm.Device.JobMon.Stop(_job);
                }
            }
        }

        private void UpdateItemsIfChanged(object[] paramList)
        {
            // Index 1 holds the diag object because ScheduleAction was given the job flag first.
            _slaveDiagAoe = (EcSlaveDiagAoe)paramList[1];
            // An empty NetId is shown as localized fallback text, but the object is still stored
            // with its empty NetId, which keeps both commands disabled.
            TargetNetId = !string.IsNullOrEmpty(_slaveDiagAoe.NetId) ? _slaveDiagAoe.NetId : LangMan[5832].Text;
        }

        private void Read()
        {
            byte[] data;
            uint result, command;
            // Reads DataSize bytes at the group and offset on the target port. Result and command
            // come back from the call, but only the boolean return decides success.
            if (_slaveDiagAoe.Read(
                _targetPort,
                _indexGroup,
                _indexOffset,
                _dataSize,
                out data,
                out result,
                out command))
            {
                // The received bytes are turned into display text by the shared type converter.
                ValueToRead = EcEniEngine.EcTypeConverter.ConvertByteArrayToString(data);
            }
            else
            {
                _deviceVm.ShowMasterError(5831);
            }
        }

        private void Write()
        {
            byte[] data = EcEniEngine.EcTypeConverter.ConvertStringToByteArray(ValueToWrite);
            // When the conversion returns null, nothing is sent and no error is shown.
            if (data == null)
            {
                return;
            }
            uint result, command;
            // Writes the converted bytes at the same group and offset; the byte count comes from
            // the data, not from DataSize.
            if (_slaveDiagAoe.Write(
                _targetPort,
                _indexGroup,
                _indexOffset,
                data,
                out result,
                out command))
            {
                // The input is cleared only on success, so text that failed to write stays for
                // another try.
                ValueToWrite = string.Empty;
            }
            else
            {
                _deviceVm.ShowMasterError(5830);
            }
        }
        #endregion
    }
}
