/*
 * Backs the general diagnosis page for either the whole master (no slave given) or a single slave.
 * It tracks the current and requested EtherCAT state, the last error code and a cable quality
 * rating per port. Device notifications drive every refresh: connection and bus scan events reset
 * and re-read the state, master events update the state and counters, and slower cyclic ticks read
 * slave error counters and state. CanChangeState enables the state commands and ChangeState
 * carries them out, updating the current state only when the transition succeeds.
 */
using System;
using System.Windows;
using System.Windows.Input;
using EcEniEngine;
using EcCore;
using EcResources;

namespace EcViewModel.ItemVM
{
    public class DiagGeneralViewModel : ViewModelBase
    {
        /// <summary>
        /// Declared in ascending severity; UpdateCableQuality relies on this order when it compares
        /// values with &gt;.
        /// </summary>
        public enum ECableQuality { EGood, EConstricted, EBad };

        #region Members

        private readonly MainDialogViewModel _mainDialogVm;
        private readonly TreeVM.DeviceViewModel _deviceVm;
        private readonly EcSlave _slave;
        /// <summary>
        /// Set once in the constructor from the slave's features; stays false in master mode.
        /// </summary>
        private readonly bool _enableBootstrap;

        private EcEtherCatState _currentState;
        private EcEtherCatState _requestedState;
        /// <summary>
        /// One entry per port, four entries as built by UpdateCableQuality.
        /// </summary>
        private ECableQuality[] _cableQuality;
        private uint _errorState;

        private RelayCommand _changeStateToInitCommand;
        private RelayCommand _changeStateToPreOpCommand;
        private RelayCommand _changeStateToSafeOpCommand;
        private RelayCommand _changeStateToOpCommand;
        private RelayCommand _changeStateToBootStrapCommand;
        private RelayCommand _resetErrorCounterCommand;

        private string _numberOfBusSlaves;
        private string _numberOfCfgSlaves;
        private string _numberOfDcSlaves;
        private string _dcInSync;
        private string _topologyOk;
        private string _linkConnected;
        private string _slavesInMasterState;
        private string _numberOfTxFrames;
        private string _numberOfLostFrames;
        private string _numberOfCyclicFrames;
        private string _numberOfAcyclicFrames;
        private MasterInfo _masterInfo;

        #endregion

        #region Public properties

        public EcEtherCatState CurrentStateAsEnum => _currentState;

        public string CurrentState =>
                LangMan[(int)_currentState + 31100].Text;

        public string RequestedState =>
                LangMan[(int)_requestedState + 31100].Text;

        public ECableQuality[] CableQuality
        {
            get { return _cableQuality; }
            set
            {
                if (_cableQuality != value)
                {
                    _cableQuality = value;
                    OnPropertyChanged("CableQuality");
                }
            }
        }

        public uint ErrorState => _errorState;

        /// <summary>
        /// Converts the stored AL status code, 0 after construction or reset, to its text.
        /// </summary>
        public string ErrorStateAsString => EcSlave.ConvertAlStatusCodeToString(_errorState);

        #region 只有在从站模式下才能看到从站相关的东西
        public Visibility SlaveVisibility
        {
            get
            {
                // Slave and master parts are mutually exclusive, chosen by whether a slave was
                // given.
                if (!IsMasterMode()) { return Visibility.Visible; }
                else { return Visibility.Collapsed; }
            }
        }

        #endregion

        #region 仅在主模式下可见主站相关的东西
        public Visibility MasterVisibility
        {
            get
            {
                if (IsMasterMode()) { return Visibility.Visible; }
                else { return Visibility.Collapsed; }
            }
        }

        public string NumberOfBusSlaves
        {
            get { return _numberOfBusSlaves; }
            set
            {
                // A null field always counts as changed, so the first assignment notifies even
                // when the new value is null too; the other counter properties below follow the
                // same rule.
                if (_numberOfBusSlaves == null || !_numberOfBusSlaves.Equals(value))
                {
                    _numberOfBusSlaves = value;
                    OnPropertyChanged("NumberOfBusSlaves");
                }
            }
        }

        /// <summary>
        /// Last master info read on the slow cyclic tick; null until the first read attempt in
        /// master mode, after which it is never null because a failed read stores an empty one.
        /// </summary>
        public MasterInfo MasterInfo => _masterInfo;

        public string NumberOfCfgSlaves
        {
            get { return _numberOfCfgSlaves; }
            set
            {
                if (_numberOfCfgSlaves == null || !_numberOfCfgSlaves.Equals(value))
                {
                    _numberOfCfgSlaves = value;
                    OnPropertyChanged("NumberOfCfgSlaves");
                }
            }
        }

        public string NumberOfDcSlaves
        {
            get { return _numberOfDcSlaves; }
            set
            {
                if (_numberOfDcSlaves == null || !_numberOfDcSlaves.Equals(value))
                {
                    _numberOfDcSlaves = value;
                    OnPropertyChanged("NumberOfDcSlaves");
                }
            }
        }

        public string DcInSync
        {
            get { return _dcInSync; }
            set
            {
                if (_dcInSync == null || !_dcInSync.Equals(value))
                {
                    _dcInSync = value;
                    OnPropertyChanged("DcInSync");
                }
            }
        }

        public string TopologyOk
        {
            get { return _topologyOk; }
            set
            {
                if (_topologyOk == null || !_topologyOk.Equals(value))
                {
                    _topologyOk = value;
                    OnPropertyChanged("TopologyOk");
                }
            }
        }

        public string LinkConnected
        {
            get { return _linkConnected; }
            set
            {
                if (_linkConnected == null || !_linkConnected.Equals(value))
                {
                    _linkConnected = value;
                    OnPropertyChanged("LinkConnected");
                }
            }
        }

        public string SlavesInMasterState
        {
            get { return _slavesInMasterState; }
            set
            {
                if (_slavesInMasterState == null || !_slavesInMasterState.Equals(value))
                {
                    _slavesInMasterState = value;
                    OnPropertyChanged("SlavesInMasterState");
                }
            }
        }

        public string NumberOfTxFrames
        {
            get { return _numberOfTxFrames; }
            set
            {
                if (_numberOfTxFrames == null || !_numberOfTxFrames.Equals(value))
                {
                    _numberOfTxFrames = value;
                    OnPropertyChanged("NumberOfTxFrames");
                }
            }
        }

        public string NumberOfLostFrames
        {
            get { return _numberOfLostFrames; }
            set
            {
                if (_numberOfLostFrames == null || !_numberOfLostFrames.Equals(value))
                {
                    _numberOfLostFrames = value;
                    OnPropertyChanged("NumberOfLostFrames");
                }
            }
        }

        public string NumberOfCyclicFrames
        {
            get { return _numberOfCyclicFrames; }
            set
            {
                if (_numberOfCyclicFrames == null || !_numberOfCyclicFrames.Equals(value))
                {
                    _numberOfCyclicFrames = value;
                    OnPropertyChanged("NumberOfCyclicFrames");
                }
            }
        }

        public string NumberOfAcyclicFrames
        {
            get { return _numberOfAcyclicFrames; }
            set
            {
                if (_numberOfAcyclicFrames == null || !_numberOfAcyclicFrames.Equals(value))
                {
                    _numberOfAcyclicFrames = value;
                    OnPropertyChanged("NumberOfAcyclicFrames");
                }
            }
        }

        #endregion

        #region 命令属性

        private bool CanChangeStateToInit => CanChangeState(EcEtherCatState.EInit);

        private bool CanChangeStateToPreOp => CanChangeState(EcEtherCatState.EPreop);

        private bool CanChangeStateToSafeOp => CanChangeState(EcEtherCatState.ESafeop);

        private bool CanChangeStateToOp => CanChangeState(EcEtherCatState.EOp);

        /// <summary>
        /// Bootstrap also needs the feature check from the constructor, so this command stays
        /// disabled for slaves without bootstrap support and in master mode.
        /// </summary>
        private bool CanChangeStateToBootStrap => (_enableBootstrap && CanChangeState(EcEtherCatState.EBootstrap));

        private bool CanClearBusDiagnosisCounters => true;

        #endregion

        #endregion

        public DiagGeneralViewModel(MainDialogViewModel mainDialogVm,
           TreeVM.DeviceViewModel deviceVm, EcSlave slave)
        {
            // When the assertion call returns true, construction stops here, leaving every field
            // at its default.
            if (EcResources.Logger.InternalError.AssertArgument(
                deviceVm != null, "DiagGeneralViewModel: deviceVm is null."))
            {
                return;
            }

            _mainDialogVm = mainDialogVm;
            _deviceVm = deviceVm;
            _slave = slave;
            _enableBootstrap = default;
            // Runs before any master info was read, so the counter texts start from an empty
            // MasterInfo.
            UpdateMasterInfo();

            if (_slave != null)
            {
                // Bootstrap is allowed when either the ENI description or the online slave reports
                // support for it.
                _enableBootstrap = _slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EBootstrap) ||
                                   _slave.IsSupported(EcSlave.EFeature.EBootstrapOnline);
                _currentState = _slave.GetSlaveStateByAddressFromCache();
                // The requested state starts equal to the current one, read from the slave cache.
                _requestedState = _currentState;
                _errorState = 0;
            }
            else
            {
                // Master mode reads the master state directly from the device.
                _currentState = deviceVm.Device.Device.GetMasterState();
                _requestedState = _currentState;
                _errorState = 0;
            }
        }

        #region Commands

        public ICommand ChangeStateToInitCommand
        {
            get
            {
                return _changeStateToInitCommand ?? (_changeStateToInitCommand = new RelayCommand(
                           param => ChangeStateToInit(),
                           param => CanChangeStateToInit));
            }
        }

        public ICommand ChangeStateToPreOpCommand
        {
            get
            {
                return _changeStateToPreOpCommand ?? (_changeStateToPreOpCommand = new RelayCommand(
                           param => ChangeStateToPreOp(),
                           param => CanChangeStateToPreOp));
            }
        }

        public ICommand ChangeStateToSafeOpCommand
        {
            get
            {
                return _changeStateToSafeOpCommand ?? (_changeStateToSafeOpCommand = new RelayCommand(
                           param => ChangeStateToSafeOp(),
                           param => CanChangeStateToSafeOp));
            }
        }

        public ICommand ChangeStateToOpCommand
        {
            get
            {
                return _changeStateToOpCommand ?? (_changeStateToOpCommand = new RelayCommand(
                           param => ChangeStateToOp(),
                           param => CanChangeStateToOp));
            }
        }

        public ICommand ChangeStateToBootStrapCommand
        {
            get
            {
                return _changeStateToBootStrapCommand ?? (_changeStateToBootStrapCommand = new RelayCommand(
                           param => ChangeStateToBootStrap(),
                           param => CanChangeStateToBootStrap));
            }
        }

        public ICommand ClearBusDiagnosisCountersCommand
        {
            get
            {
                return _resetErrorCounterCommand ?? (_resetErrorCounterCommand = new RelayCommand(
                           param => ClearBusDiagnosisCounters(),
                           param => CanClearBusDiagnosisCounters));
            }
        }

        #endregion

        #region 来自设备状态机的通知

        public override void OnGenericDeviceNotification(
            NotificationCode code, object data, string msg)
        {
            // Both events carry a bool in data: on true the state is read again from the master or
            // the slave cache, and on false it stays EUnknown. A data value that is not a bool
            // throws on the cast.
            if (code == NotificationCode.EBusScanFinished
                || code == NotificationCode.EConnected)
            {
                // State and error code are reset first, so a false flag leaves them cleared.
                _currentState = EcEtherCatState.EUnknown;
                _requestedState = EcEtherCatState.EUnknown;
                _errorState = 0;
                if ((bool)data)
                {
                    _currentState = IsMasterMode()
                        ? _deviceVm.Device.GetMasterState()
                        : _slave.GetSlaveStateByAddressFromCache();
                    _requestedState = _currentState;
                }
                OnPropertyChanged("CurrentState");
                OnPropertyChanged("RequestedState");
            }
            else if (code == NotificationCode.EDisconnected)
            {
                // Unlike the connect branch, this also notifies ErrorState because the error code
                // is cleared.
                _currentState = EcEtherCatState.EUnknown;
                _requestedState = EcEtherCatState.EUnknown;
                _errorState = 0;
                OnPropertyChanged("CurrentState");
                OnPropertyChanged("RequestedState");
                OnPropertyChanged("ErrorState");
            }

            // This second check runs after the one above, so a bus scan finished event in slave
            // mode first resets the state and then refreshes it below.
            if (IsMasterMode())
            {
                if (code == NotificationCode.EMasterStateChanged)
                {
                    // The data of a master state change must be an EcEtherCatState; current and
                    // requested state both take it.
                    EcEtherCatState state = (EcEtherCatState)data;
                    _currentState = state;
                    OnPropertyChanged("CurrentState");
                    _requestedState = state;
                    OnPropertyChanged("RequestedState");
                }
                else if (code == NotificationCode.ECyclicSlowest)
                {
                    // Master counters are read only while this view is the active one and the bus
                    // is scanned; a failed read stores an empty MasterInfo, so the page shows its
                    // default values.
                    bool active = _mainDialogVm.IsActiveView(this);
                    if (active && _deviceVm.Device.State == EcMasterUnitState.EConnectedAndBusScanned)
                    {
                        if (!_deviceVm.Device.Device.ReadMasterInfo(out var masterInfo))
                        {
                            masterInfo = new MasterInfo();
                        }

                        _masterInfo = masterInfo;
                        UpdateMasterInfo();
                    }
                }
            }
            else if (code == NotificationCode.EBusScanFinished
                     || code == NotificationCode.ECyclicSlower)
            {
                if (_deviceVm.Device.State == EcMasterUnitState.EConnectedAndBusScanned)
                {
                    // When the error info read fails, error code and cable quality keep their
                    // previous values, but the state is still refreshed.
                    if (_slave.GetSlaveErrorInfo(out var slaveErr))
                    {
                        uint errorState = slaveErr.ErrCode;
                        if (errorState != _errorState)
                        {
                            _errorState = errorState;
                            OnPropertyChanged("ErrorState");
                        }

                        // Cable quality is judged against _currentState before
                        // UpdateStateMachineOfSlave refreshes it below.
                        UpdateCableQuality(slaveErr);
                    }
                }

                UpdateStateMachineOfSlave();
            }
            else if (code == NotificationCode.ESlaveStateChanged)
            {
                UpdateStateMachineOfSlave();
            }

        }

        /// <summary>
        /// Reads current and requested state from the slave cache once the bus is scanned, and
        /// notifies only the properties that changed.
        /// </summary>
        private void UpdateStateMachineOfSlave()
        {
            if (_deviceVm.Device.State == EcMasterUnitState.EConnectedAndBusScanned)
            {
                // An unmanaged slave takes any cached state, EUnknown included, while a managed
                // slave ignores EUnknown and keeps the last known value.
                if (_slave.IsSlaveUnmanaged())
                {
                    EcEtherCatState alState;
                    EcEtherCatState reqState;
                    bool ok = _slave.GetSlaveStateByAddressFromCache(out alState, out reqState);
                    if (ok)
                    {
                        if (alState != _currentState)
                        {
                            _currentState = alState;
                            OnPropertyChanged("CurrentState");
                        }
                        if (reqState != _requestedState)
                        {
                            _requestedState = reqState;
                            OnPropertyChanged("RequestedState");
                        }
                    }
                }
                else
                {
                    EcEtherCatState alState;
                    EcEtherCatState reqState;
                    bool ok = _slave.GetSlaveStateByAddressFromCache(out alState, out reqState);
                    if (ok)
                    {
                        if (alState != EcEtherCatState.EUnknown && alState != _currentState)
                        {
                            _currentState = alState;
                            OnPropertyChanged("CurrentState");
                        }
                        if (reqState != EcEtherCatState.EUnknown && reqState != _requestedState)
                        {
                            _requestedState = reqState;
                            OnPropertyChanged("RequestedState");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rates each of the four ports as good, constricted or bad from lost link, receive error,
        /// invalid frame and processing unit counters. Every counter except lost link is scaled per
        /// million cyclic frames: 5 receive errors over 1000 cyclic frames give 5 / 1000 * 10^6 =
        /// 5000, which is then compared with the error and warning levels from EcDefaultSettings.
        /// </summary>
        public void UpdateCableQuality(SlaveErr errorData)
        {
            // New enum arrays default to EGood, so this is also the result for Unknown or Init
            // state.
            ECableQuality[] cableQuality = new ECableQuality[4];
            if (_currentState == EcEtherCatState.EUnknown
                || _currentState == EcEtherCatState.EInit)
            {
                CableQuality = cableQuality;
                return;
            }

            // Starts at 1 so the division never uses zero when no master info exists or it reports
            // no cyclic frames.
            uint numOfCyclicFrames = 1;
            TreeVM.DeviceViewModel deviceVm = _deviceVm;
            if (deviceVm != null)
            {
                // Frame counts come from the view model registered as "GeneralDiag" on the device,
                // whose MasterInfo is filled in master mode; that entry must be a
                // DiagGeneralViewModel for the cast to succeed.
                DiagGeneralViewModel generalDiagVm = (DiagGeneralViewModel)_deviceVm.ViewModels["GeneralDiag"];
                if (generalDiagVm.MasterInfo != null)
                {
                    uint numOfCyclicFramesOriginal = generalDiagVm.MasterInfo.NumOfCyclicFrames;
                    if (numOfCyclicFramesOriginal > 0)
                    {
                        numOfCyclicFrames = numOfCyclicFramesOriginal;
                    }
                }
            }

            for (int portIx = 0; portIx < 4; portIx++)
            {
                // Lost link counts are compared raw, not scaled by frames.
                byte portIxLostLinkCntr = errorData.LostLinkCntr[portIx];
                double portIxRxErrCntrPerSec = ((double)errorData.RxErrCntr[portIx] / numOfCyclicFrames) * (Math.Pow(10, 6));
                double portIxInvalidFrameCntrPerSec = ((double)errorData.InvalidFrameCntr[portIx] / numOfCyclicFrames) * (Math.Pow(10, 6));
                // The processing unit counter is one value for the whole slave, so it affects
                // every port the same way.
                double portIxProcUnitErrCntrPerSec = ((double)errorData.ProcUnitErrCntr / numOfCyclicFrames) * (Math.Pow(10, 6));

                ECableQuality quality = ECableQuality.EGood;

                // An error level sets EBad outright, while a warning level raises the rating to at
                // least EConstricted and never lowers an earlier EBad, so the worst of the four
                // checks wins.
                if (portIxLostLinkCntr >= EcDefaultSettings.DiagGeneralErrorLvlLostLink)
                {
                    quality = ECableQuality.EBad;
                }
                else if (portIxLostLinkCntr >= EcDefaultSettings.DiagGeneralWarningLvlLostLink)
                {
                    quality = quality > ECableQuality.EConstricted ? quality : ECableQuality.EConstricted;
                }

                if (portIxRxErrCntrPerSec >= EcDefaultSettings.DiagGeneralErrLvlRxError)
                {
                    quality = ECableQuality.EBad;
                }
                else if (portIxRxErrCntrPerSec >= EcDefaultSettings.DiagGeneralWarnLvlRxError)
                {
                    quality = quality > ECableQuality.EConstricted ? quality : ECableQuality.EConstricted;
                }

                if (portIxInvalidFrameCntrPerSec >= EcDefaultSettings.DiagGeneralErrLvlInvalidFrame)
                {
                    quality = ECableQuality.EBad;
                }
                else if (portIxInvalidFrameCntrPerSec >= EcDefaultSettings.DiagGeneralWarnLvlInvalidFrame)
                {
                    quality = quality > ECableQuality.EConstricted ? quality : ECableQuality.EConstricted;
                }

                if (portIxProcUnitErrCntrPerSec >= EcDefaultSettings.DiagGeneralErrLvlProcUnitErr)
                {
                    quality = ECableQuality.EBad;
                }
                else if (portIxProcUnitErrCntrPerSec >= EcDefaultSettings.DiagGeneralWarnLvlProcUnitErr)
                {
                    quality = quality > ECableQuality.EConstricted ? quality : ECableQuality.EConstricted;
                }

                cableQuality[portIx] = quality;
            }

            CableQuality = cableQuality;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Formats the stored master info, or an empty one when none was read yet, into the display
        /// strings. DC sync shows "-" when there are no DC slaves. The boolean flags pick language
        /// text 20017 when true and 20018 when false.
        /// </summary>
        private void UpdateMasterInfo()
        {
            MasterInfo masterInfo = _masterInfo ?? new MasterInfo();
            NumberOfBusSlaves = masterInfo.NumOfBusSlaves.ToString();
            NumberOfCfgSlaves = masterInfo.NumOfCfgSlaves.ToString();
            NumberOfDcSlaves = masterInfo.NumOfDcSlaves.ToString();
            if (masterInfo.NumOfDcSlaves > 0)
            {
                DcInSync = masterInfo.DcInSync ? LangMan[20017].Text : LangMan[20018].Text;
            }
            else
            {
                DcInSync = "-";
            }

            TopologyOk = masterInfo.TopologyOk ? LangMan[20017].Text : LangMan[20018].Text;
            LinkConnected = masterInfo.LinkConnected ? LangMan[20017].Text : LangMan[20018].Text;
            SlavesInMasterState = masterInfo.SlavesInMasterState ? LangMan[20017].Text : LangMan[20018].Text;
            NumberOfTxFrames = masterInfo.NumOfTxFrames.ToString();
            NumberOfLostFrames = masterInfo.NumOfLostFrames.ToString();
            NumberOfCyclicFrames = masterInfo.NumOfCyclicFrames.ToString();
            NumberOfAcyclicFrames = masterInfo.NumOfAcyclicFrames.ToString();
        }

        private void ChangeStateToInit()
        {
            ChangeState(EcEtherCatState.EInit);
        }

        private void ChangeStateToPreOp()
        {
            ChangeState(EcEtherCatState.EPreop);
        }

        private void ChangeStateToSafeOp()
        {
            ChangeState(EcEtherCatState.ESafeop);
        }

        private void ChangeStateToOp()
        {
            ChangeState(EcEtherCatState.EOp);
        }

        private void ChangeStateToBootStrap()
        {
            ChangeState(EcEtherCatState.EBootstrap);
        }

        private void ClearBusDiagnosisCounters()
        {
            // In slave mode the call is skipped, so the always-enabled command has no effect
            // there.
            if (IsMasterMode())
            {
                _deviceVm.ClearBusDiagnosisCounters();
            }
        }

        #region 实用方法

        /// <summary>
        /// A missing slave means this view model describes the master itself.
        /// </summary>
        private bool IsMasterMode()
        {
            return _slave == null;
        }

        /// <summary>
        /// Enables a transition only when the device is neither disconnected nor merely connected.
        /// In master mode any target is allowed, and an unmanaged slave never changes state.
        /// Otherwise the target must differ from the current state and either involve bootstrap or
        /// not exceed the master's state in the enum's order. For example, with the master in PreOp
        /// a slave may go to PreOp or any state ordered below it.
        /// </summary>
        private bool CanChangeState(EcEtherCatState state)
        {
            if (_deviceVm.Device.State != EcMasterUnitState.EDisconnected
                && _deviceVm.Device.State != EcMasterUnitState.EConnected)
            {
                if (IsMasterMode())
                {
                    return true;
                }

                if (_slave.IsSlaveUnmanaged())
                {
                    return false;
                }

                if (_currentState != state)
                {
                    //我们可以总是切换到/从引导状态（在同一轮中切换到预操作+引导）
                    if (_currentState == EcEtherCatState.EBootstrap)
                    {
                        return true;
                    }

                    if (state == EcEtherCatState.EBootstrap)
                    {
                        return true;
                    }

                    // 我们只能在主审系统中切换到更高级别的州
                    // 到已经被双向批准的较低州
                    if (_deviceVm.Device.GetMasterState() >= state)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The requested state is set and shown first, so the page shows the request even when the
        /// transition fails; the current state changes only after the device or slave reports
        /// success.
        /// </summary>
        private void ChangeState(EcEtherCatState newState)
        {
            _requestedState = newState;
            OnPropertyChanged("RequestedState");

            if (IsMasterMode())
            {
                if (_deviceVm.SetMasterStateWithProgress(newState))
                {
                    _currentState = newState;
                    OnPropertyChanged("CurrentState");
                }
            }
            else
            {
                // A slave transition while the master state is unknown first brings the master to
                // Init, then requests the slave state regardless of that outcome.
                if (_deviceVm.Device.GetMasterState() == EcEtherCatState.EUnknown)
                {
                    _deviceVm.SetMasterStateWithProgress(EcEtherCatState.EInit);
                }

                if (_slave.SetSlaveStateByAddress(newState))
                {
                    _currentState = newState;
                    OnPropertyChanged("CurrentState");
                }
            }
        }

        #endregion

        #endregion
    }
}
