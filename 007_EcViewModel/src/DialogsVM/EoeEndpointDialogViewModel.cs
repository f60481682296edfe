/*
 * Backs a dialog that checks whether an endpoint component is installed and lets the user bind it
 * to a network adapter. The Installed flag drives the commands: OK is available only when
 * installed, Download only when not, and Status picks one of two localized texts from the same
 * flag. Choosing an adapter updates the IPv4 list that IpAddress shows. The caller reads
 * DialogResult after the dialog closes, and only the OK path changes it from its cancel default.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Input;
using EcCore;
using EcViewModel.ItemVM;


namespace EcViewModel.DialogsVM
{
    public class EoeEndpointDialogViewModel : ViewModelBase
    {
        #region Private Properties

        private ICommand _okCommand;
        private ICommand _cancelCommand;
        private ICommand _downloadCommand;
        private bool _installed;
        private bool _useEoeEndpoint;
        private CfgMasterGeneralViewModel.NetworkAdapterProperties _assignedNetworkAdapter;

        #endregion

        #region Constructors

        public EoeEndpointDialogViewModel()
        {
            // Starts as cancel so that closing through Cancel or the window frame reports cancel;
            // only Ok overwrites it.
            DialogResult = DialogService.DialogResult.ECancel;                        
        }

        #endregion

        #region Commands

        public ICommand OkCommand
        {
            // Commands are created lazily on first read and then reused, so bindings keep the same
            // instance.
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Ok(), param => CanOk)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Cancel(), param => CanClose)); }
        }

        public ICommand DownloadCommand
        {
            get { return _downloadCommand ?? (_downloadCommand = new RelayCommand(param => Download(), param => CanDownload)); }
        }

        #endregion

        #region Methods

        protected override void OnDispose()
        {
            base.OnDispose();
            _cancelCommand = null;
        }

        private void Ok()
        {
            DialogResult = DialogService.DialogResult.EOk;
            OnRequestClose();
        }

        private void Cancel()
        {            
            OnRequestClose();
        }

        private void Download()
        {
            // Hands a fixed web page to the shell so the default browser can open it; nothing in
            // this view model waits for or checks the download.
            Process.Start("http://openvpn.net/index.php/download/community-downloads.html");            
        }
        #endregion  

        #region Public Properties

        public DialogService.DialogResult DialogResult { get; private set; }

	    public bool CanOk
        {
            get
            {
                return Installed;
            }
        }

        public bool CanDownload
        {
            get
            {
                return !Installed;
            }
        }

        public bool Installed
        {
            get
            {
                return _installed;
            }
            set
            {
                // Raises PropertyChanged only on a real change, so setting the same value twice
                // notifies once.
                if(_installed != value)
                {
                    _installed = value;
                    OnPropertyChanged("Installed");
                }
            }
        }

        public string Status
        {
            get
            {
                // Text index 953 is shown while not installed, and 952 once installed.
                return !Installed ? LangMan[953].Text : LangMan[952].Text;
            }
        }

        public bool UseEoeEndpoint {
            get
            {
                return _useEoeEndpoint;
            }
            set
            {
                if (_useEoeEndpoint != value)
                {
                    _useEoeEndpoint = value;
                    OnPropertyChanged("UseEoeEndpoint");
                }
            }
        }

        public string IpAddress
        {
            get
            {
                // No adapter or no IP properties gives an empty string rather than null, so a
                // bound text field just shows blank.
                if (AssignedNetworkAdapter == null) return "";
                var ipProperties = AssignedNetworkAdapter.NetworkAdapter.GetIPProperties();
                if (ipProperties == null) return "";
                var ipString = "";
                foreach (var currAddr in ipProperties.UnicastAddresses)
                {
                    // Only IPv4 addresses are kept; IPv6 entries are skipped.
                    if (currAddr.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                    if (ipString.Length > 0)
                    {
                        ipString += ", ";
                    }
                    ipString += currAddr.Address;
                }
                return ipString;
            }
        }

        public EcViewModel.ItemVM.CfgMasterGeneralViewModel.NetworkAdapterProperties AssignedNetworkAdapter
        {
            get { return _assignedNetworkAdapter; }
            set
            {
                if (_assignedNetworkAdapter != value)
                {
                    _assignedNetworkAdapter = value;
                    // IpAddress is computed from the adapter and has no field of its own, so it is
                    // announced here for the view to re-read it.
                    OnPropertyChanged("IpAddress");
                    OnPropertyChanged("AssignedNetworkAdapter");
                }
            }
        }                

        /// <summary>
        /// Candidate adapters for the selection, filled by the caller.
        /// </summary>
        public List<CfgMasterGeneralViewModel.NetworkAdapterProperties> NetworkAdapters { get; set; }

        #endregion
    }
}
