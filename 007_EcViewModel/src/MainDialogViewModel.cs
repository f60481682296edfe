using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using EcCore;
using EcEniEngine;
using EcResources.Language;
using EcResources.Logger;
using EcViewModel.DialogsVM;
using EcViewModel.TreeTabVM;
using EcViewModel.TreeTabVM.DeviceVM;
using EcViewModel.TreeTabVM.SlaveVM;
using EcViewModel.TreeVM;
using EcViewResources;

namespace EcViewModel
{
    /// <summary>
    /// The main dialog: the tree of I/O devices, device, slaves and slots, the tabs of the
    /// selected node, the menus and the operation mode.
    /// </summary>
    public class MainDialogViewModel : WorkspaceViewModel, EcAppInstance.IErrorHandler
    {
        private OperationMode _currOpMode = OperationMode.EConfig;
        private TreeViewSubItemViewModel _selectedTreeNode;
        private ViewModelBase _activeView;
        private bool _isExpertModeOn;
        private TreeViewItemViewModel _expandNode, _collapseNode;
        private LogLevel _currentLogLevel = LogLevel.EInfo;
        private bool _isMenuVisible = true, _isShortInfoWinVisible = true, _isStatusBarVisible = true, _isLogWinVisible = true;

        /// <summary>
        /// Raised after the tree has been rebuilt (UpdateTreeView).
        /// </summary>
        public event EventHandler TreeViewChanged;

        /// <summary>
        /// Raised when the window of the main dialog is to be shown.
        /// </summary>
        public event EventHandler RequestShow;

        /// <summary>
        /// Raised when the topology view is to redraw a node (null: all nodes).
        /// </summary>
        public event EventHandler<TreeViewSubItemViewModel> TopologyViewChanged;

        /// <summary>
        /// Without an app instance a new one is created; without a logger, a new one that also
        /// keeps the newest entries in MemoryLogger.
        /// </summary>
        public MainDialogViewModel(EcAppInstance appInstance, LogManager logger)
            : base(null)
        {
            DisplayName = "EtherCAT Manager";
            AppInstance = appInstance ?? new EcAppInstance(this);
            Logger = logger ?? new LogManager();
            MemoryLogger = new MemoryLogger();
            Logger.RegisterLogger(MemoryLogger);
            MessageWindow = new MessageWindowViewModel(MemoryLogger);
            ErrorStates = new EcErrorStates();
            // category 3: plugin dependency checks (PluginManager.OnVerifyDependencies)
            ErrorStates.Add(3, 0, EcErrorStates.EErrorState.EStarted);
            ErrorStates.Add(3, 1, EcErrorStates.EErrorState.EStopped);
            ErrorStates.Add(3, 2, EcErrorStates.EErrorState.EGenericPluginError);
            PluginManager = new PluginManager();
            ToolBar = new ToolBarViewModel(this);
            Menu = new MainMenuViewModel(this);
            DevicePropertiesTabViewModel = new DevicePropertiesTabViewModel();
            Workspaces = new ObservableCollection<WorkspaceViewModel>();
            RecentFiles = new List<string>();
            SelectedTreeNodes = new List<TreeViewSubItemViewModel>();
            IsCaptureFileVisible = true;
        }

        #region Model

        public EcAppInstance AppInstance { get; private set; }

        public LogManager Logger { get; private set; }

        public MemoryLogger MemoryLogger { get; private set; }

        /// <summary>
        /// The message window, showing the newest entries of MemoryLogger.
        /// </summary>
        public MessageWindowViewModel MessageWindow { get; private set; }

        public EcErrorStates ErrorStates { get; private set; }

        public PluginManager PluginManager { get; private set; }

        public ToolBarViewModel ToolBar { get; private set; }

        public MainMenuViewModel Menu { get; private set; }

        public DevicePropertiesTabViewModel DevicePropertiesTabViewModel { get; private set; }

        /// <summary>
        /// The tabs of the selected node for the current mode: its entries, then the plug-in tabs
        /// (PluginManager.UpdateWorkspaces).
        /// </summary>
        public ObservableCollection<WorkspaceViewModel> Workspaces { get; private set; }

        /// <summary>
        /// Root of the tree; its children (the devices) are TreeViewModelCollection.
        /// </summary>
        public IoDevicesViewModel IoDevicesVm { get; private set; }

        public ObservableCollection<TreeViewSubItemViewModel> TreeViewModelCollection
        {
            get { return IoDevicesVm == null ? null : IoDevicesVm.Children; }
        }

        /// <summary>
        /// Second step of the construction: loads the plugins and builds the tree.
        /// </summary>
        public void Init()
        {
            PluginManager.LoadPlugins(this);
            Menu.Update("");
            IoDevicesVm = IoDevicesViewModel.Create(this, AppInstance.Configuration);
            UpdateTreeView();
            PluginManager.OnGuiLoaded();
        }

        public EcDevice AddDevice(EcEmi emi)
        {
            EcDevice device = AppInstance.Configuration.CreateDevice(emi);
            if (device == null || !AppInstance.Configuration.AddDevice(device))
                return null;
            UpdateTreeView();
            SelectFirstDevice();
            CanSavePropertyChanged();
            return device;
        }

        public DeviceViewModel GetFirstDevice()
        {
            return TreeViewModelCollection == null ? null : TreeViewModelCollection.OfType<DeviceViewModel>().FirstOrDefault();
        }

        public void RemoveSlave(EcSlave slave)
        {
            slave.Device.RemoveSlave3(slave);
        }

        /// <summary>
        /// Puts the module (by its type) into the slot with the given number.
        /// </summary>
        public bool AppendModule(EcSlave slave, uint slotNr, string moduleType)
        {
            var mdp = slave.MdpData;
            var slot = mdp == null ? null : mdp.FindSlot(slotNr);
            var moduleEntry = slot == null || string.IsNullOrEmpty(moduleType) ? null : mdp.FindModuleEntry(moduleType);
            return moduleEntry != null && mdp.ApplySlot(slot, moduleEntry);
        }

        public bool RemoveModule(EcSlave slave, uint slotNr)
        {
            var slot = slave.MdpData == null ? null : slave.MdpData.FindSlot(slotNr);
            return slot != null && slave.MdpData.ClearSlot(slot);
        }

        #endregion

        #region Files

        public string CurrentOpenFile { get; set; }

        public List<string> RecentFiles { get; private set; }

        public bool LoadConfiguration(string file, bool addToRecentFiles)
        {
            if (!File.Exists(file))
                return false;
            bool loaded;
            using (var stream = File.OpenRead(file))
                loaded = IoDevicesVm.LoadConfiguration(stream, file);
            AfterLoad(loaded, file, addToRecentFiles);
            return loaded;
        }

        /// <summary>
        /// Loads the configuration; when that fails the configuration held before is restored.
        /// With asyncLoad the load runs behind the progress dialog.
        /// </summary>
        public bool LoadConfigurationWithBackup(Stream stream, string path, bool asyncLoad)
        {
            byte[] backup = IoDevicesVm.SaveConfigurationToMemoryStream();
            bool loaded = false;
            Action load = () => loaded = IoDevicesVm.LoadConfiguration(stream, path);
            if (asyncLoad)
                ProgressDialogViewModelHelper.Show(this, LangMan[LangId.DialogMainLoadingTemplate].Text, load);
            else
                load();
            if (!loaded && backup != null)
            {
                using (var ms = new MemoryStream(backup))
                    IoDevicesVm.LoadConfiguration(ms, CurrentOpenFile, false);
            }
            AfterLoad(loaded, path, false);
            return loaded;
        }

        private void AfterLoad(bool loaded, string file, bool addToRecentFiles)
        {
            if (loaded)
            {
                CurrentOpenFile = file;
                if (addToRecentFiles)
                    Menu.Update(file);
                PluginManager.OnLoadConfiguration();
            }
            UpdateTreeView();
            SelectFirstDevice();
            CanSavePropertyChanged();
        }

        public bool SaveConfiguration(string file)
        {
            bool saved;
            using (var stream = File.Create(file))
                saved = IoDevicesVm.SaveConfiguration(stream, file);
            if (saved)
            {
                CurrentOpenFile = file;
                PluginManager.OnSaveConfiguration();
            }
            CanSavePropertyChanged();
            return saved;
        }

        public bool CanSave
        {
            get { return IoDevicesVm != null && IoDevicesVm.ConfigurationChanged; }
        }

        public void CanSavePropertyChanged()
        {
            OnPropertyChanged("CanSave");
        }

        public void ExportProcessVariables(DeviceViewModel deviceVm, string format, string file)
        {
            ExportVariablesDialogViewModel.Show(this, deviceVm.Device.Device, file, format);
        }

        #endregion

        #region Settings

        public bool IsStandaloneApplication { get; set; }

        public bool EnableAdminMode { get; set; }

        public bool EnableLocalEniFile { get; set; }

        public bool EnableEniBuilderSupport { get; set; }

        public bool EnableEsi2CSupport { get; set; }

        public bool EnableCapturingFeature
        {
            get { return IsCaptureFileVisible; }
            set { IsCaptureFileVisible = value; UpdateDeviceContextMenu(); }
        }

        /// <summary>
        /// Whether the diagnosis menus offer saving and selecting diagnosis data (capture files).
        /// </summary>
        public bool IsCaptureFileVisible { get; private set; }

        public int LastSelectedNetworkAdapter { get; set; }

        public int ApplicationExitCode { get; set; }

        public ETreeStyle CurrentTreeStyle { get; set; }

        public Theme CurrentThemeId { get; private set; }

        public bool IsExpertModeOn
        {
            get { return _isExpertModeOn; }
            set
            {
                if (_isExpertModeOn == value) return;
                _isExpertModeOn = value;
                OnPropertyChanged("IsExpertModeOn");
                ForceRefresh(false);
            }
        }

        public LogLevel CurrentLogLevel
        {
            get { return _currentLogLevel; }
            set
            {
                _currentLogLevel = value;
                Logger.SetLogLevel(value);
                OnPropertyChanged("CurrentLogLevel");
            }
        }

        public bool IsMenuVisible
        {
            get { return _isMenuVisible; }
            set { _isMenuVisible = value; OnPropertyChanged("IsMenuVisible"); }
        }

        public bool IsShortInfoWinVisible
        {
            get { return _isShortInfoWinVisible; }
            set { _isShortInfoWinVisible = value; OnPropertyChanged("IsShortInfoWinVisible"); }
        }

        public bool IsStatusBarVisible
        {
            get { return _isStatusBarVisible; }
            set { _isStatusBarVisible = value; OnPropertyChanged("IsStatusBarVisible"); }
        }

        public bool IsLogWinVisible
        {
            get { return _isLogWinVisible; }
            set { _isLogWinVisible = value; OnPropertyChanged("IsLogWinVisible"); }
        }

        public void SetTheme(Theme theme)
        {
            CurrentThemeId = theme;
            OnPropertyChanged("CurrentThemeId");
        }

        /// <summary>
        /// Switches the texts of the tree, menus and tool bar; with updateTree the tree is also
        /// rebuilt.
        /// </summary>
        public void SetLanguage(EcLanguageItem language, bool updateTree)
        {
            LangMan.ActiveLanguageKey = language;
            Menu.OnLanguageSwitch();
            ToolBar.OnLanguageSwitch();
            if (IoDevicesVm == null) return;
            foreach (var node in IoDevicesVm.Children)
                node.OnLanguageSwitch();
            if (updateTree)
                UpdateTreeView();
            UpdateShortInfoWindow();
        }

        #endregion

        #region Mode

        public OperationMode CurrOpMode
        {
            get { return _currOpMode; }
        }

        /// <summary>
        /// Diagnosis connects and configures every master; the configuration held in
        /// configuration mode is kept and restored on the way back. False if a master failed.
        /// </summary>
        public bool SetMode(OperationMode mode)
        {
            if (mode == _currOpMode) return true;
            var devices = TreeViewModelCollection.OfType<DeviceViewModel>().ToList();
            if (mode == OperationMode.EDiagnose)
            {
                IoDevicesVm.BackupConfigFromConfigMode();
                foreach (var deviceVm in devices)
                {
                    if (!deviceVm.Connect() || !deviceVm.Configure())
                    {
                        devices.ForEach(d => d.Disconnect());
                        return false;
                    }
                }
            }
            else
            {
                devices.ForEach(d => d.Disconnect());
                IoDevicesVm.RestoreConfigFromConfigMode();
            }
            _currOpMode = mode;
            OnPropertyChanged("CurrOpMode");
            UpdateTreeView();
            Menu.Update("");
            ForceRefresh(false);
            UpdateStatusBar();
            return true;
        }

        /// <summary>
        /// Leaves diagnosis mode (masters are disconnected); with saveConfiguration the current
        /// file is saved first.
        /// </summary>
        public void OnExit(bool saveConfiguration)
        {
            if (saveConfiguration && !string.IsNullOrEmpty(CurrentOpenFile) && File.Exists(CurrentOpenFile))
                SaveConfiguration(CurrentOpenFile);
            if (_currOpMode == OperationMode.EDiagnose && IoDevicesVm != null)
                SetMode(OperationMode.EConfig);
        }

        public void Exit()
        {
            OnExit(false);
            OnRequestClose();
        }

        public void Show()
        {
            RequestShow?.Invoke(this, EventArgs.Empty);
        }

        public void ScanBus()
        {
            var deviceVm = SelectedDeviceTreeNodeRecursive ?? GetFirstDevice();
            if (deviceVm != null)
                deviceVm.Scan();
        }

        public void OnSelectedSnapshot()
        {
            ForceRefresh(true);
            UpdateStatusBar();
        }

        #endregion

        #region Tree and selection

        public TreeViewSubItemViewModel SelectedTreeNode
        {
            get { return _selectedTreeNode; }
            set
            {
                if (_selectedTreeNode == value) return;
                if (_selectedTreeNode != null) _selectedTreeNode.IsSelected = false;
                _selectedTreeNode = value;
                if (value != null) value.IsSelected = true;
                SelectedTreeNodes = value == null ? new List<TreeViewSubItemViewModel>() : new List<TreeViewSubItemViewModel> { value };
                OnPropertyChanged("SelectedTreeNode");
                // Raised only for the kind of the new node: the handlers subscribe to it.
                if (value is DeviceViewModel) OnPropertyChanged("SelectedDeviceTreeNode");
                else if (value is SlaveViewModel) OnPropertyChanged("SelectedSlaveTreeNode");
                else if (value is MdpSlotViewModel) OnPropertyChanged("SelectedMdpSlotTreeNode");
                ForceRefresh(false);
            }
        }

        /// <summary>
        /// All selected nodes; more than one while the user multi-selects in the tree.
        /// </summary>
        public List<TreeViewSubItemViewModel> SelectedTreeNodes { get; set; }

        public bool IsMultiSelection
        {
            get { return SelectedTreeNodes != null && SelectedTreeNodes.Count > 1; }
        }

        public DeviceViewModel SelectedDeviceTreeNode
        {
            get { return _selectedTreeNode as DeviceViewModel; }
        }

        public SlaveViewModel SelectedSlaveTreeNode
        {
            get { return _selectedTreeNode as SlaveViewModel; }
        }

        public MdpSlotViewModel SelectedMdpSlotTreeNode
        {
            get { return _selectedTreeNode as MdpSlotViewModel; }
        }

        /// <summary>
        /// The device of the selected node, however deep the node is.
        /// </summary>
        public DeviceViewModel SelectedDeviceTreeNodeRecursive
        {
            get
            {
                TreeViewItemViewModel node = _selectedTreeNode;
                while (node != null && !(node is DeviceViewModel))
                    node = node.Parent;
                return (DeviceViewModel)node;
            }
        }

        /// <summary>
        /// Set by a device to have the view expand or collapse its whole subtree.
        /// </summary>
        public TreeViewItemViewModel ExpandNode
        {
            get { return _expandNode; }
            set { _expandNode = value; OnPropertyChanged("ExpandNode"); }
        }

        public TreeViewItemViewModel CollapseNode
        {
            get { return _collapseNode; }
            set { _collapseNode = value; OnPropertyChanged("CollapseNode"); }
        }

        /// <summary>
        /// Selects the node and expands its parents so that it can be seen.
        /// </summary>
        public void SelectNode(TreeViewSubItemViewModel node)
        {
            for (var parent = node == null ? null : node.Parent; parent != null; parent = parent.Parent)
                parent.IsExpanded = true;
            SelectedTreeNode = node;
        }

        public void SelectFirstDevice()
        {
            SelectNode(GetFirstDevice());
        }

        /// <summary>
        /// Rebuilds the tree from the configuration and switches every node to the current mode.
        /// </summary>
        public void UpdateTreeView()
        {
            if (IoDevicesVm == null) return;
            IoDevicesVm.Update();
            if (_selectedTreeNode != null && _selectedTreeNode.IsDisposing)
                SelectedTreeNode = null;
            UpdateDeviceContextMenu();
            OnPropertyChanged("TreeViewModelCollection");
            TreeViewChanged?.Invoke(this, EventArgs.Empty);
            UpdateShortInfoWindow();
        }

        public void UpdateDeviceContextMenu()
        {
            if (IoDevicesVm != null)
                SwitchMode(IoDevicesVm.Children);
        }

        private void SwitchMode(IEnumerable<TreeViewSubItemViewModel> nodes)
        {
            foreach (var node in nodes)
            {
                var deviceVm = node as DeviceViewModel;
                if (deviceVm != null)
                    deviceVm.BuildContextMenu();
                node.OnOperationModeSwitch(_currOpMode);
                SwitchMode(node.Children);
            }
        }

        public void UpdateTopologyView(TreeViewSubItemViewModel node = null, bool nodeOnly = false)
        {
            if (ViewModelSettings.UseTopologyView)
                TopologyViewChanged?.Invoke(this, nodeOnly ? node : null);
        }

        #endregion

        #region Views

        /// <summary>
        /// The tab view model shown for the selected node; the view sets it when the user
        /// changes the tab.
        /// </summary>
        public ViewModelBase ActiveView
        {
            get { return _activeView; }
            set
            {
                if (_activeView == value) return;
                _activeView = value;
                OnPropertyChanged("ActiveView");
                if (value != null) value.OnActivation();
            }
        }

        /// <summary>
        /// True for the active tab and for the node's view model that the active tab shows.
        /// </summary>
        public bool IsActiveView(ViewModelBase viewModel)
        {
            var nodeTab = _activeView as NodeTabViewModel;
            return viewModel != null && (viewModel == _activeView || (nodeTab != null && viewModel == nodeTab.Item));
        }

        /// <summary>
        /// Rows of name and value about the selected node.
        /// </summary>
        public string[][] ShortInfo { get; private set; }

        public void UpdateShortInfoWindow()
        {
            ShortInfo = _selectedTreeNode == null || _selectedTreeNode.IsDisposing ? new string[0][] : _selectedTreeNode.GetShortInfo();
            OnPropertyChanged("ShortInfo");
        }

        public string StatusText { get; private set; }

        public void UpdateStatusBar()
        {
            var deviceVm = SelectedDeviceTreeNodeRecursive ?? GetFirstDevice();
            StatusText = deviceVm == null || deviceVm.Device == null ? "" : deviceVm.Text;
            OnPropertyChanged("StatusText");
        }

        /// <summary>
        /// Keys of the nodes' diagnosis entries; the other entries are configuration tabs.
        /// </summary>
        private static readonly HashSet<string> DiagnosisKeys = new HashSet<string>
        {
            "GeneralDiag", "Extended", "EscReg", "Eeprom", "EepromHex", "CoeDiag", "CoeSdoInfoDiag", "SoeDiag",
            "Aoe", "Foe", "History", "DcDiag", "Watchlist", "Performance"
        };

        /// <summary>
        /// Rebuilds the tabs of the selected node for the current mode (one per non-null entry of
        /// its ViewModels, then the plug-in tabs) and shows again its first tab; with readAgain
        /// the shown data is read again.
        /// </summary>
        public void ForceRefresh(bool readAgain)
        {
            Dictionary<string, ViewModelBase> viewModels = null;
            if (_selectedTreeNode is DeviceViewModel) viewModels = ((DeviceViewModel)_selectedTreeNode).ViewModels;
            else if (_selectedTreeNode is SlaveViewModel) viewModels = ((SlaveViewModel)_selectedTreeNode).ViewModels;
            else if (_selectedTreeNode is MdpSlotViewModel) viewModels = ((MdpSlotViewModel)_selectedTreeNode).ViewModels;
            bool configMode = _currOpMode == OperationMode.EConfig;
            Workspaces.Clear();
            if (viewModels != null)
            {
                foreach (var entry in viewModels.Where(e => e.Value != null && DiagnosisKeys.Contains(e.Key) != configMode))
                    Workspaces.Add(CreateNodeTab(entry.Key, entry.Value));
                PluginManager.UpdateWorkspaces(Workspaces, _selectedTreeNode is DeviceViewModel ? 0 : _selectedTreeNode is SlaveViewModel ? 1 : 2, configMode, _isExpertModeOn);
            }
            string firstKey = configMode ? "General" : "GeneralDiag";
            ActiveView = Workspaces.OfType<NodeTabViewModel>().FirstOrDefault(t => t.Key == firstKey) ?? Workspaces.FirstOrDefault();
            if (readAgain)
                ForceGuiRefresh();
            UpdateShortInfoWindow();
            MessageWindow.OnRefresh();
        }

        /// <summary>
        /// The tab of one entry; the entries that the plug-in looks for get their own tab type.
        /// </summary>
        private NodeTabViewModel CreateNodeTab(string key, ViewModelBase item)
        {
            if (_selectedTreeNode is DeviceViewModel)
            {
                switch (key)
                {
                    case "CyclicTasks": return new MasterCfgCyclicTasksTabViewModel(this, key, item, key);
                    case "TraceData": return new MasterCfgTraceDataTabViewModel(this, key, item, key);
                    case "SlaveToSlave": return new MasterCfgSlaveToSlaveCopyTabViewModel(this, key, item, key);
                    case "Performance": return new MasterDiagPerformanceTabViewModel(this, key, item, key);
                    case "Watchlist": return new MasterDiagWatchlistTabViewModel(this, key, item, key);
                }
            }
            else if (_selectedTreeNode is SlaveViewModel && key == "CyclicTasks")
                return new SlaveCfgCyclicTasksTabViewModel(this, key, item, key);
            return new NodeTabViewModel(this, key, item, key);
        }

        public void ForceGuiRefresh()
        {
            if (_activeView != null)
                _activeView.OnRefresh();
        }

        #endregion

        #region Errors

        public void HandleEniEngineNotification(EcEniEngineCode code, params object[] args)
        {
            if (!ViewModelSettings.HiddenEniEngineCodes.Contains(code))
                Logger.LogWarn(FormatNotification(code.ToString(), args));
        }

        /// <summary>
        /// EStatOnVerifyDependencies (args[0]: the device) has the plug-ins update and then check
        /// the dependencies of the device.
        /// </summary>
        public void HandleCoreNotification(EcCoreCode code, params object[] args)
        {
            var device = code == EcCoreCode.EStatOnVerifyDependencies && args != null && args.Length > 0 ? args[0] as EcDevice : null;
            if (device != null)
            {
                PluginManager.OnUpdateDependencies(device);
                PluginManager.OnVerifyDependencies(device);
            }
            if (!ViewModelSettings.HiddenCoreCodes.Contains(code))
                Logger.LogWarn(FormatNotification(code.ToString(), args));
        }

        private static string FormatNotification(string code, object[] args)
        {
            return args == null || args.Length == 0 ? code : code + ": " + string.Join(", ", args);
        }

        #endregion

        protected override void OnDispose()
        {
            if (IoDevicesVm != null)
                IoDevicesVm.Dispose();
            AppInstance.Dispose();
            Logger.UnregisterLogger(MemoryLogger);
        }
    }
}
