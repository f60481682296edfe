/*
 * Shows and edits settings for four numbered ports of one slave, kept in the slave's XML data
 * entries at 0x8000, 0x8010, 0x8020 and 0x8030, one entry per port with a stride of 0x10. Update
 * copies four subentries of each port entry into bindable string properties. The Add and Clear
 * commands for each port write back into the same entries, clear that port's two PDO mappings and
 * touch the shared entries at indices 1 and 2. Loading is lazy: _isRefreshPending marks that
 * Update must run at the next activation, and device notifications run it at once only when this
 * tab is the active view.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using EcEniEngine;
using EcCore;
using static EcCore.EcSlaveCfgXml;

using EcViewModel;
using EcViewModel.DialogService;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// Keeps one set of fields, properties and commands for each port, numbered 1 to 4. Every
    /// port-number parameter below is one based and maps to entry 0x8000 + (port - 1) * 0x10, so
    /// port 3 maps to 0x8020.
    /// </summary>
    public class CfgIoLinkTabViewModel : ViewModelBase
    {
        #region Fields

        private string _port1;
        private string _port2;
        private string _port3;
        private string _port4;

        private string _deviceDescription1;
        private string _deviceDescription2;
        private string _deviceDescription3;
        private string _deviceDescription4;

        private string _vendorId1;
        private string _vendorId2;
        private string _vendorId3;
        private string _vendorId4;

        private string _deviceId1;
        private string _deviceId2;
        private string _deviceId3;
        private string _deviceId4;

        /// <summary>
        /// Owner slave view model. Every read and write goes through its Slave data, and its
        /// MainDialogVm is both the parent for dialogs and the check for the active view.
        /// </summary>
        private readonly SlaveViewModel _svm;

        /// <summary>
        /// Each command field is created on the first read of the matching property and then
        /// reused. There is one Add and one Clear command per port.
        /// </summary>
        private RelayCommand _addIodd1;
        private RelayCommand _addIodd2;
        private RelayCommand _addIodd3;
        private RelayCommand _addIodd4;
        private RelayCommand _clear1;
        private RelayCommand _clear2;
        private RelayCommand _clear3;
        private RelayCommand _clear4;
        /// <summary>
        /// True, if a refresh is pending.
        /// </summary>
        private bool _isRefreshPending;
        #endregion Fields

        public CfgIoLinkTabViewModel(SlaveViewModel svm)
        {
            _svm = svm;
            // Starts pending so that the first activation fills the properties from the slave
            // data.
            _isRefreshPending = true;
        }

        #region Properties

        /// <summary>
        /// Port text for port 1, taken from subentry 3 of its entry. Like every setter below, it
        /// raises PropertyChanged only when the new string differs, so repeated Update calls with
        /// unchanged data send no notifications.
        /// </summary>
        public string Port1
        {
            get { return _port1; }
            set
            {
                if (_port1 != value)
                {
                    _port1 = value;
                    OnPropertyChanged("Port1");
                }
            }
        }

        public string Port2
        {
            get { return _port2; }
            set
            {
                if (_port2 != value)
                {
                    _port2 = value;
                    OnPropertyChanged("Port2");
                }
            }
        }

        public string Port3
        {
            get { return _port3; }
            set
            {
                if (_port3 != value)
                {
                    _port3 = value;
                    OnPropertyChanged("Port3");
                }
            }
        }

        public string Port4
        {
            get { return _port4; }
            set
            {
                if (_port4 != value)
                {
                    _port4 = value;
                    OnPropertyChanged("Port4");
                }
            }
        }
        #endregion Properties

        #region IODD Tab Properties

        /// <summary>
        /// Description shown for port 1, read from subentry 5. SetIoddPath stores the chosen file's
        /// name there, so after a reload this shows that file name.
        /// </summary>
        public string DeviceDescription1
        {
            get { return _deviceDescription1; }
            set
            {
                if (_deviceDescription1 != value)
                {
                    _deviceDescription1 = value;
                    OnPropertyChanged("DeviceDescription1");
                }
            }
        }
        public string DeviceDescription2
        {
            get { return _deviceDescription2; }
            set
            {
                if (_deviceDescription2 != value)
                {
                    _deviceDescription2 = value;
                    OnPropertyChanged("DeviceDescription2");
                }
            }
        }
        public string DeviceDescription3
        {
            get { return _deviceDescription3; }
            set
            {
                if (_deviceDescription3 != value)
                {
                    _deviceDescription3 = value;
                    OnPropertyChanged("DeviceDescription3");
                }
            }
        }
        public string DeviceDescription4
        {
            get { return _deviceDescription4; }
            set
            {
                if (_deviceDescription4 != value)
                {
                    _deviceDescription4 = value;
                    OnPropertyChanged("DeviceDescription4");
                }
            }
        }

        /// <summary>
        /// Vendor id text for port 1, read from subentry 2 as a string. ClearIoddPath writes 0
        /// there.
        /// </summary>
        public string VendorId1
        {
            get { return _vendorId1; }
            set
            {
                if (_vendorId1 != value)
                {
                    _vendorId1 = value;
                    OnPropertyChanged("VendorId1");
                }
            }
        }
        public string VendorId2
        {
            get { return _vendorId2; }
            set
            {
                if (_vendorId2 != value)
                {
                    _vendorId2 = value;
                    OnPropertyChanged("VendorId2");
                }
            }
        }
        public string VendorId3
        {
            get { return _vendorId3; }
            set
            {
                if (_vendorId3 != value)
                {
                    _vendorId3 = value;
                    OnPropertyChanged("VendorId3");
                }
            }
        }
        public string VendorId4
        {
            get { return _vendorId4; }
            set
            {
                if (_vendorId4 != value)
                {
                    _vendorId4 = value;
                    OnPropertyChanged("VendorId4");
                }
            }
        }

        /// <summary>
        /// Device id text for port 1, read from subentry 1. ClearIoddPath writes 0 there.
        /// </summary>
        public string DeviceId1
        {
            get { return _deviceId1; }
            set
            {
                if (_deviceId1 != value)
                {
                    _deviceId1 = value;
                    OnPropertyChanged("DeviceId1");
                }
            }
        }
        public string DeviceId2
        {
            get { return _deviceId2; }
            set
            {
                if (_deviceId2 != value)
                {
                    _deviceId2 = value;
                    OnPropertyChanged("DeviceId2");
                }
            }
        }
        public string DeviceId3
        {
            get { return _deviceId3; }
            set
            {
                if (_deviceId3 != value)
                {
                    _deviceId3 = value;
                    OnPropertyChanged("DeviceId3");
                }
            }
        }
        public string DeviceId4
        {
            get { return _deviceId4; }
            set
            {
                if (_deviceId4 != value)
                {
                    _deviceId4 = value;
                    OnPropertyChanged("DeviceId4");
                }
            }
        }
        /// <summary>
        /// Returns null when first read while IsDisposing is set. Once created, the cached command
        /// is returned even during disposal. Each command ignores its parameter and passes its own
        /// fixed port number.
        /// </summary>
        public ICommand AddIoddCommand1
        {
            get
            {
                if (_addIodd1 == null && !IsDisposing)
                {
                    _addIodd1 = new RelayCommand(param =>
                    {
                        AddIodd(1);
                    });
                }
                return _addIodd1;
            }
        }
        public ICommand AddIoddCommand2
        {
            get
            {
                if (_addIodd2 == null && !IsDisposing)
                {
                    _addIodd2 = new RelayCommand(param =>
                    {
                        AddIodd(2);
                    });
                }
                return _addIodd2;
            }
        }
        public ICommand AddIoddCommand3
        {
            get
            {
                if (_addIodd3 == null && !IsDisposing)
                {
                    _addIodd3 = new RelayCommand(param =>
                    {
                        AddIodd(3);
                    });
                }
                return _addIodd3;
            }
        }
        public ICommand AddIoddCommand4
        {
            get
            {
                if (_addIodd4 == null && !IsDisposing)
                {
                    _addIodd4 = new RelayCommand(param =>
                    {
                        AddIodd(4);
                    });
                }
                return _addIodd4;
            }
        }
        /// <summary>
        /// Clear command for port 1, built and cached the same way as the Add commands.
        /// </summary>
        public ICommand ClearCommand1
        {
            get
            {
                if (_clear1 == null && !IsDisposing)
                {
                    _clear1 = new RelayCommand(param =>
                    {
                        ClearPort(1);
                    });
                }
                return _clear1;
            }
        }
        public ICommand ClearCommand2
        {
            get
            {
                if (_clear2 == null && !IsDisposing)
                {
                    _clear2 = new RelayCommand(param =>
                    {
                        ClearPort(2);
                    });
                }
                return _clear2;
            }
        }
        public ICommand ClearCommand3
        {
            get
            {
                if (_clear3 == null && !IsDisposing)
                {
                    _clear3 = new RelayCommand(param =>
                    {
                        ClearPort(3);
                    });
                }
                return _clear3;
            }
        }
        public ICommand ClearCommand4
        {
            get
            {
                if (_clear4 == null && !IsDisposing)
                {
                    _clear4 = new RelayCommand(param =>
                    {
                        ClearPort(4);
                    });
                }
                return _clear4;
            }
        }

        /// <summary>
        /// Lets the user pick a description file for the one based port and, only if it passes
        /// the type check, clears that port's mappings and stores the file.
        /// </summary>
        public void AddIodd(int portNr)
        {
            IOpenFileDialog dlg = new OpenFileDialogViewModel();
            // An empty name makes the dialog open with no preselected file.
            dlg.FileName = "";
            dlg.Title = LangMan[EnumLng.LNG._IODD_CONFIG_FILE].Text;
            dlg.Filter = LangMan[EnumLng.LNG._IODD_FILE_FILTER].Text;
            dlg.Multiselect = false;

            var dlgVm = EcViewModel.DialogService.ServiceLocator.Resolve<IDialogService>();
            // Continues only when the dialog reports success and a file name was set. A cancelled
            // dialog changes nothing.
            if (dlgVm.ShowOpenFileDialog(_svm.MainDialogVm, dlg) && dlg.FileName != null)
            {
                var xmlPath = dlg.FileName;

                // check file type
                if (!EcEniSlaveXml.IsIoddFile(xmlPath))
                {
                    // A rejected file shows an error box and returns before any PDO or entry is
                    // written.
                    dlgVm.ShowMessageBox(_svm.MainDialogVm, LangMan[EnumLng.LNG._WRONG_IODD_FILE].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Mappings are cleared only once the file is accepted, so a wrong file leaves the
                // port as it was.
                ClearPdoEntries(portNr);
                // The entry is written only after the PDOs are cleared, the same order that
                // ClearPort uses.
                SetIoddPath(portNr, xmlPath);
            }
        }
        /// <summary>
        /// Clears the port without any dialog or check: first its PDO mappings, then its entry and
        /// the shared index 1 and 2 entries. Update is not called here, so the bound properties
        /// change only when Update next runs.
        /// </summary>
        public void ClearPort(int portNr)
        {
            ClearPdoEntries(portNr);
            ClearIoddPath(portNr);
        }

        /// <summary>
        /// Called when the tab is shown. It runs Update only if a refresh is pending, so switching
        /// back to an unchanged tab does not reread the data.
        /// </summary>
        public override void OnActivation()
        {
            OnActivationInternal();
        }
        public override void OnRefresh()
        {
            // Sets the flag so that the following call reloads even when nothing was marked
            // pending.
            _isRefreshPending = true;
            OnActivationInternal();
        }

        private void OnActivationInternal()
        {
            if (_isRefreshPending)
            {
                // The flag is cleared before Update runs, so a later activation does not run
                // Update again unless something sets the flag anew.
                _isRefreshPending = false;
                Update();
            }
        }

        public override void OnGenericDeviceNotification(EcCore.NotificationCode code, object data, string msg)
        {
            // Only a slave replacement or a settings tab change is handled. All other codes are
            // ignored.
            switch (code)
            {
                case NotificationCode.EOnSlaveReplaced:
                case NotificationCode.EOnSettingsTabChanged:
                    {
                        // Reloads at once only when the owner and its dialog exist and this tab is
                        // the active view. Otherwise the reload waits for the next activation
                        // through the pending flag.
                        if (_svm != null && _svm.MainDialogVm != null && _svm.MainDialogVm.IsActiveView(this))
                        {
                            Update();
                        }
                        else
                        {
                            _isRefreshPending = true;
                        }
                    }
                    break;
            }
        }

        private void ClearIoddPath(int port)
        {
            // Port 1 gives index 0x8000 and port 4 gives 0x8030. If the entry is absent, nothing
            // in it is reset, but the shared entries below are still written.
            var entry = _svm.Slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 0x8000 + (port - 1) * 0x10);
            if (entry != null)
            {                
                // Resets all six subentries, strings to empty and numbers to 0, including the
                // reference port in subentry 4.
                _svm.Slave.XmlSlaveData.Write(entry.SubEntries[0], "", false); // data
                _svm.Slave.XmlSlaveData.Write(entry.SubEntries[1], 0, false); // device id
                _svm.Slave.XmlSlaveData.Write(entry.SubEntries[2], 0, false); // vendor id
                _svm.Slave.XmlSlaveData.Write(entry.SubEntries[3], "", false); // port
                _svm.Slave.XmlSlaveData.Write(entry.SubEntries[4], 0, false); // reference port
                _svm.Slave.XmlSlaveData.Write(entry.SubEntries[5], "", false); // device description
            }
            var mode_global_entry = _svm.Slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 2);
            if (mode_global_entry != null)
            {
                // The shared index 2 entry receives the number of the port just changed, here the
                // cleared one.
                _svm.Slave.XmlSlaveData.Write(mode_global_entry.SubEntries[0], port, false); // Port Nr
            }
            var disable_entry = _svm.Slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 1);
            if (disable_entry != null)
            {
                // Only a value that reads exactly "0" is changed to 1. Any other value is left as
                // it is.
                if (disable_entry.SubEntries[0].ValueAsString == "0")
                {
                    _svm.Slave.XmlSlaveData.Write(disable_entry.SubEntries[0], 1, false); // Reset device
                }
            }

        }

        private void SetIoddPath(int port, string xmlPath)
        {
            // Uses the same index rule as ClearIoddPath, so port 2 gives 0x8010.
            var entry = _svm.Slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 0x8000 + (port-1) * 0x10);
            if (entry != null)
            {
                var fileName = Path.GetFileName(xmlPath);           // filename
                // Reads the whole file into memory and converts its bytes into one string for
                // subentry 0. A file that cannot be read throws here, before anything is written.
                var data = EcTypeConverter.ConvertByteArrayToString(File.ReadAllBytes(xmlPath)); // file data

                // Only subentries 0, 4 and 5 are written. Port text, device id and vendor id keep
                // their current values.
                _svm.Slave.XmlSlaveData.Write(entry.SubEntries[0], data, false);     // data
                _svm.Slave.XmlSlaveData.Write(entry.SubEntries[4], port, false);     // reference port (port is one based)
                _svm.Slave.XmlSlaveData.Write(entry.SubEntries[5], fileName, false); // filename
            }
            // Performs the same shared-entry steps as ClearIoddPath: index 2 gets the port number,
            // and a "0" at index 1 becomes 1.
            var mode_global_entry = _svm.Slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 2);
            if (mode_global_entry != null)
            {
                _svm.Slave.XmlSlaveData.Write(mode_global_entry.SubEntries[0], port, false); // Port Nr (port is one based)
            }
            var disable_entry = _svm.Slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 1);
            if (disable_entry != null)
            {
                if (disable_entry.SubEntries[0].ValueAsString == "0")
                {
                    _svm.Slave.XmlSlaveData.Write(disable_entry.SubEntries[0], 1, false); // Reset device
                }
            }
        }
        public void Update()
        {
            // Reads the four port entries at fixed indices. For each entry, subentry 3 feeds Port,
            // 5 feeds DeviceDescription, 1 feeds DeviceId and 2 feeds VendorId. An absent entry
            // leaves that port's properties at their previous values rather than clearing them.
            var entry = _svm.Slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 0x8000);
            if (entry != null)
            {
                Port1 = entry.SubEntries[3].ValueAsString;
                DeviceDescription1 = entry.SubEntries[5].ValueAsString;
                DeviceId1 = entry.SubEntries[1].ValueAsString;
                VendorId1 = entry.SubEntries[2].ValueAsString;
            }

            // Port 2 entry, 0x10 above the port 1 entry. Ports 3 and 4 follow with the same step.
            entry = _svm.Slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 0x8010);
            if (entry != null)
            {
                Port2 = entry.SubEntries[3].ValueAsString;
                DeviceDescription2 = entry.SubEntries[5].ValueAsString;
                DeviceId2 = entry.SubEntries[1].ValueAsString;
                VendorId2 = entry.SubEntries[2].ValueAsString;
            }

            entry = _svm.Slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 0x8020);
            if (entry != null)
            {
                Port3 = entry.SubEntries[3].ValueAsString;
                DeviceDescription3 = entry.SubEntries[5].ValueAsString;
                DeviceId3 = entry.SubEntries[1].ValueAsString;
                VendorId3 = entry.SubEntries[2].ValueAsString;
            }

            entry = _svm.Slave.XmlSlaveData.Entries.FirstOrDefault(e => e.Index == 0x8030);
            if (entry != null)
            {
                Port4 = entry.SubEntries[3].ValueAsString;
                DeviceDescription4 = entry.SubEntries[5].ValueAsString;
                DeviceId4 = entry.SubEntries[1].ValueAsString;
                VendorId4 = entry.SubEntries[2].ValueAsString;
            }
        }

        public void ClearPdoEntries(int portNr)
        {
            // The input mapping index is 0x1A00 + (portNr - 1) and the output index is 0x1600 +
            // (portNr - 1), so port 4 gives 0x1A03 and 0x1603. An absent PDO is skipped.
            var pdoIn = _svm.Slave.PdosData.Pdos.FirstOrDefault(p => p.Index == 0x1A00 + (portNr-1));
            if (pdoIn != null)
            {
                // Copies the entries to a new list and empties it, so an empty entry list is
                // written back for this PDO.
                var lstEntries = pdoIn.PdoEntries.ToList();
                lstEntries.Clear();
                _svm.Slave.PdosData.Write(pdoIn, null, lstEntries, false);
            }
            // The output side is handled the same way as the input side.
            var pdoOut = _svm.Slave.PdosData.Pdos.FirstOrDefault(p => p.Index == 0x1600 + (portNr-1));
            if (pdoOut != null)
            {
                var lstEntries = pdoOut.PdoEntries.ToList();
                lstEntries.Clear();
                _svm.Slave.PdosData.Write(pdoOut, null, lstEntries, false);
            }
        }
       
    }

    #endregion IODD Tab Properties
}
