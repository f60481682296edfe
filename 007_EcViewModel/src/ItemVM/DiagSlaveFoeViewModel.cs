/*
 * Backs the FoE page of a slave: the user picks a local file to send to the slave or a local
 * target to receive one, along with the remote file name, password, timeout and, for upload, a
 * size limit. The browse commands fill the local path and propose its file name as the remote
 * name. Download and upload commands are enabled only with a local path set and the slave's
 * GeneralDiag view reporting a state other than INIT. Each transfer runs inside a progress dialog,
 * uses the request-based slave call when IsFoeReqSupported is true and the plain call otherwise,
 * and shows a master error when the call returns false.
 */
using System.IO;
using System.Windows.Input;
using EcCore;
using EcResources;
using Logger = EcResources.Logger;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    public class DiagSlaveFoeViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the slave, the dialog owner, the device view model and the GeneralDiag view
        /// model used for the state check.
        /// </summary>
        private readonly SlaveViewModel _slaveVm;
        private RelayCommand _foeDownloadCommand;
        private RelayCommand _foeUploadCommand;
        private RelayCommand _browseOpenCommand;
        private RelayCommand _browseSaveCommand;
        /// <summary>
        /// Down fields feed the download (local file sent to the slave); Up fields feed the upload
        /// (slave file saved to the local path).
        /// </summary>
        private string _localFileNameDown;
        private string _localFileNameUp;
        private string _foeFileNameDown;
        private string _foeFileNameUp;
        private uint _foePasswordDown;
        private uint _foePasswordUp;
        /// <summary>
        /// Timeouts are multiplied by 1000 before each slave call; the default 60 is passed as
        /// 60000.
        /// </summary>
        private int _foeTimeoutDown;
        private int _foeTimeoutUp;
        /// <summary>
        /// Multiplied by 1024 for the upload size limit; the default 3000 is passed as 3072000.
        /// </summary>
        private int _foeMaxFileSize;



        public string LocalFileNameDown
        {
            get { return _localFileNameDown; }
            set
            {
                if (_localFileNameDown != value)
                {
                    _localFileNameDown = value; 
                    OnPropertyChanged("LocalFileNameDown");
                }
            }
        }

        public string LocalFileNameUp
        {
            get { return _localFileNameUp; }
            set
            {
                if (_localFileNameUp != value)
                {
                    _localFileNameUp = value; 
                    OnPropertyChanged("LocalFileNameUp");
                }
            }
        }

        public string FoeFileNameDown
        {
            get { return _foeFileNameDown; }
            set
            {
                if (_foeFileNameDown != value)
                {
                    _foeFileNameDown = value; 
                    OnPropertyChanged("FoeFileNameDown");
                }
            }
        }

        public string FoeFileNameUp
        {
            get { return _foeFileNameUp; }
            set
            {
                if (_foeFileNameUp != value)
                {
                    _foeFileNameUp = value; 
                    OnPropertyChanged("FoeFileNameUp");
                }
            }
        }

        public uint FoePasswordDown
        {
            get { return _foePasswordDown; }
            set
            {
                if (_foePasswordDown != value)
                {
                    _foePasswordDown = value; 
                    OnPropertyChanged("FoePasswordDown");
                }
            }
        }

        public uint FoePasswordUp
        {
            get { return _foePasswordUp; }
            set
            {
                if (_foePasswordUp != value)
                {
                    _foePasswordUp = value; 
                    OnPropertyChanged("FoePasswordUp");
                }
            }
        }

        public int FoeTimeoutDown
        {
            get { return _foeTimeoutDown; }
            set
            {
                if (_foeTimeoutDown != value)
                {
                    _foeTimeoutDown = value;
                    OnPropertyChanged("FoeTimeoutDown");
                }
            }
        }

        public int FoeTimeoutUp
        {
            get { return _foeTimeoutUp; }
            set
            {
                if (_foeTimeoutUp != value)
                {
                    _foeTimeoutUp = value;
                    OnPropertyChanged("FoeTimeoutUp");
                }
            }
        }

        public int FoeMaxFileSize
        {
            get { return _foeMaxFileSize; }
            set
            {
                if (_foeMaxFileSize != value)
                {
                    _foeMaxFileSize = value;
                    OnPropertyChanged("FoeMaxFileSize");
                }
            }
        }

        /// <summary>
        /// The GeneralDiag entry is looked up and cast on every evaluation, so it must exist in
        /// _slaveVm.ViewModels and be a DiagGeneralViewModel; the command stays disabled with no
        /// local file or while that view reports INIT.
        /// </summary>
        private bool CanFoeDownload {
            get
            {
                if (string.IsNullOrEmpty(LocalFileNameDown))
                {
                    return false;
                }

                var stateVm = (DiagGeneralViewModel)_slaveVm.ViewModels["GeneralDiag"];
                if (stateVm.CurrentStateAsEnum == EcEtherCatState.EInit)
                {
                    return false;
                }

                return true;
            } 
        }

        /// <summary>
        /// Same check as CanFoeDownload, applied to the upload path.
        /// </summary>
        private bool CanFoeUpload {
            get
            {
                if (string.IsNullOrEmpty(LocalFileNameUp))
                {
                    return false;
                }

                var stateVm = (DiagGeneralViewModel)_slaveVm.ViewModels["GeneralDiag"];
                if (stateVm.CurrentStateAsEnum == EcEtherCatState.EInit)
                {
                    return false;
                }

                return true;
            } 
        }

        private bool CanBrowse { get { return true; } }

        public DiagSlaveFoeViewModel(SlaveViewModel slaveVm)
        {
            // When AssertArgument returns true, the constructor stops before storing slaveVm or
            // setting any of the defaults below.
            if (Logger.InternalError.AssertArgument(slaveVm != null, "DiagSlaveFoeViewModel: slaveVm is null."))
            {
                return;
            }

            _slaveVm = slaveVm;
            // Defaults: empty remote names, 60 for both timeouts and 3000 for the size limit; both
            // passwords stay 0.
            FoeFileNameDown = "";
            FoeFileNameUp = "";
            FoeTimeoutDown = 60;
            FoeTimeoutUp = 60;
            FoeMaxFileSize = 3000;
        }

        #region Commands

        /// <summary>
        /// Each command is created on first access, reused afterwards, and pairs its action with
        /// the matching Can* property.
        /// </summary>
        public ICommand FoeDownloadCommand
        {
            get
            {
                return _foeDownloadCommand ?? (_foeDownloadCommand = new RelayCommand(param => FoeDownload(), param => CanFoeDownload));
            }
        }
        public ICommand FoeUploadCommand
        {
            get
            {
                return _foeUploadCommand ?? (_foeUploadCommand = new RelayCommand(param => FoeUpload(), param => CanFoeUpload));
            }
        }

        public ICommand BrowseOpenCommand
        {
            get
            {
                return _browseOpenCommand ?? (_browseOpenCommand = new RelayCommand(param => BrowseOpen(), param => CanBrowse));
            }
        }

        public ICommand BrowseSaveCommand
        {
            get
            {
                return _browseSaveCommand ?? (_browseSaveCommand = new RelayCommand(param => BrowseSave(), param => CanBrowse));
            }
        }
        #endregion


        private void BrowseOpen()
        {
            IOpenFileDialog dialog = new OpenFileDialogViewModel();
            dialog.FileName = "";
            dialog.Filter = LangMan[6114].Text;
            dialog.Title = LangMan[6113].Text;

            // The chosen path becomes LocalFileNameDown and its last segment the proposed remote
            // name, e.g. C:\fw\app.bin gives app.bin; cancelling leaves both fields unchanged.
            if (ServiceLocator.Resolve<IDialogService>().ShowOpenFileDialog(_slaveVm.MainDialogVm, dialog))
            {
                LocalFileNameDown = dialog.FileName;
                FoeFileNameDown = System.IO.Path.GetFileName(LocalFileNameDown);
            }
        }

        private void FoeDownload()
        {
            // res starts false and is set only inside the progress action, so anything short of a
            // true return from the slave call ends in ShowMasterError.
            var res = false;
            if(_slaveVm.Slave.IsFoeReqSupported())
            {
                // The request-based download is used when the slave supports it; only this variant
                // passes true as the extra argument to Show.
                ProgressDialogViewModelHelper.Show(_slaveVm.MainDialogVm, LangMan[6116].Text,
                                                       () =>
                {
                    res = _slaveVm.Slave.FoeDownloadReq(LocalFileNameDown, FoeFileNameDown,
                        FoePasswordDown, (uint)(_foeTimeoutDown * 1000));
                }, true);
            }
            else
            {
                ProgressDialogViewModelHelper.Show(_slaveVm.MainDialogVm, LangMan[6116].Text,
                    () =>
                    {
                        res = _slaveVm.Slave.FoeDownload(LocalFileNameDown, FoeFileNameDown,
                            FoePasswordDown, (uint)(_foeTimeoutDown * 1000));
                    });
            }

            if (!res)
            {
                _slaveVm.DeviceVm.ShowMasterError(6118);
            }
        }

        private void BrowseSave()
        {
            // Mirrors BrowseOpen with a save dialog and fills the upload fields instead.
            ISaveFileDialog dialog = new SaveFileDialogViewModel();
            dialog.FileName = "";
            dialog.Filter = LangMan[6114].Text;
            dialog.Title = LangMan[6110].Text;

            if (ServiceLocator.Resolve<IDialogService>().ShowSaveFileDialog(_slaveVm.MainDialogVm, dialog))
            {
                LocalFileNameUp = dialog.FileName;
                FoeFileNameUp = System.IO.Path.GetFileName(LocalFileNameUp);
            }
        }

        private void FoeUpload()
        {
            // Same structure as FoeDownload; both upload calls also take the size limit,
            // FoeMaxFileSize times 1024, placed before the password.
            var res = false;
            if (_slaveVm.Slave.IsFoeReqSupported())
            {
                ProgressDialogViewModelHelper.Show(_slaveVm.MainDialogVm, LangMan[6115].Text,
                                                       () =>
                {
                    res = _slaveVm.Slave.FoeUploadReq(LocalFileNameUp, FoeFileNameUp,
                        (uint)(_foeMaxFileSize * 1024), FoePasswordUp, (uint)(_foeTimeoutUp * 1000));
                }, true);
            }
            else
            {
                ProgressDialogViewModelHelper.Show(_slaveVm.MainDialogVm, LangMan[6115].Text,
                                                    () =>
                {
                    res = _slaveVm.Slave.FoeUpload(LocalFileNameUp, FoeFileNameUp,
                        (uint)(_foeMaxFileSize * 1024), FoePasswordUp, (uint)(_foeTimeoutUp * 1000));
                });
            }

            if (!res)
            {
                // Upload failures report a different master error code than download failures.
                _slaveVm.DeviceVm.ShowMasterError(6117);
            }
        }

    }
}
