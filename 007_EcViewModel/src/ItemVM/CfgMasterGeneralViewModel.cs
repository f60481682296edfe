/*
 * Backs the general settings page of one master device: it exposes the device name, cycle time,
 * ENI and capture files, the network adapter choice and the connect state for binding, and writes
 * edits into the device's settings data. Three toggle commands switch the stored master mode
 * between EOffline and ELocal, ERemote or ECaptureFile. The mode setter saves each change and
 * raises the enablement properties that depend on the mode. The adapter list is rebuilt at
 * construction, when the local and remote flags both end up false, and on system network address
 * changes, which are handed to the device icon's dispatcher. A refresh requested while another
 * view is shown is deferred until this view is activated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using EcCore;
using EcViewModel.DialogService;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM {

    public class CfgMasterGeneralViewModel : ViewModelBase {
        /// <summary>
        /// Welcome-page step for this device; CheckWelcomePageMode acts only on
        /// EOfflineConfiguration, EScanBus and ESwitchToDiagMode, and other values simply stay
        /// stored.
        /// </summary>
        public enum EWelcomePageMode {
            EOff,
            EOfflineConfiguration,
            EOnlineConfiguration,
            ERemoteConfiguration,
            ERemoteDiagnosis,
            EOfflineDiagnosis,
            EScanBus,
            ESwitchToDiagMode
        }

        private readonly MainDialogViewModel _mainDialogVm;
        private readonly DeviceViewModel _deviceVm;
        private readonly EcGuiDevice _device;

        /// <summary>
        /// Set when a refresh is asked for while this view is not active, and at construction;
        /// OnActivation clears it and runs Update once.
        /// </summary>
        private bool _isRefreshPending;

        private RelayCommand _localConnectCommand;
        private RelayCommand _remoteConnectCommand;
        private RelayCommand _captureFileConnectCommand;
        private RelayCommand _browseLocalEniFileCommand;
        private RelayCommand _browseCaptureFileCommand;

        private bool _isLocalConnected;
        private bool _isRemoteConnected;
        private bool _isCaptureFileConnected;

        /// <summary>
        /// Created on first read and then cached; a first read that happens during disposal returns
        /// null instead of a command.
        /// </summary>
        public ICommand LocalConnectCommand {
            get {
                if (_localConnectCommand == null && !IsDisposing){
                  _localConnectCommand = new RelayCommand(param => LocalConnect(), param => CanLocalConnect);
                }
                return _localConnectCommand;
            }
        }

        public ICommand RemoteConnectCommand {
            get {
                if (_remoteConnectCommand == null && !IsDisposing) {
                    _remoteConnectCommand = new RelayCommand(param => RemoteConnect(), param => CanRemoteConnect);
                }
                return _remoteConnectCommand;
            }
        }

        /// <summary>
        /// Unlike the connect commands, the browse commands are created even during disposal; their
        /// can-execute checks IsDisposing instead.
        /// </summary>
        public ICommand BrowseLocalEniFileCommand {
            get { return _browseLocalEniFileCommand ?? (_browseLocalEniFileCommand = new RelayCommand(param => BrowseLocalEniFile(), param => CanBrowseLocalEniFile)); }
        }

        public ICommand CaptureFileConnectCommand {
            get {
                if(_captureFileConnectCommand == null && !IsDisposing) {
                    _captureFileConnectCommand = new RelayCommand(param => CaptureFileConnect(), param => CanCaptureFileConnect);
                }
                return _captureFileConnectCommand; 
            }
        }

        public ICommand BrowseCaptureFileCommand {
            get { return _browseCaptureFileCommand ?? (_browseCaptureFileCommand = new RelayCommand(param => BrowseCaptureFile(), param => CanBrowseCaptureFile)); }
        }

        public  EcGuiDevice Device {
            get { return _device; }
        }

        /// <summary>
        /// Returns early on an unchanged value, so the adapter refresh and notifications happen
        /// only on a real transition. Example: local going true to false while remote is false
        /// rebuilds the adapter list before the caption changes.
        /// </summary>
        public bool IsLocalConnected {
            get { return _isLocalConnected; }
            set {
                if(_isLocalConnected == value)
                    return;

                _isLocalConnected = value; 
                
                if (!_isLocalConnected && !_isRemoteConnected) 
                    UpdateNetworkAdapters();

                OnPropertyChanged("IsLocalConnected");
                OnPropertyChanged("LocalConnectText");
            }
        }

        /// <summary>
        /// Chooses between two language-manager texts by the flag; it is raised together with
        /// IsLocalConnected so the button caption follows the state.
        /// </summary>
        public string LocalConnectText { get { return (_isLocalConnected == false) ? LangMan[1040].Text : LangMan[1041].Text; } }

        public bool IsRemoteConnected {
            get { return _isRemoteConnected; }
            set {
                if(_isRemoteConnected == value)
                    return;

                _isRemoteConnected = value; 
                
                if (!_isLocalConnected && !_isRemoteConnected) 
                    UpdateNetworkAdapters();
                
                OnPropertyChanged("IsRemoteConnected");
                OnPropertyChanged("RemoteConnectText");
            }
        }

        public string RemoteConnectText { get { return (_isRemoteConnected == false) ? LangMan[1040].Text : LangMan[1041].Text; } }
        
        public bool IsCaptureFileConnected {
            get { return _isCaptureFileConnected; }
            set {
                if(_isCaptureFileConnected == value)
                    return;

                _isCaptureFileConnected = value; 
                
                if (!_isLocalConnected && !_isRemoteConnected) 
                    UpdateNetworkAdapters();
                
                OnPropertyChanged("IsCaptureFileConnected");
                OnPropertyChanged("CaptureFileConnectText");
            }
        }

        public string CaptureFileConnectText { get { return (_isCaptureFileConnected == false) ? LangMan[1040].Text : LangMan[1041].Text; } }

        
        /// <summary>
        /// Returns null when there is no underlying device, and the setter ignores the value in
        /// that case.
        /// </summary>
        public string DeviceName {
            get { 
                if (Device.Device == null) return null;
                return Device.Device.Name; 
            }
            set {
                if (Device.Device == null) return;
                if (Device.Device.Name != value) {
                  // circumvent character truncation, done in device get name (hack!) 
                  Encoding iso = System.Text.Encoding.GetEncoding("iso-8859-1");
                  byte[] utf8_encoded_bytes = iso.GetBytes(value);
                  string input_string = value;
                  byte[] original_iso_bytes = new byte[input_string.Length];
                  for(int i = 0; i < input_string.Length; i++)
                    original_iso_bytes[i] = (byte) input_string[i];
                  string convert_string1 = System.Text.Encoding.UTF8.GetString(original_iso_bytes, 0, original_iso_bytes.Length);
                  var convert_string2 = iso.GetString(utf8_encoded_bytes);
                  
                  // The name is accepted when either round trip gives it back: the low byte of
                  // each character decoded as UTF-8, or an ISO-8859-1 encode and decode. Example:
                  // "Master-ä" survives the ISO-8859-1 round trip and is stored; "Master-€" is
                  // altered by both, so it is dropped without a change notification.
                  if (convert_string1 == value || convert_string2 == value){
                    Device.Device.Name = value;
                    OnPropertyChanged( "DeviceName" );
                    // After storing, the tree node text is refreshed, and the short info window
                    // too when a main dialog exists.
                    _deviceVm.UpdateNodeText();
                    if (_mainDialogVm != null)
                        _mainDialogVm.UpdateShortInfoWindow();
                  }
                }
            }
        }
        /// <summary>
        /// Empty when there is no device or no address; otherwise hyphen-separated hex pairs from
        /// BitConverter, e.g. bytes 00 1A FF give "00-1A-FF".
        /// </summary>
        public string SourceMacAddress {
            get {
                if (Device.Device == null || Device.Device.SettingsData.Settings.SourceMacAddress == null)
                    return "";
                return BitConverter.ToString( Device.Device.SettingsData.Settings.SourceMacAddress );
            }
        }

        /// <summary>
        /// Builds a new list on each read, ordered by interface name; NetworkAdapters keeps the
        /// device's own order.
        /// </summary>
        public List<NetworkAdapterProperties> SortedNetworkAdapters { 
            get { return NetworkAdapters.OrderBy(n => n.NetworkAdapter.Name).ToList();}
        }

        public List<NetworkAdapterProperties> NetworkAdapters { get; private set; }
        
        private NetworkAdapterProperties _selectedNetworkAdapter;

        public NetworkAdapterProperties SelectedNetworkAdapter {
            get { return _selectedNetworkAdapter; }
            // Assigns the chosen interface to the device (null clears it) and copies the settings'
            // SelectedNetworkAdapter into the main dialog so it keeps the last choice.
            set {
                if(_selectedNetworkAdapter == value)
                    return;

                _selectedNetworkAdapter = value;
                Device.Device.AssignedNetworkAdapter = _selectedNetworkAdapter != null ? _selectedNetworkAdapter.NetworkAdapter : null;
                _mainDialogVm.LastSelectedNetworkAdapter = Device.Device.SettingsData.Settings.SelectedNetworkAdapter;
                
                OnPropertyChanged("SelectedNetworkAdapter");
            }
        }

        /// <summary>
        /// Stored in CycleTimeUs; a changed value is written to the settings data at once.
        /// </summary>
        public uint MasterCycleTime {
            get { 
                return Device.Device.SettingsData.Settings.CycleTimeUs; 
            }
            set { 
              if (value == Device.Device.SettingsData.Settings.CycleTimeUs) return;
              Device.Device.SettingsData.Settings.CycleTimeUs = value; 
              Device.Device.SettingsData.Write(Device.Device.SettingsData.Settings, false); 
              OnPropertyChanged("MasterCycleTime");
            }
        }

        public string[] MasterCycleTimeList { 
          get {
            // Parsed again from the Emi master group's semicolon-separated CycleTimeList on every
            // read.
            return Device.Device.Emi.MasterGrp["CycleTimeList"].Value.Split(new Char[] { ';' });
          }
        }

        public int SelectedMasterCycleTime {
          // Index of the entry whose text equals the current cycle time, or 0 when none does.
          // Example: list "500;1000;2000" with CycleTimeUs 1000 gives 1; CycleTimeUs 750 gives 0,
          // the first entry.
          get {
            if (Device.Device == null) return 0;
            foreach (var item in MasterCycleTimeList){
              if (item.Equals(MasterCycleTime.ToString())) return Array.IndexOf(MasterCycleTimeList, item);
            }
            return 0;
          }
          set {
            if (Device.Device == null) return;
            // Writes are dropped while the main dialog's selected tree node shows a different
            // device; with no node selected they go through.
            if (_mainDialogVm.SelectedDeviceTreeNode != null && _mainDialogVm.SelectedDeviceTreeNode.Device.Device != Device.Device) return;
            // An index outside the list throws IndexOutOfRangeException, and a non-numeric entry
            // makes uint.Parse throw FormatException.
            MasterCycleTime = uint.Parse( MasterCycleTimeList[value] );
          }
        }



        /// <summary>
        /// Enabled only offline, with WinPcap 4 or later, at least one adapter, and the Emi adapter
        /// setting not marked fixed. Each read probes the disk through IsWinPcapInstalled.
        /// </summary>
        public bool IsNetworkAdapterEnabled {
          get {
            if (!IsWinPcapInstalled()) return false;
            if (NetworkAdapters == null || !NetworkAdapters.Any()) return false;
            if (CurrentMode != EcDeviceCfgSettings.MasterMode.EOffline) return false;
            return !Device.Emi.LocalSystemGrp["NetworkAdapter"].Fixed;
          }
        }
        
        public bool IsWinPcapTextVisible { get { if (IsWinPcapInstalled()) return false; return true; } }
        
        /// <summary>
        /// The IP address, port and master instance fields share one rule: editable only in
        /// EOffline mode and when the Emi remote group does not mark the value fixed.
        /// </summary>
        public bool IsIpAddressEnabled {
          get {
            if (CurrentMode != EcDeviceCfgSettings.MasterMode.EOffline ) return false;
            return !Device.Emi.RemoteSystemGrp["IPAddress"].Fixed;
          }
        }

        public bool IsPortEnabled {
          get {
            if (Device.Emi.RemoteSystemGrp["Port"].Fixed) return false;
            return CurrentMode == EcDeviceCfgSettings.MasterMode.EOffline;
          }
        }

        public bool IsMasterInstanceEnabled {
          get {
            if (Device.Emi.RemoteSystemGrp["MasterInstance"].Fixed) return false;
            return CurrentMode == EcDeviceCfgSettings.MasterMode.EOffline;
          }
        }

        public bool IsLocalEniFileVisible
        {
          // When this is true, CanLocalConnect also requires a non-empty LocalEniFile.
          get { return ViewModelSettings.UseEcLyserMode || _mainDialogVm.EnableLocalEniFile;  }
        }

        public bool IsUseLocalEniFileEnabled {
            // Same rule as IsNetworkAdapterEnabled, except that the adapter count is not checked.
            get {
              if (!IsWinPcapInstalled()) return false;
              if (CurrentMode != EcDeviceCfgSettings.MasterMode.EOffline) return false;
              return !Device.Emi.LocalSystemGrp["NetworkAdapter"].Fixed;
            }
        }

        public string LocalEniFile { 
            get { return Device.Device.SettingsData.Settings.LocalEniFile; }
            // Like CaptureFile, an actual change is written straight to the settings data and then
            // notified.
            set {
              if (value == Device.Device.SettingsData.Settings.LocalEniFile) return;
              Device.Device.SettingsData.Settings.LocalEniFile = value; 
              Device.Device.SettingsData.Write(Device.Device.SettingsData.Settings, false);
              OnPropertyChanged("LocalEniFile");
            }
        }

        public string CaptureFile { 
          get { return Device.Device.SettingsData.Settings.CaptureFile; }
          set {
            if (value == Device.Device.SettingsData.Settings.CaptureFile) return;
            Device.Device.SettingsData.Settings.CaptureFile = value; 
            Device.Device.SettingsData.Write(Device.Device.SettingsData.Settings, false);
            OnPropertyChanged("CaptureFile");
          }
        }

        public EcDeviceCfgSettings.MasterMode CurrentMode {
            get { return Device.Device.SettingsData.Settings.Mode; }
            // Writes and notifies even for an unchanged value, then updates the menu and raises
            // the dependent enablement properties so bound controls follow the new mode.
            set {
                Device.Device.SettingsData.Settings.Mode = value;
                Device.Device.SettingsData.Write(Device.Device.SettingsData.Settings, false);
                OnPropertyChanged("CurrentMode");
                _mainDialogVm.Menu.Update("");
                OnPropertyChanged("IsNetworkAdapterEnabled");
                OnPropertyChanged("IsUseLocalEniFileEnabled");
                OnPropertyChanged("CanBrowseLocalEniFile");
                OnPropertyChanged("IsIpAddressEnabled");
                OnPropertyChanged("IsPortEnabled");
                OnPropertyChanged("IsMasterInstanceEnabled");
            }
        }
        
        private EWelcomePageMode _deviceWelcomePageMode;
        public   EWelcomePageMode DeviceWelcomePageMode { 
          get {return _deviceWelcomePageMode;}
          set{
            if (_deviceWelcomePageMode != value){
              _deviceWelcomePageMode = value;
              OnPropertyChanged("DeviceWelcomePageMode");
            }
          } 
        }


        public CfgMasterGeneralViewModel(MainDialogViewModel mainDialogVm, DeviceViewModel deviceVm, EcGuiDevice device) {
            _mainDialogVm = mainDialogVm;
            _deviceVm = deviceVm;
            _device = device;


            // Runs first so the adapter check below sees a list; NetworkAdapters is still null
            // here, so the list is built without asking the device for changes.
            UpdateNetworkAdapters();
            // Without WinPcap 4 or later, or without any adapter, a saved ELocal mode is
            // changed to Offline before the connect flags below are derived from it. The change is
            // made in memory only and is not written back to the settings here.
            if (!IsWinPcapInstalled() || NetworkAdapters == null || !NetworkAdapters.Any()) {
              if (Device.Device.SettingsData.Settings.Mode == EcDeviceCfgSettings.MasterMode.ELocal)
                Device.Device.SettingsData.Settings.Mode = EcDeviceCfgSettings.MasterMode.EOffline;
            } 
            
            // At most one flag becomes true. In ECaptureFile mode the capture flag's setter sees
            // local and remote both false and rebuilds the adapter list a second time.
            IsLocalConnected   = CurrentMode == EcDeviceCfgSettings.MasterMode.ELocal;
            IsRemoteConnected  = CurrentMode == EcDeviceCfgSettings.MasterMode.ERemote;
            IsCaptureFileConnected = CurrentMode == EcDeviceCfgSettings.MasterMode.ECaptureFile;

            // Registers on a static event, so OnDispose must unregister it or the handler keeps
            // this instance reachable and keeps being called.
            NetworkChange.NetworkAddressChanged += NetworkChangedCallback;
            // Ensures the first activation raises SourceMacAddress once.
            _isRefreshPending = true;
        }

        protected override void OnDispose() {
            NetworkChange.NetworkAddressChanged -= NetworkChangedCallback;
            base.OnDispose();
        }

        public override void OnActivation() {
            if (_isRefreshPending){
              _isRefreshPending = false;
              Update();
            }
        }

      /// <summary>
      /// Ignored without a main dialog. On EOnGeneralTabChanged it refreshes at once when this is
      /// the active view, otherwise it marks a pending refresh for OnActivation.
      /// </summary>
      public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg) {
        if (_mainDialogVm == null) return;

        if (code == NotificationCode.EOnGeneralTabChanged){
          if (_deviceVm.MainDialogVm.IsActiveView(this))
            Update();
          else
            _isRefreshPending = true;
        }
      }

        /// <summary>
        /// Example: offline, WinPcap 4, two adapters, ENI field visible but empty gives false;
        /// filling in the ENI path makes it true.
        /// </summary>
        private bool CanLocalConnect { 
            get { 
              if (IsDisposing) return false;
              if (!IsWinPcapInstalled()) return false;
              if (NetworkAdapters == null || !NetworkAdapters.Any()) return false;
              if (IsLocalEniFileVisible && string.IsNullOrEmpty(LocalEniFile)) return false;
              return CurrentMode == EcDeviceCfgSettings.MasterMode.EOffline || CurrentMode == EcDeviceCfgSettings.MasterMode.ELocal;
            } 
        }
        public void LocalConnect() {
          // This toggles the mode: anything other than ELocal becomes ELocal, and
          // ELocal goes back to EOffline. CanLocalConnect allows it only from EOffline or
          // ELocal, so the other modes are never reached from here.
          CurrentMode = (CurrentMode != EcDeviceCfgSettings.MasterMode.ELocal) ? CurrentMode = EcDeviceCfgSettings.MasterMode.ELocal : CurrentMode = EcDeviceCfgSettings.MasterMode.EOffline;
          _deviceVm.SetToOperational = -1;
          // When a welcome step is in progress, connecting locally continues with a bus scan.
          if (this.DeviceWelcomePageMode != EWelcomePageMode.EOff)
            CheckWelcomePageMode(EWelcomePageMode.EScanBus);
        }


        private bool CanRemoteConnect {
            get { 
              if (IsDisposing) return false;
              return CurrentMode == EcDeviceCfgSettings.MasterMode.EOffline || CurrentMode == EcDeviceCfgSettings.MasterMode.ERemote;
            }
        }
        public void RemoteConnect() {
          CurrentMode = (CurrentMode != EcDeviceCfgSettings.MasterMode.ERemote) ? CurrentMode = EcDeviceCfgSettings.MasterMode.ERemote : CurrentMode = EcDeviceCfgSettings.MasterMode.EOffline;
          _deviceVm.SetToOperational = -1;
          // From ERemoteConfiguration the next step is a bus scan; from any other active step,
          // e.g. ERemoteDiagnosis, it switches to diagnose mode.
          if (this.DeviceWelcomePageMode != EWelcomePageMode.EOff)
            CheckWelcomePageMode((DeviceWelcomePageMode == EWelcomePageMode.ERemoteConfiguration) ? EWelcomePageMode.EScanBus : EWelcomePageMode.ESwitchToDiagMode);
        }
        
        /// <summary>
        /// Requires a capture file path, and the mode must be EOffline or ECaptureFile so the same
        /// command can also disconnect.
        /// </summary>
        private bool CanCaptureFileConnect {
          get { 
            if (IsDisposing) return false;
            if (string.IsNullOrEmpty(CaptureFile)) return false;
            return CurrentMode == EcDeviceCfgSettings.MasterMode.EOffline || CurrentMode == EcDeviceCfgSettings.MasterMode.ECaptureFile;
          }
        }
        public void CaptureFileConnect() {
          CurrentMode = (CurrentMode != EcDeviceCfgSettings.MasterMode.ECaptureFile) ? CurrentMode = EcDeviceCfgSettings.MasterMode.ECaptureFile : CurrentMode = EcDeviceCfgSettings.MasterMode.EOffline;
          _deviceVm.SetToOperational = -1;
          // A capture file always leads on to diagnose mode while a welcome step is active.
          if (this.DeviceWelcomePageMode != EWelcomePageMode.EOff)
            CheckWelcomePageMode(EWelcomePageMode.ESwitchToDiagMode);
        }

        /// <summary>
        /// Public so CurrentMode's setter can notify it; it follows IsUseLocalEniFileEnabled apart
        /// from the disposal check.
        /// </summary>
        public bool CanBrowseLocalEniFile {
            get {
                if (IsDisposing) return false;
                return IsUseLocalEniFileEnabled;
            }
        }

        public void BrowseLocalEniFile() {
            IOpenFileDialog viewModel = new OpenFileDialogViewModel();
            viewModel.FileName = "";
            viewModel.Title = LangMan[5615].Text;
            // The filter pattern comes from a language text with "xml" filled in.
            viewModel.Filter = string.Format(LangMan[342].Text, "xml");
            viewModel.Multiselect = false;
            
            // Only a confirmed dialog with a non-empty name is stored; the LocalEniFile setter
            // then saves it to the settings data.
            if (ServiceLocator.Resolve<IDialogService>().ShowOpenFileDialog(_mainDialogVm, viewModel)) {
                if (!string.IsNullOrEmpty(viewModel.FileName)) {
                    LocalEniFile = viewModel.FileName;
                }
            }
        }

        public bool CanBrowseCaptureFile {
          get {
            if (IsDisposing) return false;
            if (CurrentMode != EcDeviceCfgSettings.MasterMode.EOffline) return false;
            return true;
          }
        }

        public void BrowseCaptureFile() {
          IOpenFileDialog viewModel = new OpenFileDialogViewModel();
          viewModel.FileName = "";
          viewModel.Title = LangMan[1073].Text;
          viewModel.Filter = string.Format(LangMan[1074].Text , EcDefaultSettings.CaptureFileExtension);
          viewModel.Multiselect = false;
          // Opens in the folder set in the capture file settings, with the filter built from the
          // default capture extension.
          viewModel.InitialDirectory = ViewModelSettings.CaptureFileSettings.Folder;

          if (ServiceLocator.Resolve<IDialogService>().ShowOpenFileDialog(_mainDialogVm, viewModel)) {
              if (!string.IsNullOrEmpty(viewModel.FileName)) {
                  CaptureFile = viewModel.FileName;
              }
          }
        }

        /// <summary>
        /// Only SourceMacAddress is re-raised; the other properties notify through their own
        /// setters.
        /// </summary>
        private void Update() {
            OnPropertyChanged("SourceMacAddress");
        }

        /// <summary>
        /// Probes the system directory on every call. It is true when any wpcap.dll there has file
        /// major version 4 or more: 4.1 gives true, 3.1 gives false, and no file gives false.
        /// </summary>
        static public bool IsWinPcapInstalled() {
          string[] WPCAP_DLL = Directory.GetFiles(Environment.SystemDirectory, "wpcap.dll");
          if (WPCAP_DLL.Any()){
              foreach (string wpcapFileName in WPCAP_DLL){
                  System.Diagnostics.FileVersionInfo wpcap_File = System.Diagnostics.FileVersionInfo.GetVersionInfo(wpcapFileName);
                  if (wpcap_File.FileMajorPart >= 4)
                      return true;
              }
          }
          return false;
        }
      
        /// <summary>
        /// NetworkAddressChanged may be raised off the UI thread. When the icon's dispatcher
        /// belongs to another thread, the call is re-sent through Invoke, which waits, and handled
        /// there. Without an icon or dispatcher the list is rebuilt on the calling thread.
        /// </summary>
        void NetworkChangedCallback(object sender, EventArgs e) {
            if (_deviceVm != null && _deviceVm.Icon != null && _deviceVm.Icon.Dispatcher != null && !_deviceVm.Icon.Dispatcher.CheckAccess()) {
                _deviceVm.Icon.Dispatcher.Invoke(new NetworkAddressChangedEventHandler(NetworkChangedCallback), new object [] { sender, e});
                return;
            }
            UpdateNetworkAdapters();
        }

        private void UpdateNetworkAdapters() {
            if (Device == null ) return;
            if (Device.Device == null ) return;
            
            // After the first build, the list is rebuilt only when UpdateNetworkAdapterList
            // returns true; false keeps the current list and selection.
            if (NetworkAdapters != null && !Device.Device.UpdateNetworkAdapterList()) 
                return;
            
            // The preferred selection is the device's assigned interface, else the device's first
            // one, matched by name. Example: an assigned "eth1" that is gone after a refresh finds
            // no match, so the first entry is selected.
            string selected = (Device.Device.AssignedNetworkAdapter != null ) ? Device.Device.AssignedNetworkAdapter.Name : "";

            if(string.IsNullOrEmpty(selected))
                selected = (Device.Device.NetworkAdapters.Count > 0) ? Device.Device.NetworkAdapters[0].Name : "";

            // A new list replaces the old one, so bindings get a new instance through the
            // notifications below.
            NetworkAdapters = new List<NetworkAdapterProperties>();
            foreach (var adapter in Device.Device.NetworkAdapters) {
                NetworkAdapters.Add(new NetworkAdapterProperties(adapter));
            }
            
            var firstAdapter = NetworkAdapters.FirstOrDefault(n => n.NetworkAdapter.Name.Equals(selected));

            if(firstAdapter == null) 
                firstAdapter = (NetworkAdapters.Count > 0) ? NetworkAdapters[0] : null;
            
            // The wrappers are new objects, so the setter's reference check passes unless both
            // values are null, and the device's assignment and the main dialog are updated each
            // time.
            SelectedNetworkAdapter = firstAdapter;
            
            OnPropertyChanged("NetworkAdapters");
            OnPropertyChanged("SortedNetworkAdapters");
            OnPropertyChanged("SelectedNetworkAdapter");
        }

        public bool VerifyNetworkSelection(){
          // Only ELocal, ERemote and ECaptureFile count as connected. In any other mode a
          // warning is shown and false is returned.
          if (CurrentMode != EcDeviceCfgSettings.MasterMode.ELocal && CurrentMode != EcDeviceCfgSettings.MasterMode.ERemote && CurrentMode != EcDeviceCfgSettings.MasterMode.ECaptureFile) {
            ServiceLocator.Resolve<IDialogService>().ShowMessageBox(_mainDialogVm, LangMan[327].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
          }
          return true;
        }


        /// <summary>
        /// Wraps an interface for display as "Name ( Description )", e.g. "eth0 ( Adapter X )";
        /// Name returns the same text, and both are empty without an interface.
        /// </summary>
        public class NetworkAdapterProperties {
            public NetworkInterface NetworkAdapter { get; private set; }
            public string Name { get { return ToString(); } }

            public NetworkAdapterProperties(NetworkInterface iface) {
                NetworkAdapter = iface;
            }

            public override string ToString() {
                if (NetworkAdapter != null)
                    return NetworkAdapter.Name + " ( " + NetworkAdapter.Description + " )";
                return "";
            }
        }

      /// <summary>
      /// Stores the mode, then performs at most one action: append, bus scan or switch to diagnose.
      /// Each branch resets the mode to EOff, so the later checks no longer match. Any other mode
      /// stays stored and is only notified.
      /// </summary>
      public void CheckWelcomePageMode(EWelcomePageMode mode) {
        DeviceWelcomePageMode = mode;

        if (DeviceWelcomePageMode == EWelcomePageMode.EOfflineConfiguration){
          _deviceVm.Append();
          DeviceWelcomePageMode = EWelcomePageMode.EOff;
        }

        if (DeviceWelcomePageMode == EWelcomePageMode.EScanBus){
          _deviceVm.Scan();
          DeviceWelcomePageMode = EWelcomePageMode.EOff;
        }

        if (DeviceWelcomePageMode == EWelcomePageMode.ESwitchToDiagMode){
          _mainDialogVm.SetMode(OperationMode.EDiagnose);
          DeviceWelcomePageMode = EWelcomePageMode.EOff;
        }
      }
    }
}
