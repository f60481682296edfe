namespace EcViewModel
{
    /// <summary>
    /// Tab of the device properties: the IP address the configurator uses to reach the master,
    /// chosen from the PG/OP interface, the EtherCAT master system or a custom address. The
    /// three choices exclude each other.
    /// </summary>
    public class DevicePropertiesTabViewModel : ViewModelBase
    {
        private string _pgOpEthernetIpAddress, _ecMastersystemIpAddress, _customIpAddress;
        private bool _isPgOpSelected, _isEcMasterSystemSelected, _isCustomIpAddressSelected;

        public string PgOpEthernetIpAddress
        {
            get { return _pgOpEthernetIpAddress; }
            set { _pgOpEthernetIpAddress = value; OnPropertyChanged("PgOpEthernetIpAddress"); }
        }

        public string EcMastersystemIpAddress
        {
            get { return _ecMastersystemIpAddress; }
            set { _ecMastersystemIpAddress = value; OnPropertyChanged("EcMastersystemIpAddress"); }
        }

        public string CustomIpAddress
        {
            get { return _customIpAddress; }
            set { _customIpAddress = value; OnPropertyChanged("CustomIpAddress"); }
        }

        public bool IsPgOpSelected
        {
            get { return _isPgOpSelected; }
            set { Select(value, false, false); }
        }

        public bool IsEcMasterSystemSelected
        {
            get { return _isEcMasterSystemSelected; }
            set { Select(false, value, false); }
        }

        public bool IsCustomIpAddressSelected
        {
            get { return _isCustomIpAddressSelected; }
            set { Select(false, false, value); }
        }

        /// <summary>
        /// The address of the chosen interface; null while none is chosen.
        /// </summary>
        public string SelectedIpAddress
        {
            get
            {
                if (_isPgOpSelected) return _pgOpEthernetIpAddress;
                if (_isEcMasterSystemSelected) return _ecMastersystemIpAddress;
                return _isCustomIpAddressSelected ? _customIpAddress : null;
            }
        }

        private void Select(bool pgOp, bool masterSystem, bool custom)
        {
            _isPgOpSelected = pgOp;
            _isEcMasterSystemSelected = masterSystem;
            _isCustomIpAddressSelected = custom;
            OnPropertyChanged("IsPgOpSelected");
            OnPropertyChanged("IsEcMasterSystemSelected");
            OnPropertyChanged("IsCustomIpAddressSelected");
            OnPropertyChanged("SelectedIpAddress");
        }
    }
}
