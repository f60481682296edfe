using System;
using System.Net;
using EcCore;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for the EoE tab of a slave: the IP settings, written through the slave's
    /// EoE data.
    /// </summary>
    public class EoeViewModel : ViewModelBase
    {
        public EoeViewModel(MainDialogViewModel mainDialogVm, EcSlave slave)
        {
            MainDialogVm = mainDialogVm;
            Slave = slave;
        }

        public MainDialogViewModel MainDialogVm { get; private set; }

        public EcSlave Slave { get; private set; }

        private EcSlaveCfgEoe.EoeSettings Settings
        {
            get { return Slave.EoeData.Settings; }
        }

        /// <summary>
        /// An assigned IP is handed to the slave by the IP parameter request at PreOp -> SafeOp.
        /// </summary>
        public bool IpAddressAssigned
        {
            get { return Settings.IpAddressAssigned; }
            set
            {
                if (value == Settings.IpAddressAssigned) return;
                Settings.IpAddressAssigned = value;
                Settings.EoESetIpRequest = value;
                Slave.EoeData.Write();
                OnPropertyChanged("IpAddressAssigned");
            }
        }

        public string IpAddress
        {
            get { return Settings.IpAddress; }
            set { SetAddress(value, s => s.IpAddress = value, "IpAddress"); }
        }

        public string SubnetMask
        {
            get { return Settings.SubnetMask; }
            set { SetAddress(value, s => s.SubnetMask = value, "SubnetMask"); }
        }

        public string DefaultGateway
        {
            get { return Settings.DefaultGateway; }
            set { SetAddress(value, s => s.DefaultGateway = value, "DefaultGateway"); }
        }

        public string DnsServerIpAddress
        {
            get { return Settings.DnsServerIpAddress; }
            set { SetAddress(value, s => s.DnsServerIpAddress = value, "DnsServerIpAddress"); }
        }

        public string DnsName
        {
            get { return Settings.DnsName; }
            set
            {
                if (value == Settings.DnsName) return;
                Settings.DnsName = value;
                Slave.EoeData.Write();
                OnPropertyChanged("DnsName");
            }
        }

        /// <summary>
        /// The EoE data parses the address when it is written: a text that is no address throws
        /// FormatException before anything is changed (the view's binding shows it).
        /// </summary>
        private void SetAddress(string value, Action<EcSlaveCfgEoe.EoeSettings> set, string propertyName)
        {
            if (!string.IsNullOrEmpty(value))
                IPAddress.Parse(value);
            set(Settings);
            Slave.EoeData.Write();
            OnPropertyChanged(propertyName);
        }
    }
}
