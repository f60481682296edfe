/*
 * Shows a slave's error counters: two single counters and four byte arrays of four entries, with
 * each entry bound as its own string property. Update reads a SlaveErr through
 * _slave.GetSlaveErrorInfo, but only while the device is in EConnectedAndBusScanned. Later reads
 * copy only the changed fields into the stored SlaveErr and raise notifications just for those.
 * Reads happen once in the constructor, on each ECyclicSlowest notification while this view is
 * active, and after a successful ClearErrorCounters.
 */
using EcCore;
using EcResources;
using Logger = EcResources.Logger;
using EcViewModel.TreeVM;
using System;
using System.Linq;
using System.Windows.Input;

namespace EcViewModel.ItemVM
{
    public class DiagSlaveExtendedViewModel : ViewModelBase
    {
        /// <summary>
        /// Used only to ask whether this view is the active one.
        /// </summary>
        private readonly MainDialogViewModel _mainDialogVm;

        private readonly DeviceViewModel _deviceVm;
        /// <summary>
        /// _slave supplies both the counter read and the clear. _deviceVm supplies the device state
        /// checked before each read and shows errors.
        /// </summary>
        private readonly EcSlave _slave;

        /// <summary>
        /// Null until the first read in a connected state, and until then every getter returns "0".
        /// After the first read this object is kept and its fields are overwritten in place.
        /// </summary>
        private SlaveErr _errorData;

        /// <summary>
        /// Shown as a decimal string; for example, 12 gives "12".
        /// </summary>
        public string ProcUnitErrCntr
        {
            get
            {
                if (_errorData != null)
                {
                    return _errorData.ProcUnitErrCntr.ToString();
                }
                return "0";
            }
        }

        /// <summary>
        /// Like ProcUnitErrCntr, this single value needs only the null check.
        /// </summary>
        public string PdiErrorCntr
        {
            get
            {
                if (_errorData != null)
                {
                    return _errorData.PdiErrorCntr.ToString();
                }
                return "0";
            }
        }

        /// <summary>
        /// All four entries of an array share the Length &gt;= 4 check, so an array shorter than
        /// four shows "0" for every entry, even index 0. Example: a two-byte InvalidFrameCntr makes
        /// InvalidFrameCntr0 through InvalidFrameCntr3 all read "0".
        /// </summary>
        public string InvalidFrameCntr0
        {
            get
            {
                if (_errorData != null && _errorData.InvalidFrameCntr != null && _errorData.InvalidFrameCntr.Length >= 4)
                {
                    return _errorData.InvalidFrameCntr[0].ToString();
                }
                return "0";
            }
        }

        public string LostLinkCntr0
        {
            get
            {
                if (_errorData != null && _errorData.LostLinkCntr != null && _errorData.LostLinkCntr.Length >= 4)
                {
                    return _errorData.LostLinkCntr[0].ToString();
                }
                return "0";
            }
        }

        public string FwdRxErrCntr0
        {
            get
            {
                if (_errorData != null && _errorData.FwdRxErrCntr != null && _errorData.FwdRxErrCntr.Length >= 4)
                {
                    return _errorData.FwdRxErrCntr[0].ToString();
                }
                return "0";
            }
        }

        public string RxErrCntr0
        {
            get
            {
                if (_errorData != null && _errorData.RxErrCntr != null && _errorData.RxErrCntr.Length >= 4)
                {
                    return _errorData.RxErrCntr[0].ToString();
                }
                return "0";
            }
        }

        public string InvalidFrameCntr1
        {
            get
            {
                if (_errorData != null && _errorData.InvalidFrameCntr != null && _errorData.InvalidFrameCntr.Length >= 4)
                {
                    return _errorData.InvalidFrameCntr[1].ToString();
                }
                return "0";
            }
        }

        public string LostLinkCntr1
        {
            get
            {
                if (_errorData != null && _errorData.LostLinkCntr != null && _errorData.LostLinkCntr.Length >= 4)
                {
                    return _errorData.LostLinkCntr[1].ToString();
                }
                return "0";
            }
        }

        public string FwdRxErrCntr1
        {
            get
            {
                if (_errorData != null && _errorData.FwdRxErrCntr != null && _errorData.FwdRxErrCntr.Length >= 4)
                {
                    return _errorData.FwdRxErrCntr[1].ToString();
                }
                return "0";
            }
        }

        public string RxErrCntr1
        {
            get
            {
                if (_errorData != null && _errorData.RxErrCntr != null && _errorData.RxErrCntr.Length >= 4)
                {
                    return _errorData.RxErrCntr[1].ToString();
                }
                return "0";
            }
        }

        public string InvalidFrameCntr2
        {
            get
            {
                if (_errorData != null && _errorData.InvalidFrameCntr != null && _errorData.InvalidFrameCntr.Length >= 4)
                {
                    return _errorData.InvalidFrameCntr[2].ToString();
                }
                return "0";
            }
        }

        public string LostLinkCntr2
        {
            get
            {
                if (_errorData != null && _errorData.LostLinkCntr != null && _errorData.LostLinkCntr.Length >= 4)
                {
                    return _errorData.LostLinkCntr[2].ToString();
                }
                return "0";
            }
        }

        public string FwdRxErrCntr2
        {
            get
            {
                if (_errorData != null && _errorData.FwdRxErrCntr != null && _errorData.FwdRxErrCntr.Length >= 4)
                {
                    return _errorData.FwdRxErrCntr[2].ToString();
                }
                return "0";
            }
        }

        public string RxErrCntr2
        {
            get
            {
                if (_errorData != null && _errorData.RxErrCntr != null && _errorData.RxErrCntr.Length >= 4)
                {
                    return _errorData.RxErrCntr[2].ToString();
                }
                return "0";
            }
        }

        public string InvalidFrameCntr3
        {
            get
            {
                if (_errorData != null && _errorData.InvalidFrameCntr != null && _errorData.InvalidFrameCntr.Length >= 4)
                {
                    return _errorData.InvalidFrameCntr[3].ToString();
                }
                return "0";
            }
        }

        public string LostLinkCntr3
        {
            get
            {
                if (_errorData != null && _errorData.LostLinkCntr != null && _errorData.LostLinkCntr.Length >= 4)
                {
                    return _errorData.LostLinkCntr[3].ToString();
                }
                return "0";
            }
        }

        public string FwdRxErrCntr3
        {
            get
            {
                if (_errorData != null && _errorData.FwdRxErrCntr != null && _errorData.FwdRxErrCntr.Length >= 4)
                {
                    return _errorData.FwdRxErrCntr[3].ToString();
                }
                return "0";
            }
        }

        /// <summary>
        /// Index 3 is the highest entry the length check admits; bytes past it are never shown.
        /// </summary>
        public string RxErrCntr3
        {
            get
            {
                if (_errorData != null && _errorData.RxErrCntr != null && _errorData.RxErrCntr.Length >= 4)
                {
                    return _errorData.RxErrCntr[3].ToString();
                }
                return "0";
            }
        }


        /// <summary>
        /// Clearing is always offered; whether it worked is known only from
        /// ClearSlaveErrorCounters' result.
        /// </summary>
        public bool CanClearErrorCounters { get { return true; } }


        /// <summary>
        /// Any AssertArgument call that returns true ends construction early. That leaves all three
        /// readonly fields null and skips the first Update, so the view starts with every counter
        /// at "0".
        /// </summary>
        public DiagSlaveExtendedViewModel(MainDialogViewModel mainDialogVm, DeviceViewModel deviceVm, EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(mainDialogVm != null,
                "DiagSlaveExtendedViewModel: mainDialogVm is null."))
            {
                return;
            }

            if (Logger.InternalError.AssertArgument(deviceVm != null,
                "DiagSlaveExtendedViewModel: deviceVm is null."))
            {
                return;
            }

            if (Logger.InternalError.AssertArgument(slave != null,
                "DiagSlaveExtendedViewModel: slave is null."))
            {
                return;
            }

            _mainDialogVm = mainDialogVm;
            _deviceVm = deviceVm;

            _slave = slave;

            // Reads at once so the counters are filled as soon as the view exists, provided the
            // device is already connected and scanned.
            Update();
        }

        #region Commands

        private RelayCommand _clearErrorCountersCommand;
        /// <summary>
        /// Created on first access and reused; its enabled test is CanClearErrorCounters.
        /// </summary>
        public ICommand ClearErrorCountersCommand
        {
            get
            {
                if (_clearErrorCountersCommand == null)
                {
                    _clearErrorCountersCommand = new RelayCommand(param => ClearErrorCounters(),
                                                                  param => CanClearErrorCounters);
                }
                return _clearErrorCountersCommand;
            }
        }

        #endregion // Commands

        /// <summary>
        /// Outside EConnectedAndBusScanned nothing is read, and the shown values stay as they were.
        /// </summary>
        public void Update()
        {
            if (_deviceVm.Device.State == EcMasterUnitState.EConnectedAndBusScanned)
            {
                SlaveErr errorData;
                // When the read fails, a SlaveErr with four zero bytes per array is used instead,
                // so any array that differs from zero is shown as zeros rather than keeping its
                // old values.
                if (!_slave.GetSlaveErrorInfo(out errorData))
                {
                    errorData = new SlaveErr
                    {
                        InvalidFrameCntr = new byte[4],
                        LostLinkCntr = new byte[4],
                        FwdRxErrCntr = new byte[4],
                        RxErrCntr = new byte[4]
                    };
                }

                // First read stores the object and notifies every counter, since the view may
                // already be bound to the "0" defaults.
                if (_errorData != null)
                {
                    // Single counters are compared by value and copied one at a time, so an
                    // unchanged counter raises no notification.
                    if (_errorData.ProcUnitErrCntr != errorData.ProcUnitErrCntr)
                    {
                        _errorData.ProcUnitErrCntr = errorData.ProcUnitErrCntr;
                        OnPropertyChanged("ProcUnitErrCntr");
                    }

                    if (_errorData.PdiErrorCntr != errorData.PdiErrorCntr)
                    {
                        _errorData.PdiErrorCntr = errorData.PdiErrorCntr;
                        OnPropertyChanged("PdiErrorCntr");
                    }

                    // SequenceEqual compares the arrays byte by byte. On any difference, the new
                    // array replaces the stored one and all four entry properties are notified,
                    // because each getter indexes into that array. If either array is null, the
                    // group is skipped and the stored array stays.
                    if (_errorData.InvalidFrameCntr != null &&
                        errorData.InvalidFrameCntr != null &&
                        !_errorData.InvalidFrameCntr.SequenceEqual(errorData.InvalidFrameCntr))
                    {
                        _errorData.InvalidFrameCntr = errorData.InvalidFrameCntr;
                        OnPropertyChanged("InvalidFrameCntr0");
                        OnPropertyChanged("InvalidFrameCntr1");
                        OnPropertyChanged("InvalidFrameCntr2");
                        OnPropertyChanged("InvalidFrameCntr3");
                    }

                    if (_errorData.LostLinkCntr != null &&
                        errorData.LostLinkCntr != null &&
                        !_errorData.LostLinkCntr.SequenceEqual(errorData.LostLinkCntr))
                    {
                        _errorData.LostLinkCntr = errorData.LostLinkCntr;
                        OnPropertyChanged("LostLinkCntr0");
                        OnPropertyChanged("LostLinkCntr1");
                        OnPropertyChanged("LostLinkCntr2");
                        OnPropertyChanged("LostLinkCntr3");
                    }

                    if (_errorData.FwdRxErrCntr != null &&
                        errorData.FwdRxErrCntr != null &&
                        !_errorData.FwdRxErrCntr.SequenceEqual(errorData.FwdRxErrCntr))
                    {
                        _errorData.FwdRxErrCntr = errorData.FwdRxErrCntr;
                        OnPropertyChanged("FwdRxErrCntr0");
                        OnPropertyChanged("FwdRxErrCntr1");
                        OnPropertyChanged("FwdRxErrCntr2");
                        OnPropertyChanged("FwdRxErrCntr3");
                    }

                    if (_errorData.RxErrCntr != null &&
                        errorData.RxErrCntr != null &&
                        !_errorData.RxErrCntr.SequenceEqual(errorData.RxErrCntr))
                    {
                        _errorData.RxErrCntr = errorData.RxErrCntr;
                        OnPropertyChanged("RxErrCntr0");
                        OnPropertyChanged("RxErrCntr1");
                        OnPropertyChanged("RxErrCntr2");
                        OnPropertyChanged("RxErrCntr3");
                    }
                }
                else
                {
                    _errorData = errorData;
                    OnPropertyChanged("ProcUnitErrCntr");
                    OnPropertyChanged("PdiErrorCntr");
                    OnPropertyChanged("InvalidFrameCntr0");
                    OnPropertyChanged("InvalidFrameCntr1");
                    OnPropertyChanged("InvalidFrameCntr2");
                    OnPropertyChanged("InvalidFrameCntr3");
                    OnPropertyChanged("LostLinkCntr0");
                    OnPropertyChanged("LostLinkCntr1");
                    OnPropertyChanged("LostLinkCntr2");
                    OnPropertyChanged("LostLinkCntr3");
                    OnPropertyChanged("FwdRxErrCntr0");
                    OnPropertyChanged("FwdRxErrCntr1");
                    OnPropertyChanged("FwdRxErrCntr2");
                    OnPropertyChanged("FwdRxErrCntr3");
                    OnPropertyChanged("RxErrCntr0");
                    OnPropertyChanged("RxErrCntr1");
                    OnPropertyChanged("RxErrCntr2");
                    OnPropertyChanged("RxErrCntr3");
                }
            }
        }

        /// <summary>
        /// Only the slowest cyclic notification refreshes this view, and only while it is the
        /// active view, so a hidden view does no reads.
        /// </summary>
        public override void OnGenericDeviceNotification(NotificationCode code, object data, String msg)
        {
            if (code == NotificationCode.ECyclicSlowest && _mainDialogVm.IsActiveView(this))
            {
                Update();
            }
        }

        /// <summary>
        /// On success the counters are reread so the cleared values appear at once. On failure an
        /// error is shown and the displayed counters stay as they were.
        /// </summary>
        private void ClearErrorCounters()
        {
            if (_slave.ClearSlaveErrorCounters())
            {
                Update();
            }
            else
            {
                _deviceVm.ShowMasterError(ResourceString.STRING_clearSlErrCntrFailed);
            }
        }
    }
}
