/*
 * Presents one master unit (an EcDevice) as a node in the configuration and diagnosis tree, and
 * runs that unit's bus operations from the node's context menu. The constructor wraps the device
 * in an EcGuiDevice and builds a root SlaveViewModel. Init then fills the ViewModels dictionary
 * with the named settings and diagnosis pages and rebuilds Children from the device's slave tree.
 * Each menu action is a lazily created RelayCommand that guards a method such as Scan, Configure,
 * GenerateEni or SaveSnapshot. Long device calls run inside ProgressDialogViewModelHelper.Show,
 * and questions or errors go through IDialogService. Device notifications arrive in
 * GenericNotificationHandler, which adjusts selection and icons for the current operation mode and
 * then forwards each notification to every page and to the root slave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EcCore;
using EcEniEngine;
using EcResources;
using EcResources.Logger;
using EcViewModel;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.ItemVM;
using EcViewPlugin;

namespace EcViewModel.TreeVM
{
   /// <summary>
   /// Tree node for a single master unit. Create it through the static Create method so that Init
   /// runs after the constructor has set Device, RootSlaveVm and MainDialogVm.
   /// </summary>
   public class DeviceViewModel : TreeViewSubItemViewModel
   {
      /// <summary>
      /// Result of ConfigureMaster. That method returns ESuccess, EFailed or EGenEniFailed, and
      /// Configure switches to its Preop-ENI fallback only on EGenEniFailed.
      /// </summary>
      public enum EConfigureMasterError
      {
         ESuccess,
         EFailed,
         EGenEniFailed,
         ERemoteConfiguration,
         ERemoteDiagnosis,
         EScanBus,
         ESwitchToDiagMode
      }

      /// <summary>
      /// Chooses which scan PdoOrMdpScan runs: a PDO scan through EcDevice.PdoScan or a module scan
      /// through ScanModulesAndUpdate.
      /// </summary>
      public enum EScanType
      {
         EPdoScan,
         EMdpScan
      }

      #region RelayCommands

      private RelayCommand _scanCommand;
      /// <summary>
      /// The command is built on first access and then cached. If the node is already disposing at
      /// the first access, the getter returns null and no command is created. Most command getters
      /// below follow the same pattern.
      /// </summary>
      public ICommand ScanCommand
      {
         get
         {
            if (_scanCommand == null && !IsDisposing)
            {
               _scanCommand = new RelayCommand(param => Scan(),
                  param => CanScan);
            }
            return _scanCommand;
         }
      }

      private RelayCommand _appendCommand;
      public ICommand AppendCommand
      {
         get
         {
            if (_appendCommand == null && !IsDisposing)
            {
               _appendCommand = new RelayCommand(param => Append(),
                  param => CanAppend);
            }
            return _appendCommand;
         }
      }

      private RelayCommand _pasteCommand;
      public ICommand PasteCommand
      {
         get
         {
            // Unlike the getters that check IsDisposing, this one builds the command even during
            // disposal. CanPasteSlave still reports false at that point.
            return _pasteCommand ?? (_pasteCommand = new RelayCommand(param => PasteSlave(),
                  param => CanPasteSlave));
         }
      }

      private RelayCommand _expandAllCommand;
      public ICommand ExpandAllCommand
      {
         get
         {
            if (_expandAllCommand == null && !IsDisposing)
            {
               _expandAllCommand = new RelayCommand(param => ExpandAll(),
                  param => CanExpandAll);
            }
            return _expandAllCommand;
         }
      }

      private RelayCommand _collapseAllCommand;
      public ICommand CollapseAllCommand
      {
         get
         {
            if (_collapseAllCommand == null && !IsDisposing)
            {
               _collapseAllCommand = new RelayCommand(param => CollapseAll(),
                  param => CanCollapseAll);
            }
            return _collapseAllCommand;
         }
      }

      private RelayCommand _removeCommand;
      public ICommand RemoveCommand
      {
         get
         {
            if (_removeCommand == null && !IsDisposing)
            {
               _removeCommand = new RelayCommand(param => Remove(),
                  param => CanRemove);
            }
            return _removeCommand;
         }
      }

      private RelayCommand _disconnectCommand;
      public ICommand DisconnectCommand
      {
         get
         {
            if (_disconnectCommand == null && !IsDisposing)
            {
               _disconnectCommand = new RelayCommand(param => Disconnect(),
                  param => CanDisconnect);
            }
            return _disconnectCommand;
         }
      }

      private RelayCommand _generateEniCommand;
      public ICommand GenerateEniCommand
      {
         get
         {
            if (_generateEniCommand == null && !IsDisposing)
            {
               _generateEniCommand = new RelayCommand(param => GenerateEni(),
                  param => CanGenerateEni);
            }
            return _generateEniCommand;
         }
      }

      private RelayCommand _exportEniBuilderConfigCommand;
      public ICommand ExportEniBuilderConfigCommand
      {
         get
         {
            if (_exportEniBuilderConfigCommand == null && !IsDisposing)
            {
               _exportEniBuilderConfigCommand = new RelayCommand(param => ExportEniBuilderConfig(),
                  param => CanExportEniBuilderConfig);
            }
            return _exportEniBuilderConfigCommand;
         }
      }

      private RelayCommand _exportEsi2CHeaderCommand;
      public ICommand ExportEsi2CHeaderCommand
      {
         get
         {
            if (_exportEsi2CHeaderCommand == null && !IsDisposing)
            {
               _exportEsi2CHeaderCommand = new RelayCommand(param => ExportEsi2CHeader(),
                  param => CanExportEsi2CHeader);
            }
            return _exportEsi2CHeaderCommand;
         }
      }

      private RelayCommand _importEniCommand;
      public ICommand ImportEniCommand
      {
         get
         {
            return _importEniCommand ?? (_importEniCommand = new RelayCommand(param => ImportEni(),
                  param => CanImportEni));
         }
      }

      private RelayCommand _changeMasterUnitCommand;
      public ICommand ChangeMasterUnitCommand
      {
         get
         {
            if (_changeMasterUnitCommand == null && !IsDisposing)
            {
               _changeMasterUnitCommand = new RelayCommand(param => ChangeMasterUnit(),
                  param => CanChangeMasterUnit);
            }
            return _changeMasterUnitCommand;
         }
      }

      private RelayCommand _editTopologyCommand;
      public ICommand EditTopologyCommand
      {
         get
         {
            if (_editTopologyCommand == null && !IsDisposing)
            {
               _editTopologyCommand = new RelayCommand(param => EditTopology(),
                  param => CanEditTopology);
            }
            return _editTopologyCommand;
         }
      }

      private RelayCommand _showMasterDiffCommand;
      public ICommand ShowMasterDiffCommand
      {
         get
         {
            return _showMasterDiffCommand ?? (_showMasterDiffCommand = new RelayCommand(param => ShowMasterDiff(),
                  param => CanShowMasterDiff));
         }
      }

      private RelayCommand _showLineCrossedAnalyzerCommand;
      public ICommand ShowLineCrossedAnalyzerCommand
      {
         get
         {
            // Uses CanShowMasterDiff as its can-execute test, so the Line Crossed Analyzer is
            // available under the same conditions as the mismatch analyzer: diagnose mode and a
            // single selection.
            return _showLineCrossedAnalyzerCommand ?? (_showLineCrossedAnalyzerCommand = new RelayCommand(param => ShowLineCrossedAnalyzer(),
                  param => CanShowMasterDiff));
         }
      }

      private RelayCommand _showEoeEndpointCommand;
      public ICommand ShowEoeEndpointCommand
      {
         get
         {
            return _showEoeEndpointCommand ?? (_showEoeEndpointCommand = new RelayCommand(param => ShowEoeEndpoint(),
                  param => CanShowEoeEndpoint));
         }
      }

      private RelayCommand _clearErrorCountersCommand;
      public ICommand ClearErrorCountersCommand
      {
         get
         {
            if (_clearErrorCountersCommand == null && !IsDisposing)
            {
               _clearErrorCountersCommand = new RelayCommand(param => ClearErrorCounters(),
                  param => CanClearErrorCounters);
            }
            return _clearErrorCountersCommand;
         }
      }

      private RelayCommand _enablePerfMonitoringCommand;
      public ICommand EnablePerfMonitoringCommand
      {
         get
         {
            return _enablePerfMonitoringCommand ?? (_enablePerfMonitoringCommand = new RelayCommand(param => EnablePerfMonitoring(),
                  param => CanEnablePerfMonitoring));
         }
      }

      private RelayCommand _saveSnapshotCommand;
      public ICommand SaveSnapshotCommand
      {
         get
         {
            if (_saveSnapshotCommand == null && !IsDisposing)
            {
               _saveSnapshotCommand = new RelayCommand(param => SaveSnapshot(),
                  param => CanSaveSnapshot);
            }
            return _saveSnapshotCommand;
         }
      }

      private RelayCommand _autoSaveSnapshotCommand;
      public ICommand AutoSaveSnapshotCommand
      {
         get
         {
            if (_autoSaveSnapshotCommand == null && !IsDisposing)
            {
               _autoSaveSnapshotCommand = new RelayCommand(param => AutoSaveSnapshot(),
                  param => CanAutoSaveSnapshot);
            }
            return _autoSaveSnapshotCommand;
         }
      }

      #endregion

      #region Properties

      /// <summary>
      /// Passes the device's custom property list straight through. No copy is made.
      /// </summary>
      public EcCore.IEcCustomPropertyList CustomProperties
      {
         get { return Device.Device.CustomProperties; }
      }

      public EcDeviceCfgSettings.MasterMode CurrentMode
      {
         // Reads the mode from the "General" page that Init stores in ViewModels. Before Init has
         // run, the dictionary lookup throws KeyNotFoundException.
         get { return ((CfgMasterGeneralViewModel)ViewModels["General"]).CurrentMode; }
      }

      public bool IsCaptureFileMode
      {
         get { return ((CfgMasterGeneralViewModel)ViewModels["General"]).CurrentMode == EcDeviceCfgSettings.MasterMode.ECaptureFile; }
      }

      public bool IsNotCaptureFileMode
      {
         get { return !IsCaptureFileMode; }
      }

      /// <summary>
      /// True only when the device is not replaying a capture file and automatic snapshot saving is
      /// enabled on the device.
      /// </summary>
      public bool IsAutoCaptureFileRecMode
      {
         get { return IsNotCaptureFileMode && Device.Device.EnableAutomaticMode; }
      }

      public string NextAutoSaveSnapshot
      {
         // Formats the time left until the next automatic snapshot with text 5647, using hours,
         // minutes and seconds as arguments.
         get
         {
            DateTime now = DateTime.Now;
            // A null NextSaveDeviceState counts as "now", which gives a zero difference. While a
            // save is running (AutomaticModeActive) or once the time is overdue, all three values
            // show as 0.
            TimeSpan diff = (Device.Device.NextSaveDeviceState ?? now) - now;
            if (Device.Device.AutomaticModeActive || diff.TotalSeconds < 0)
               return string.Format(LangMan[5647].Text, 0, 0, 0);
            // Hours come from TotalHours cast to uint, so whole days roll into the hour field. For
            // example, a difference of 1 day 2 h 5 min 3 s formats as 26, 5, 3.
            return string.Format(LangMan[5647].Text, (uint)diff.TotalHours, diff.Minutes, diff.Seconds);
         }
      }

      private string _connectedString;

      /// <summary>
      /// Suffix appended to the node text to show connection state. Connect sets it to " &lt;text
      /// 1052&gt;" and Disconnect sets it to "".
      /// </summary>
      public string ConnectedString
      {
         get { return _connectedString; }
         set
         {
            if (_connectedString != value)
            {
               _connectedString = value;
               OnPropertyChanged("ConnectedString");
               // Changing the suffix also rebuilds the visible node text from the device name. An
               // unchanged value skips both the change notification and the rebuild.
               Text = Device.Device.Name + ConnectedString;
            }
         }
      }

      /// <summary>
      /// GUI-side wrapper around the EcDevice. Most members go through Device.Device, and OnDispose
      /// sets this property to null.
      /// </summary>
      public EcGuiDevice Device { get; private set; }

      public SlaveViewModel RootSlaveVm { get; private set; }

      /// <summary>
      /// Returns null when the wrapper holds no EcDevice, instead of throwing.
      /// </summary>
      public string DeviceName
      {
         get { return Device.Device == null ? null : Device.Device.Name; }
      }

      /// <summary>
      /// Three-state answer to the "switch to Op?" question in Configure: -1 means not yet asked, 0
      /// means declined, 1 means switch. The answer persists across later Configure calls, so the
      /// question is asked once per node.
      /// </summary>
      private int _setToOperational;

      /// <summary>
      /// The public setter stores the value but raises no property change.
      /// </summary>
      public int SetToOperational
      {
         get { return _setToOperational; }
         set
         {
            if (_setToOperational == value)
            {
               return;
            }
            _setToOperational = value;
         }
      }

      public LogManager Logger
      {
         get { return MainDialogVm.Logger; }
      }

      public Dictionary<string, ViewModelBase> ViewModels { get; private set; }
      /// <summary>
      /// Full path of the last ENI export from this node. GenerateEni uses its base name as the
      /// default for the next save dialog.
      /// </summary>
      private string _lastEniFileName;

      public MenuItemViewModel SelectSnapshotMenuItem { get; private set; }

      /// <summary>
      /// Display strings of the capture file's snapshots. They are indexed in the same order as
      /// CaptureFile.Snapshots, so SelectSnapshot can use one index for both arrays.
      /// </summary>
      public string[] Snapshots { get; private set; }

      /// <summary>
      /// Display text of the currently selected snapshot. BuildDiagModeContextMenu and
      /// SelectSnapshot set it.
      /// </summary>
      public string Snapshot { get; set; }


      /// <summary>
      /// Checkable "Auto Save Diagnosis Data" item. It exists only when the capture-file menu items
      /// were built, and AutoSaveSnapshot keeps its check mark in step with the device's automatic
      /// mode.
      /// </summary>
      public MenuItemViewModel DiagAutoSaveSnapshotMenu { get; private set; }

      #endregion

      /// <summary>
      /// Menu templates for each operation mode. OnOperationModeSwitch copies the items of one of
      /// them into the live ContextMenu.
      /// </summary>
      readonly MenuItemViewModel _cfgContextMenu = new MenuItemViewModel();
      readonly MenuItemViewModel _diagContextMenu = new MenuItemViewModel();
      /// <summary>
      /// Checkable performance-monitoring item. EnablePerfMonitoring reads its IsChecked value.
      /// </summary>
      MenuItemViewModel _diagPerfMonitoringMenu;

      #region Constructors

      /// <summary>
      /// Two-phase construction: the constructor prepares Device and RootSlaveVm, and the virtual
      /// Init then builds the pages and the child nodes that depend on them.
      /// </summary>
      public static DeviceViewModel Create(EcDevice device, IoDevicesViewModel parent)
      {
         var viewModel = new DeviceViewModel(device, parent);
         viewModel.Init();
         return viewModel;
      }

      /// <summary>
      /// When AssertArgument returns true for the null check, the constructor returns before
      /// setting any field. ViewModels, Device and RootSlaveVm then stay null.
      /// </summary>
      protected DeviceViewModel(EcDevice device, IoDevicesViewModel parent)
         : base(parent)
      {
         if (InternalError.AssertArgument(device != null, "DeviceViewModel: device is null."))
         {
            return;
         }

         ViewModels = new Dictionary<string, ViewModelBase>();
         MainDialogVm = parent.MainDialogVm;

         // The wrapper receives the dispatcher of the thread running the constructor.
         Device = new EcGuiDevice(MainDialogVm, device, System.Windows.Threading.Dispatcher.CurrentDispatcher);
         // Starts as "not yet asked", so the first successful Configure shows the Op question.
         _setToOperational = -1;
         RootSlaveVm = SlaveViewModel.Create(Device.SlavesAsClassicView, this);
         RootSlaveVm.Text = Device.Device.Name;
         // ConnectedString is still null here, and string concatenation treats null as empty, so
         // the text is just the device name.
         Text = Device.Device.Name + ConnectedString;
         Icon = DefaultImg;

         // OnRemoveFromDevice detaches this handler again.
         Device.GenericNotificationEvent += GenericNotificationHandler;

         // Both mode menus are built up front. Mode switches then only copy items instead of
         // rebuilding them.
         BuildContextMenu();

         UpdateNodeText();
      }

      #endregion

      #region Settings

      /// <summary>
      /// Registers the pages under fixed keys that other members look up: "General" by CurrentMode
      /// and MasterGeneralViewModel, and "GeneralDiag" by UpdateChildrenState. The pages are
      /// registered before UpdateChildren and base.Init run.
      /// </summary>
      protected override void Init()
      {
         DisplayName = Device.Device.Name ?? "Device";

         ViewModels["General"] = new CfgMasterGeneralViewModel(MainDialogVm, this, Device);
         ViewModels["Variables"] = new VariablesViewModel(this);
         // The expert page receives the root slave's EcSlave, so RootSlaveVm must already exist
         // from the constructor.
         ViewModels["Advanced"] = new CfgGeneralExpertViewModel(MainDialogVm, Device.Device, RootSlaveVm.Slave, this);
         ViewModels["Dc"] = new CfgMasterDcViewModel(this);
         ViewModels["EcatP"] = new CfgMasterEcatpViewModel(this);
         ViewModels["SlaveToSlave"] = new CfgSlaveToSlaveCopyViewModel(MainDialogVm, this);
         ViewModels["TraceData"] = new TraceDataViewModel(this);
         ViewModels["CyclicTasks"] = new CfgMasterCyclicTasks(this);
         ViewModels["CoeOd"] = new CoeOdViewModel(MainDialogVm, this, CoeOdViewModel.CoeOdFilter.EMaster);

         // Diag view 
         ViewModels["GeneralDiag"] = new DiagGeneralViewModel(MainDialogVm, this, null);
         // Like the general diagnosis page, the history page is given null as its third argument.
         ViewModels["History"] = new DiagSlaveHistoryViewModel(MainDialogVm, this, null);
         ViewModels["Watchlist"] = new VariablesViewModel(this, true);
         ViewModels["Performance"] = new DiagMasterPerformanceViewModel(MainDialogVm, this);

         // Builds the child slave nodes now that the pages exist to receive notifications.
         UpdateChildren();
         base.Init();
      }

      public CfgMasterGeneralViewModel MasterGeneralViewModel
      {
         get { return (CfgMasterGeneralViewModel)ViewModels["General"]; }
      }

      /// <summary>
      /// Releases in order: the base class, then the root slave view model, then every page, and
      /// finally the device wrapper. The wrapper is disposed last because the other parts reference
      /// it.
      /// </summary>
      protected override void OnDispose()
      {
         base.OnDispose();
         if (RootSlaveVm != null)
         {
            RootSlaveVm.Dispose();
            RootSlaveVm = null;
         }
         foreach (var viewModel in ViewModels)
         {
            if (viewModel.Value != null)
            {
               viewModel.Value.Dispose();
            }
         }
         if (Device != null)
         {
            Device.Dispose();
            Device = null;
         }
      }

      /// <summary>
      /// Tells the plugin manager first, then the wrapper, and finally stops listening for device
      /// notifications. A null Device (after disposal) skips all three steps.
      /// </summary>
      public void OnRemoveFromDevice()
      {
         if (Device != null)
         {
            MainDialogVm.PluginManager.OnRemoveFromDevice(Device.Device);
            Device.OnRemoveFromDevice();
            Device.GenericNotificationEvent -= GenericNotificationHandler;
         }
      }
      #endregion

      #region Mode

      /// <summary>
      /// Replaces the live menu content with the items of the matching template. The menu is
      /// collapsed when the chosen template has no items, for example when plugins removed them
      /// all.
      /// </summary>
      public override void OnOperationModeSwitch(OperationMode mode)
      {
         MenuItemViewModel rootMode = mode == OperationMode.EConfig ? _cfgContextMenu : _diagContextMenu;
         ContextMenu.MenuItems.Clear();
         foreach (var item in rootMode.MenuItems)
         {
            ContextMenu.MenuItems.Add(item);
         }
         ContextMenu.Visibility = ContextMenu.MenuItems.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
      }

      /// <summary>
      /// Updates the texts of both templates, not only the visible one, so the hidden mode's menu
      /// is also current after the next mode switch.
      /// </summary>
      public override void OnLanguageSwitch()
      {
         LanguageSwitch(_cfgContextMenu);
         LanguageSwitch(_diagContextMenu);

         OnLanguageSwitchRecursive(this);
      }

      /// <summary>
      /// Depth-first walk: each child updates its own language, then its descendants are visited.
      /// </summary>
      public void OnLanguageSwitchRecursive(TreeViewSubItemViewModel tvm)
      {
         foreach (var child in tvm.Children)
         {
            child.OnLanguageSwitch();
            OnLanguageSwitchRecursive(child);
         }
      }

      /// <summary>
      /// Three label/value rows: device name, device description and the OEM company name.
      /// </summary>
      public override string[][] GetShortInfo()
      {
         return new[]
         {
            new[] {LangMan[2011].Text, Device.Device.Name},
            new[] {LangMan[2012].Text, Device.Device.Description},
            new[] {LangMan[2013].Text, OemDataManager["CompanyName"]}
         };
      }

      #endregion

      #region Command

      public bool IsMultiSelection
      {
         get
         {
            // Reports no multi-selection once disposing or before MainDialogVm is set, so the Can*
            // checks never reach a null main dialog here.
            if (IsDisposing) return false;
            if (MainDialogVm == null) return false;
            return MainDialogVm.IsMultiSelection;
         }
      }

      public bool CanScan
      {
         // Scanning is allowed in every mode except diagnose mode, and only with a single
         // selection.
         get { return (IsDisposing == false && IsMultiSelection == false && (MainDialogVm.CurrOpMode != OperationMode.EDiagnose)); }
      }

      /// <summary>
      /// Interactive bus scan. It checks the network selection and asks before replacing existing
      /// slaves. It connects temporarily if needed, picks remote-mode flags, scans (possibly a
      /// second time ignoring revisions), marks crossed lines, and closes a temporary connection
      /// before refreshing dependencies.
      /// </summary>
      public void Scan()
      {            
          var masterGeneralViewModel = ViewModels["General"] as CfgMasterGeneralViewModel;
          if (masterGeneralViewModel == null)
          {
              return;
          }

          // False means the user cancelled the network choice, so nothing has been connected yet.
          if (!masterGeneralViewModel.VerifyNetworkSelection())
          {
              // Canceled by user
              return;
          }

          // A non-empty slave list is only replaced when the user answers Yes. No and Cancel both
          // abort.
          if (Device.Device.Slaves.Count > 0)
          {
              if (ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                 LangMan[324].Text, EcDefaultSettings.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
              {
                  return;
              }
          }

          // Records that this method opened the connection, so that only such a connection is
          // closed at the end.
          var connectedByScan = false;
          if (!Device.Device.IsConnected)
          {
              if (!Connect())
              {
                  return;
              }
              connectedByScan = true;
          }

          bool rasIsConfigured = true;
          bool isFallback = false;
          if (CurrentMode == EcDeviceCfgSettings.MasterMode.ERemote)
          {
              if (Device.Device.GetConfigCheckSum() != 0)
              {
                  rasIsConfigured = false;
                  isFallback = true;
              }
              if (rasIsConfigured && Device.Device.IsMasterVersionSmaller("02.04.02.07", true))
              {
                  rasIsConfigured = false;
                  isFallback = true;
              }
              else if (rasIsConfigured && Device.Device.IsMasterVersionSmaller("02.05.01.00", true) && Device.GetMasterState() > EcEtherCatState.EUnknown)
              {
                  rasIsConfigured = false;
                  isFallback = true;
              }
          }

          // The arguments are positional: rasIsConfigured goes into ScanWithProgress's scanBus
          // parameter and isFallback into its rasIsConfigured parameter. The revision-free rescan
          // runs only when the first scan returned true, the device reports it as possible, and
          // the user answers Yes.
          if (ScanWithProgress(rasIsConfigured, isFallback) &&
              Device.Device.IsScanWithoutRevisionPossible &&
              ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                  LangMan[5628].Text, EcDefaultSettings.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
          {
              ScanWithProgress(rasIsConfigured, isFallback, true);
          }

          // After the scan, the node is colored and given a tooltip according to whether the
          // device reports crossed lines.
          if (Device.Device.IsLineCrossed)
          {
              TextColor = DiagDeviceWarnColor;
              ToolTip = LangMan[5626].Text;
          }
          else
          {
              TextColor = DiagDeviceOkColor;
              ToolTip = null;
          }

          // Closes only a connection that this method opened. A connection the user made
          // beforehand stays open.
          if (connectedByScan)
          { 
              Disconnect();
          }

          // Runs after the disconnect, whether the scan succeeded or not.
          Device.UpdateDependencies();
      }

      public bool CanEditTopology
      {
         // Editing is refused when there are no slaves, when any slave is disabled, or when any
         // group has a hot-connect identification value or a member count other than one.
         get
         {
            if (IsDisposing)
            {
               return false;
            }
            if (Device.Device.Slaves.Count == 0)
            {
               return false;
            }
            if (Device.Device.Slaves.Any(slave => slave.IsDisabled))
            {
               return false;
            }
            if (Device.Device.GroupsData.Groups.Count != 0)
            {
                // Since the EditTopology dialog does not support the edit of HCs, we disable the EditTopology if HCs are configured.
               foreach (var group in Device.Device.GroupsData.Groups)
               {
                  if (group.HcIdentificationValue.HasValue)
                  {
                     return false;
                  }
                  // Besides hot-connect groups, only groups with exactly one member are accepted.
                  // A group of two slaves disables the command.
                  if (group.Members.Count != 1)
                  {
                     return false;
                  }
               }
            }
            return true;
         }
      }

      public void EditTopology()
      {
         // Every error state except FixedIdPresent blocks the dialog, unless admin mode lets
         // CheckErrorStates continue.
         if (!CheckErrorStates(new[] { EcCore.EcErrorStates.EErrorState.FixedIdPresent }))
         {
            return;
         }

         var editTopologyDialogViewModel = new EditTopologyDialogViewModel(MainDialogVm, this);
         ServiceLocator.Resolve<IDialogService>().ShowDialog(MainDialogVm, editTopologyDialogViewModel);
      }

      /// <summary>
      /// Runs EcDevice.Scan in a cancellable progress dialog. It returns false only on cancel or
      /// after showing error 321. Scan failures with certain error codes still return true without
      /// a message.
      /// </summary>
      bool ScanWithProgress(bool scanBus, bool rasIsConfigured = false, bool ignoreRevision = false)
      {
         var scanSuccess = false;
         EcDevice.ProjectTemplate projectTemplate = null;
         // A project template is passed to the scan only when one is activated in the view-model
         // settings. Otherwise the argument is null.
         if (ViewModelSettings.ProjectTemplate.Activate)
         {
            projectTemplate = new EcDevice.ProjectTemplate()
                              {
                                 Path = ViewModelSettings.ProjectTemplate.Path,
                                 IgnoreRevision = ViewModelSettings.ProjectTemplate.IgnoreRevision
                              };
         }

         if (!ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[1053].Text, () =>
                                                                             {
                                                                                // The progress work writes the captured local
                                                                                // scanSuccess, which the checks below read after the
                                                                                // dialog closes.
                                                                                scanSuccess = Device.Device.Scan(scanBus, rasIsConfigured, ignoreRevision, projectTemplate);
                                                                             },
                                                                             showCancelMessage: true))
         {
            return false; // scan has been cancelled
         }

         // Crossed lines produce warning 4132 when slaves were found and 4133 when none were.
         // ShowMasterError gives both ids the warning icon.
         if (Device.Device.IsLineCrossed && Device.Device.Slaves.Count != 0)
         {
            ShowMasterError(4132);
         }
         else if (Device.Device.IsLineCrossed && Device.Device.Slaves.Count == 0)
         {
            ShowMasterError(4133);
         }
         else if (Device.Device.LastErrorCode == 0x9811010E && Device.Device.Slaves.Count == 0)
         {
            // For error code 0x9811010E with no slaves found, the user may retry with
            // EnableRescueScan set on the device. The retry uses the same arguments and overwrites
            // scanSuccess.
            if (ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                     LangMan[5648].Text, EcDefaultSettings.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
               Device.Device.EnableRescueScan = true;
               bool scanCancel = !ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[1053].Text, () =>
                                                                                                      {
                                                                                                         scanSuccess = Device.Device.Scan(scanBus, rasIsConfigured, ignoreRevision, projectTemplate);
                                                                                                      },
                                                                                                      showCancelMessage: true);
               // The flag is cleared before the cancel check, so a cancelled rescue scan does not
               // leave rescue mode enabled.
               Device.Device.EnableRescueScan = false;
               if (scanCancel)
               {
                  return false; // scan has been cancelled
               }
            }
         }

         // A failed scan is reported unless its LastErrorCode is 0x9811002D or 0x98130024, or the
         // bus is empty with code 0x9811010E. For example, scanSuccess false, no slaves and code
         // 0x9811010E reaches "return true" with no error shown.
         if (!scanSuccess &&
             Device.Device.LastErrorCode != 0x9811002D && Device.Device.LastErrorCode != 0x98130024 &&
             (Device.Device.Slaves.Count != 0 || Device.Device.LastErrorCode != 0x9811010E))
         {
            ShowMasterError(321);
            return false;
         }

         return true;
      }

      /// <summary>
      /// Checks the EMI's MaxSlaveCount limit before slaves are added. int.Parse throws on a
      /// non-numeric value, and a limit of zero or less means no limit.
      /// </summary>
      public bool CheckMaxSlaveCount(int slavesToAdd, bool ignoreCurrentCount = false)
      {
         var maxSlaveValue = int.Parse(Device.Emi.MasterGrp["MaxSlaveCount"].Value);

         if (maxSlaveValue <= 0)
            return true; // no max. slave count exists;

         var currCount = ignoreCurrentCount ? 0 : Device.Device.Slaves.Count;
         // For example, limit 16, 14 existing slaves and 3 to add gives 17 > 16, so message 334
         // shows the limit and the call returns false. With ignoreCurrentCount the existing 14 are
         // not counted.
         if ((currCount + slavesToAdd) > maxSlaveValue)
         {
            ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
               string.Format(LangMan[334].Text, maxSlaveValue), EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
            return false;
         }
         return true;
      }

      /// <summary>
      /// Shorthand that reports the device's last error text and code under the given message id.
      /// </summary>
      public void ShowMasterError(int msgId)
      {
         ShowMasterError(msgId, Device.Device.LastErrorText, Device.Device.LastErrorCode);
      }

      public void ShowMasterError(int msgId, string errorText, uint errorCode)
      {
         var icon = MessageBoxImage.Hand;
         // The language text takes the error text as {0} and the code as {1}.
         string msg = string.Format(LangMan[msgId].Text, errorText, errorCode);

         // Code 0 is replaced by the fixed text "Internal Error" and code 0x98110000 in the same
         // template.
         if (errorCode == 0)
         {
            // result code when device is disconnected
            msg = string.Format(LangMan[msgId].Text, "Internal Error", 0x98110000);
         }

         // Specific id/code pairs replace the formatted text with a fixed message. Each pair
         // matches at most one branch, so the order of the checks does not matter.
         if (msgId == 320 && errorCode == 0x98110016)
         {
            msg = LangMan[345].Text;
         }
         if (msgId == 320 && errorCode == 0x98110191)
         {
            msg = LangMan[345].Text;
         }
         if (msgId == 320 && errorCode == 0x98110008)
         {
            msg = LangMan[5600].Text;
         }
         if (msgId == 321 && errorCode == 0x9811010E)
         {
            msg = LangMan[346].Text;
         }
         if (msgId == 321 && errorCode == 0x98110010)
         {
            msg = LangMan[346].Text;
         }
         if (msgId == 321 && errorCode == 0x9811002D)
         {
             msg = LangMan[5610].Text;
             icon = MessageBoxImage.Warning;
         }

         // These message ids use the warning icon instead of the default Hand icon. Message 321
         // with code 0x9811002D also gets a warning icon through the branch above.
         if ((msgId == 0xE1C) || (msgId == 0xC28) || (msgId == 2229) || (msgId == 5609) || (msgId == 5619)
             || (msgId == 4112) || (msgId == 4132) || (msgId == 4133))
         {
             icon = MessageBoxImage.Warning;
         }

         ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
            msg, EcDefaultSettings.ProductName, MessageBoxButton.OK, icon);
      }

      /// <summary>
      /// Only ELocal and ERemote modes can scan PDOs or modules. The master is first brought to Preop,
      /// and in ERemote mode through a generated Preop ENI.
      /// </summary>
      public bool PdoOrMdpScan(EcSlave slave, DeviceViewModel.EScanType scanType, object eepromValue = null)
      {
         if ((CurrentMode != EcDeviceCfgSettings.MasterMode.ELocal) && (CurrentMode != EcDeviceCfgSettings.MasterMode.ERemote))
         {
            ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
               LangMan[327].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
         }

         var connectedByScan = false;
         if (!Device.Device.IsConnected)
         {
            if (!Connect())
            {
               return false;
            }
            connectedByScan = true;
         }

         // Notifications and process-image updates are suppressed while the master is prepared and
         // scanned. Every path after this line resets caching to EOff.
         Device.Device.SetCaching(EcDevice.ECaching.ENoNotifications | EcDevice.ECaching.ENoProcessImageUpdate);

         var result = false;
         var cancelled = false;
         // Outside ELocal (which here means ERemote), the master is prepared through a generated
         // Preop ENI. In ELocal, a full ENI is generated and sent.
         var configureMasterFallback = (CurrentMode != EcDeviceCfgSettings.MasterMode.ELocal);

         if (scanType == DeviceViewModel.EScanType.EPdoScan)
         {
            // The scan runs only if the master reached Preop. If that step fails, the scan is
            // skipped and both result and cancelled stay false.
            if (ConfigureMasterForPreopWithProgress(configureMasterFallback) &&
                !ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[1055].Text, () =>
                {
                   result = Device.Device.PdoScan(slave);
                }, showCancelMessage: true))
            {
               cancelled = true;
            }
         }
         else if (scanType == DeviceViewModel.EScanType.EMdpScan)
         {
            if (ConfigureMasterForPreopWithProgress(configureMasterFallback) &&
                !ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[1063].Text,
                                                    () => result = Device.Device.ScanModulesAndUpdate(slave), showCancelMessage: true))
            {
               cancelled = true;
            }
         }

         Device.Device.SetCaching(EcDevice.ECaching.EOff);

         // Dependencies are refreshed only when the scan ran to completion and reported success.
         if (!cancelled)
         {
            if (result)
            {
               Device.UpdateDependencies(true);
            }
         }
         // As in Scan, only a connection opened by this call is closed.
         if (connectedByScan)
         {
            Disconnect();
         }

         // With the current assignment this condition is never true: configureMasterFallback is
         // false whenever the mode is ELocal.
         if (result == false && cancelled == false && CurrentMode == EcDeviceCfgSettings.MasterMode.ELocal && configureMasterFallback)
         {
            ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                LangMan[5607].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
         }

         return result;
      }

      /// <summary>
      /// Prepares the master: either the device sets up a Preop configuration itself, or a full ENI
      /// is generated in memory and sent. The second ConfigureMaster argument is true only in
      /// ERemote mode.
      /// </summary>
      EConfigureMasterError ConfigureMaster(bool genPreopEni)
      {
         if (genPreopEni)
         {
            if (!Device.Device.ConfigureMasterForGenPreopEni())
            {
               return EConfigureMasterError.EFailed;
            }
         }
         else
         {
            using (var eniData = new MemoryStream())
            {
               if (!Device.Device.GenerateEni(eniData))
               {
                  return EConfigureMasterError.EGenEniFailed;
               }

               // Rewinds the stream, because GenerateEni leaves it positioned at its end and
               // ConfigureMaster reads from the current position.
               eniData.Position = 0;
               if (!Device.Device.ConfigureMaster(eniData, CurrentMode == EcDeviceCfgSettings.MasterMode.ERemote))
               {
                  return EConfigureMasterError.EFailed;
               }
            }
         }
         return EConfigureMasterError.ESuccess;
      }

      /// <summary>
      /// Sends the ENI file named in the device settings, if it exists. A missing file returns
      /// false without trying, and the file stream is closed when the call returns.
      /// </summary>
      bool ConfigureMasterWithLocalEniFile()
      {
         if (!File.Exists(Device.Device.SettingsData.Settings.LocalEniFile))
         {
            return false;
         }

         using (var eniData = File.OpenRead(Device.Device.SettingsData.Settings.LocalEniFile))
         {
            return Device.Device.ConfigureMaster(eniData, false);
         }
      }

      EConfigureMasterError ConfigureMasterWithProgress(bool genPreopEni)
      {
         // Starts as EFailed, so the method reports failure if the progress work does not assign a
         // result. The return value of Show is ignored because the dialog cannot be cancelled
         // here.
         var result = EConfigureMasterError.EFailed;
         ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[1056].Text, () =>
                                                                      {
                                                                         result = ConfigureMaster(genPreopEni);
                                                                      },
                                                                      showCancelMessage: false);
         return result;
      }

      /// <summary>
      /// Configures the master only when it is below EPreop. Otherwise it just checks the
      /// Preop state. Returns false if configuring fails, and logs that failure.
      /// </summary>
      bool ConfigureMasterForPreopWithProgress(bool genPreopEni)
      {
         // Reads the master state without cache to decide whether configuration is needed. Only
         // ESuccess continues, so EFailed and EGenEniFailed both end in the log entry with the
         // device's last error text and code.
         if (Device.Device.GetMasterStateNoCache() < EcEtherCatState.EPreop)
         {
            if (ConfigureMasterWithProgress(genPreopEni) == EConfigureMasterError.ESuccess)
            {
               var success = false;
               ProgressDialogViewModelHelper.Show(MainDialogVm,
                                                  LangMan[3340].Text,
                                                  () =>
                                                  {
                                                     success = Device.Device.VerifyMasterIsInPreop();
                                                  }, showCancelMessage: false);

               return success;
            }
            Logger.LogMsg(LogLevel.EError, string.Format("ConfigureMasterForGenPreopEni(GenPreopENI) failed: {0} (ErrCode: 0x{1:X})", Device.Device.LastErrorText, Device.Device.LastErrorCode));
            return false;
         }
         return Device.Device.VerifyMasterIsInPreop();
      }

      /// <summary>
      /// Rebuilds the last scanned bus as a device in newAppInstance and brings it to Preop. It
      /// fails when there is no stored scan, when the stored data does not load, or when the
      /// device's index in its own configuration has no counterpart. It also fails when the stored
      /// slaves do not match the current ones.
      /// </summary>
      public bool ConnectLastScanDevice(EcAppInstance newAppInstance, out EcDevice busDevice)
      {
         busDevice = null;
         if (Device.Device.LastScan == null)
         {
            return false;
         }
         using (var lastScanData = new MemoryStream(Device.Device.LastScan))
         {
            if (!newAppInstance.Configuration.Load(lastScanData, ""))
            {
               return false;
            }
         }

         // The device is matched by its position in the configuration's device list, not by name.
         // Index 1 here selects index 1 in the loaded configuration.
         var idx = Device.Device.AppInstance.Configuration.Devices.IndexOf(Device.Device);
         if (idx == -1)
         {
            return false;
         }
         if (idx >= newAppInstance.Configuration.Devices.Count)
         {
            return false;
         }
         var lastScanDevice = newAppInstance.Configuration.Devices[idx];
         if (Device.Device.Slaves.Count != lastScanDevice.Slaves.Count)
         {
            return false;
         }
         // Counts stored slaves whose UniqueId occurs in the current list. This is a membership
         // test, not a pairing. For example, current ids A, B, C against stored A, B, D give 2 ≠
         // 3, so the call fails.
         var count = 0;
         foreach (var lastScanSlave in lastScanDevice.Slaves)
         {
            if (Device.Device.Slaves.FirstOrDefault(s => s.UniqueId == lastScanSlave.UniqueId) != null)
            {
               ++count;
            }
         }
         if (count != Device.Device.Slaves.Count)
         {
            return false;
         }

         // The ENI comes from the stored scan, so the connected master is configured for exactly
         // that topology.
         using (var eniData = new MemoryStream())
         {
            if (!lastScanDevice.GenerateEni(eniData))
            {
               return false;
            }
            if (!lastScanDevice.Connect())
            {
               return false;
            }
            eniData.Position = 0;
            if (!lastScanDevice.ConfigureMaster(eniData, true))
            {
               return false;
            }
         }
         // After the state switch to EInit, a bus mismatch rejects the device.
         lastScanDevice.SetMasterState(EcEtherCatState.EInit);
         if (lastScanDevice.IsBusMisMatch)
         {
            return false;
         }

         // busDevice is set before the Preop check, so the caller receives it even when the check
         // returns false. DisconnectLastScanDevice is the matching cleanup.
         busDevice = lastScanDevice;
         return lastScanDevice.VerifyMasterIsInPreop();
      }

      public void DisconnectLastScanDevice(EcDevice lastScanDevice)
      {
         lastScanDevice.Disconnect();
      }

      public bool CanAppend
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            // Delegates to the root slave, because appending to the device means appending below
            // its root slave.
            return ((RootSlaveVm != null) && RootSlaveVm.CanAppend);
         }
      }

      public void Append()
      {
         if (IsDisposing) return;
         if (RootSlaveVm != null)
         {
            RootSlaveVm.Append();
         }
      }

      public bool CanPasteSlave
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            return (RootSlaveVm != null && RootSlaveVm.CanPasteSlave);
         }
      }

      public void PasteSlave()
      {
         if (IsDisposing) return;
         if (RootSlaveVm != null)
         {
            RootSlaveVm.PasteSlave();
         }
      }

      bool CanExpandAll
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            return true;
         }
      }

      public void ExpandAll()
      {
         // Hands this node to the main dialog through ExpandNode. CollapseAll does the same
         // through CollapseNode.
         MainDialogVm.ExpandNode = this;
      }

      bool CanCollapseAll
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            return true;
         }
      }

      public void CollapseAll()
      {
         MainDialogVm.CollapseNode = this;
      }

      public bool CanRemove
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            return true;
         }
      }

      public void Remove()
      {
          if (IsDisposing) return;
          // Removal goes through the I/O devices view model, which owns the device list.
          MainDialogVm.IoDevicesVm.RemoveDevice(Device);
      }

      public bool CanGenerateEni
      {
         get
         {
            if (IsDisposing) return false;
            // Exporting needs at least one child node. Unlike most Can* checks, this one does not
            // test for multi-selection.
            if ((Children == null) || (Children.Count == 0)) return false;
            return true;
         }
      }

      public void GenerateEni()
      {
        // Picks the default file name. With no previous export it uses the project's base name,
        // plus "_<device index>" when the configuration has several devices. For example, project
        // "line.xml" with this device at index 1 of 2 gives "line_1.xml". Otherwise it uses the
        // last export's base name, and "eni" remains when there is no project file.
        string fileName = "eni";
        if (string.IsNullOrEmpty(_lastEniFileName))
        {
           var fullPath = MainDialogVm.IoDevicesVm.CurrentFilename;
           if (fullPath != null)
           {
              fileName = Path.GetFileNameWithoutExtension(fullPath);
              if (MainDialogVm.AppInstance.Configuration.Devices.Count > 1)
              {
                 fileName = string.Format("{0}_{1}", fileName, MainDialogVm.AppInstance.Configuration.Devices.IndexOf(Device.Device));
              }
           }
        }
        else
        {
           fileName = Path.GetFileNameWithoutExtension(_lastEniFileName);
        }

        // Error states are checked after the name is computed but before any dialog opens.
        if (!CheckErrorStates())
        {
           return;
        } 

        ISaveFileDialog saveFileDialog = new SaveFileDialogViewModel();
        saveFileDialog.FileName = fileName + ".xml";
        saveFileDialog.Filter = string.Format("{0}", string.Format(LangMan[342].Text, "xml")); //"Config Files (*.xml)|*.xml|All files (*.*)|*.*";
        saveFileDialog.Title = LangMan[343].Text; //"Generate ENI File";
        var dlgService = ServiceLocator.Resolve<IDialogService>();
        if (dlgService.ShowSaveFileDialog(MainDialogVm, saveFileDialog))
        {
           if (!GenerateEni(saveFileDialog.FileName))
           {
              dlgService.ShowMessageBox(MainDialogVm,
                                        LangMan[5629].Text, //"Could not export ENI file, since calculated data markers have not been determined yet."
                                        EcDefaultSettings.ProductName,
                                        MessageBoxButton.OK, MessageBoxImage.Error);
           }
           // The chosen path is remembered even when generation failed, so the next dialog
           // proposes the same name.
           _lastEniFileName = saveFileDialog.FileName;
        }
      }

      public bool CanExportEniBuilderConfig
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            if ((Children == null) || (Children.Count == 0)) return false;
            return true;
         }
      }

      /// <summary>
      /// Exports the EniBuilder configuration for the device taken from the process image, and
      /// records the ENI file name inside it.
      /// </summary>
      public void ExportEniBuilderConfig()
      {
        ISaveFileDialog saveFileDialog = new SaveFileDialogViewModel();
        saveFileDialog.FileName = "enibuilder.xml";
        saveFileDialog.Filter = "EniBuilder Configuration (*.xml)|*.xml";
        saveFileDialog.Title = LangMan[206].Text; //"Generate EniBuilder Config File";

        if (!CheckErrorStates())
        {
          return;
        } 

        if (!ServiceLocator.Resolve<IDialogService>().ShowSaveFileDialog(MainDialogVm, saveFileDialog))
        {
          return;
        } 

        EcEniBuilderConfig builderConfig = EcEniBuilderConfig.CreateConfiguration(Device.Device.ProcessImage.GetDevice());
        // When CreateConfiguration returns null, nothing is written and no message is shown.
        if (builderConfig != null)
        {
          var fileName = saveFileDialog.FileName;
          // Only the base name is kept, so the directory is dropped. For example, "line.xml" gives
          // "line_eni.xml". A name starting with "config_" maps into the ENI folder instead:
          // "config_plant.xml" gives "ENI/eni_plant.xml".
          var xmlEniFilePath = Path.GetFileNameWithoutExtension(fileName) + "_eni.xml";
          if (xmlEniFilePath.StartsWith("config_")) 
          {
            xmlEniFilePath = "ENI/eni_" + Path.GetFileNameWithoutExtension(fileName.Replace("config_", ""))+ ".xml";
          }
          builderConfig.EniFileName = xmlEniFilePath;
          builderConfig.SaveConfiguration(saveFileDialog.FileName);
        }
      }

      public bool CanExportEsi2CHeader
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            if ((Children == null) || (Children.Count == 0)) return false;
            return true;
         }
      }
      public void ExportEsi2CHeader()
      {
        ISaveFileDialog saveFileDialog = new SaveFileDialogViewModel();
        saveFileDialog.FileName = "EcEniBuilderSlavesDef.h";
        saveFileDialog.Filter = "ESI2C C-Header (*.h)|*.h";
        saveFileDialog.Title = LangMan[247].Text; //"Generate ESI2C Header File";

        if (!CheckErrorStates())
        {
          return;
        } 

        if (!ServiceLocator.Resolve<IDialogService>().ShowSaveFileDialog(MainDialogVm, saveFileDialog))
        {
          return;
        } 

        // The generator receives the device taken from the process image and the chosen path.
        // Error states are checked before the save dialog, as in the other exports.
        EcEsiToCGenerator.Generate(Device.Device.ProcessImage.GetDevice(), saveFileDialog.FileName);
      }

      public bool CanChangeMasterUnit
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            return true;
         }
      }

      public void ChangeMasterUnit()
      {
         var masterUnitDlg = new SelectMasterUnitDialogViewModel(MainDialogVm);
         ServiceLocator.Resolve<IDialogService>().ShowDialog(MainDialogVm, masterUnitDlg);

         // Nothing changes unless the user confirms a master unit in the dialog.
         if (!masterUnitDlg.OkPressed)
         {
            return;
         }

         var emi = masterUnitDlg.GetSelectedEmi();
         ChangeMasterUnitWithProgress(emi);
      }

      public void ChangeMasterUnitWithProgress(EcEmi emi)
      {
         // The unit change runs inside the progress dialog. The tree is rebuilt after it returns,
         // because the device's slave data may have changed.
         ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[244].Text, () =>
                                                                       {
                                                                          ChangeMasterUnit(emi);
                                                                       },
                                                                       showCancelMessage: false);

         // rebuild whole tree
         MainDialogVm.UpdateTreeView();
         // make sure, the first item is the selected item
         MainDialogVm.SelectedTreeNode = MainDialogVm.TreeViewModelCollection[0];
      }

      private void ChangeMasterUnit(EcEmi emi)
      {
         Device.Device.ChangeMasterUnit(emi);
      }

      public bool CanShowMasterDiff
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            // Available only in diagnose mode with a single selection.
            if (MainDialogVm.CurrOpMode == OperationMode.EDiagnose)
               return true;
            return false;
         }
      }

      public void ShowMasterDiff()
      {
         if (IsDisposing) return;
         MasterDiffDialogViewModel.Show(MainDialogVm, Device.Device);
      }

      public void ShowLineCrossedAnalyzer()
      {
         if (IsDisposing) return;
         LineCrossedDialogViewModel.Show(MainDialogVm, Device.Device);
      }

      public bool CanShowEoeEndpoint
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            if (MainDialogVm.CurrOpMode == OperationMode.EConfig)
               return true;
            return false;
         }
      }

      /// <summary>
      /// Lets the user choose the TAP adapter for EoE and whether to use the endpoint driver, then
      /// stores both in the device settings.
      /// </summary>
      public void ShowEoeEndpoint()
      {
         if (IsDisposing) return;
         var eoeConfigurationDlg = new EoeEndpointDialogViewModel();
         var dlgService = ServiceLocator.Resolve<IDialogService>();
         // Adapter data is filled in only when the device reports TAP adapters. The adapter whose
         // Id equals the saved connection name is preselected, and the first adapter is used when
         // none matches.
         if (Device.Device.TapNetworkAdapters.Count > 0)
         {
            eoeConfigurationDlg.Installed = true;
            eoeConfigurationDlg.UseEoeEndpoint = Device.Device.SettingsData.Settings.EoeUseEndPointDriver;
            eoeConfigurationDlg.NetworkAdapters = new List<CfgMasterGeneralViewModel.NetworkAdapterProperties>();
            foreach (NetworkInterface networkInterface in Device.Device.TapNetworkAdapters)
            {
               var networkAdapterProp = new CfgMasterGeneralViewModel.NetworkAdapterProperties(networkInterface);
               eoeConfigurationDlg.NetworkAdapters.Add(networkAdapterProp);
               if (networkInterface.Id.Equals(Device.Device.SettingsData.Settings.EoeConnectionName))
                  eoeConfigurationDlg.AssignedNetworkAdapter = networkAdapterProp;
            }
            if (eoeConfigurationDlg.AssignedNetworkAdapter == null && eoeConfigurationDlg.NetworkAdapters.Count > 0)
               eoeConfigurationDlg.AssignedNetworkAdapter = eoeConfigurationDlg.NetworkAdapters[0];
         }
         dlgService.ShowDialog(MainDialogVm, eoeConfigurationDlg);
         // Settings are written only on OK with an adapter selected.
         if (eoeConfigurationDlg.DialogResult != DialogResult.EOk || eoeConfigurationDlg.AssignedNetworkAdapter == null)
            return;

         Device.Device.SettingsData.Settings.EoeUseEndPointDriver = eoeConfigurationDlg.UseEoeEndpoint;
         Device.Device.SettingsData.Settings.EoeConnectionName = eoeConfigurationDlg.AssignedNetworkAdapter.NetworkAdapter.Id;
         // Writes the updated settings object back through SettingsData.
         Device.Device.SettingsData.Write(Device.Device.SettingsData.Settings);

      }

      public bool CanClearErrorCounters
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            // Clearing counters needs a live bus, so it requires diagnose mode and excludes
            // capture-file replay.
            return (MainDialogVm.CurrOpMode == OperationMode.EDiagnose && IsNotCaptureFileMode);
         }
      }

      public void ClearErrorCounters()
      {
         if (IsDisposing) return;
         // Success shows message 335. Failure shows error 336 with the device's last error text
         // and code.
         if (Device.Device.ClearAllSlaveErrorCounters())
         {
            ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
               LangMan[335].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
         }
         else
         {
            ShowMasterError(336);
         }
      }

      /// <summary>
      /// Same flow as ClearErrorCounters, but this call clears the bus diagnosis counters. It
      /// checks only IsDisposing before calling the device.
      /// </summary>
      public void ClearBusDiagnosisCounters()
      {
         if (IsDisposing) return;
         if (Device.Device.ClearBusDiagnosisCounters())
         {
            ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
               LangMan[335].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
         }
         else
         {
            ShowMasterError(336);
         }
      }

      public bool CanEnablePerfMonitoring
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            return (MainDialogVm.CurrOpMode == OperationMode.EDiagnose && IsNotCaptureFileMode);
         }
      }

      public void EnablePerfMonitoring()
      {
         if (!CanEnablePerfMonitoring) return;
         if (Device.Device != null && _diagPerfMonitoringMenu != null)
         {
            // Passes the menu item's current check state to the device, so the checkbox decides
            // whether monitoring is switched on or off.
            Device.Device.PerformanceMonitoring(_diagPerfMonitoringMenu.IsChecked);
         }
      }

      public bool CanSaveSnapshot
      {
        get
        {
            if (IsDisposing)
            {
                return false;
            }
            // A manual save is blocked while automatic mode is enabled. The notification handler
            // uses CanSaveSnapshotInt instead, so automatic saves still run in that mode.
            if (Device.Device.EnableAutomaticMode == true)
            {
                return false;
            }
            return CanSaveSnapshotInt;
        }
      }

      private bool CanSaveSnapshotInt
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            return (MainDialogVm.CurrOpMode == OperationMode.EDiagnose && IsCaptureFileMode == false);
         }
      }

      /// <summary>
      /// Writes one diagnosis snapshot to the device's capture file. It fills in the IP address and
      /// folder defaults, names the file once per device, and stops automatic mode when the file's
      /// snapshot limit is reached. It then saves inside a cancellable progress dialog and logs the
      /// outcome.
      /// </summary>
      public bool SaveSnapshot()
      {
        if (!CanSaveSnapshotInt) return false;
        if (Device.Device == null) return false;
        bool success = false;

        // The IP address for the file name is the remote system's "IPAddress" value in ERemote
        // mode and "(local)" otherwise.
        if (ViewModelSettings.CaptureFileSettings.AddIpAddressToFileName)
        {
          EcDevice device = Device.Device;
          if (device.SettingsData.Settings.Mode == EcDeviceCfgSettings.MasterMode.ERemote)
          {
            ViewModelSettings.CaptureFileSettings.IpAddress = device.Emi.RemoteSystemGrp["IPAddress"].Value;
          }
          else
          {
            ViewModelSettings.CaptureFileSettings.IpAddress = "(local)";
          }
        }

        if (string.IsNullOrEmpty(ViewModelSettings.CaptureFileSettings.Folder))
        {
          ViewModelSettings.CaptureFileSettings.Folder = EcAppInstance.GlobalIoManager.GetCapturePath();
        }
        if (!Directory.Exists(ViewModelSettings.CaptureFileSettings.Folder))
        {
          Directory.CreateDirectory(ViewModelSettings.CaptureFileSettings.Folder);
        }

        // The capture file name is generated once and stored on the device, so later snapshots go
        // into the same file.
        if (string.IsNullOrEmpty(Device.Device.CaptureFileName))
        {
          Device.Device.CaptureFileName = ViewModelSettings.CaptureFileSettings.GenerateFileName();
        }

        // Check max state count
        if (File.Exists(Device.Device.CaptureFileName))
        {
          var captureFile = new EcCaptureFile(Device.Device.AppInstance, null);
          if (captureFile.Load(Device.Device.CaptureFileName))
          {
            // For example, with AutomaticMaxCount 10 and a file already holding 10 snapshots,
            // automatic mode is switched off and the next save time is cleared. The call returns
            // true without writing anything.
            if (captureFile.Snapshots.Count >= ViewModelSettings.CaptureFileCollectSettings.AutomaticMaxCount)
            {
              Logger.LogMsg(LogMsg.EStateFileOverwriteDisabled, Path.GetFileName(Device.Device.CaptureFileName));
              Device.Device.EnableAutomaticMode = false;
              Device.Device.NextSaveDeviceState = null;
              return true;
            }
          }
        }        

        // AutomaticModeActive acts as a "save in progress" flag. A second call while it is set
        // returns false, and NextAutoSaveSnapshot shows zeros during the save.
        if (Device.Device.AutomaticModeActive)
        {
          return false;
        }

        Device.Device.AutomaticModeActive = true;
        var cancel = !ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[5646].Text, () =>
        {
           success = Device.Device.SaveSnapshot(Device.Device.CaptureFileName, ViewModelSettings.CaptureFileCollectSettings);
        },
        showCancelMessage: true);
        // The flag is cleared before the cancel check, so a cancelled save does not block later
        // ones.
        Device.Device.AutomaticModeActive = false;

        if (cancel)
        { 
           return false;
        }

        if (success)
        {
          Logger.LogMsg(LogMsg.EStateFileWrite, Path.GetFileName(Device.Device.CaptureFileName));
        }
        else
        {
          Logger.LogMsg(LogMsg.EStateFileNotWriteable, Path.GetFileName(Device.Device.CaptureFileName));
        }
        return success;
      }

      public bool CanAutoSaveSnapshot
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            return (MainDialogVm.CurrOpMode == OperationMode.EDiagnose && IsCaptureFileMode == false);
         }
      }

      public void AutoSaveSnapshot()
      {
         // Toggles automatic saving. The menu check mark follows the new state, the schedule is
         // cleared so the next time is recomputed, and the UI properties and main menu are
         // refreshed.
         if (!CanAutoSaveSnapshot) return;
         if (Device.Device != null && DiagAutoSaveSnapshotMenu != null)
         {
            Device.Device.EnableAutomaticMode = !Device.Device.EnableAutomaticMode;
            DiagAutoSaveSnapshotMenu.IsChecked = Device.Device.EnableAutomaticMode;
            Device.Device.NextSaveDeviceState = null;
            OnPropertyChanged("IsAutoCaptureFileRecMode");
            OnPropertyChanged("NextAutoSaveSnapshot");
            MainDialogVm.Menu.Update("");
         }
      }

      public bool CanImportEni
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            return (MainDialogVm.CurrOpMode == OperationMode.EConfig);
         }
      }

      /// <summary>
      /// Replaces the device configuration with an imported ENI file, after confirming when slaves
      /// exist. The res variable first holds the open-dialog result and is then overwritten with
      /// the import result.
      /// </summary>
      public void ImportEni()
      {
        var dlgService = ServiceLocator.Resolve<IDialogService>();

        if (Device.Device.Slaves.Count > 0)
        {
           if (dlgService.ShowMessageBox(MainDialogVm,
              LangMan[5620].Text, EcDefaultSettings.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
           {
              return;
           }
        }

        IOpenFileDialog openFileDialog = new OpenFileDialogViewModel();
        openFileDialog.FileName = "eni.xml";
        openFileDialog.Filter = string.Format(LangMan[342].Text, "xml");
        openFileDialog.Title = LangMan[5613].Text; //"Import ENI File";
        var res = dlgService.ShowOpenFileDialog(MainDialogVm, openFileDialog);
        if (!res)
        {
           return;
        }
        ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[5621].Text, 
                                           () =>                                         
                                           {
                                              res = Device.Device.ImportEni(openFileDialog.FileName, true);
                                           },
                                           showCancelMessage: false);
        if (!res)
        {
           dlgService.ShowMessageBox(MainDialogVm,
              MainDialogVm.LangMan[5642].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
           return;
        }
        // Dependencies are refreshed only after a successful import.
        Device.UpdateDependencies(true);
      }

      /// <summary>
      /// Handles every notification from the device wrapper. It rebuilds the tree and selects nodes
      /// when slaves, slots or modules change, and refreshes icons, connection state, topology,
      /// snapshots and performance exports in diagnose mode. It then forwards the notification to
      /// every page and to the root slave. Some early returns skip the forwarding: connection lost,
      /// missing performance data, and a cancelled CSV save dialog.
      /// </summary>
      private void GenericNotificationHandler(object sender, GenericNotificationEventArgs e)
      {
         if (IsDisposing) return;
         if (MainDialogVm == null) return;
         NotificationCode code = e.Code;
         object data = e.Data;
         string[] msgs = e.Msgs;
         // The code and data are expanded into individual notification elements, which the
         // sections below filter by code.
         NotificationElem[] notifications = EcNotifier.GetAllNotifications(code, data);

         if (code == NotificationCode.EOnUpdateTree)
         {
            UpdateChildren();
            var changes = notifications.Where(c => c.Code == NotificationCode.EOnAddSlave).ToList();
            // The new slave is selected only when exactly one was added. With several additions,
            // the selection restored by UpdateChildren stays.
            if (changes.Count == 1)
            {
               // scroll to changed device
               SlaveViewModel vm = FindViewModel((EcSlave)changes[0].Data);
               if (vm != null)
               {
                  MainDialogVm.SelectNode(vm);
               }
            }
         }
         
         if (MainDialogVm.CurrOpMode == OperationMode.EConfig)
         {
            var changes = notifications.Where(c => c.Code == NotificationCode.EOnRemoveSlave).ToList();
            if (changes.Count == 1)
            {
               // The removal notification carries a List<EcSlave>, and the element at index 1 is
               // the node to select. When it is null or the root slave, the device node itself is
               // selected.
               EcSlave slave = ((List<EcSlave>)changes[0].Data)[1];

               if (slave != null && !slave.IsRootSlave)
               {
                  SlaveViewModel vm = FindViewModel(slave);
                  if (vm != null)
                  {
                     MainDialogVm.SelectedTreeNode = vm;
                  }
               }
               else
               {
                  MainDialogVm.SelectedTreeNode = this;
               }
            }
            changes = notifications.Where(c => c.Code == NotificationCode.EOnClearSlot || c.Code == NotificationCode.EOnClearAndMoveSlot).ToList();
            if (changes.Count == 1)
            {
               // Slot notifications carry object[2] as {slot, slave}. The selection moves only
               // while a slot node is selected, so the user's focus on other nodes is kept.
               object[] objs = changes[0].Data as object[];
               if (objs != null && objs.Length == 2)
               {
                  if (MainDialogVm.SelectedTreeNode is MdpSlotViewModel)
                  {
                     MdpSlotViewModel vm = FindViewModel((EcSlave)objs[1], (EcSlaveCfgMdp.Slot)objs[0]);
                     if (vm != null)
                     {
                        MainDialogVm.SelectNode(vm);
                     }
                  }
               }
            }

            changes = notifications.Where(c => c.Code == NotificationCode.EOnAssignAndMoveSlot || c.Code == NotificationCode.EOnAssignSlot).ToList();
            if (changes.Count == 1)
            {
               object[] objs = changes[0].Data as object[];
               if (objs != null && objs.Length == 2)
               {
                  if (MainDialogVm.SelectedTreeNode is MdpSlotViewModel)
                  {
                     EcSlave slave = (EcSlave)objs[1];
                     EcSlaveCfgMdp.Slot slot = (EcSlaveCfgMdp.Slot)objs[0];
                     TreeViewSubItemViewModel vm = null;

                     // select the module since it is inserted at the position before $slot
                     EcSlaveCfgMdp.Slot insertedSlot = slave.MdpData.Slots.FirstOrDefault(s => s.Nr == slot.Nr - 1);
                     // For example, a notification for slot Nr 4 selects the module in slot Nr 3.
                     // When no such slot or view model exists, the slave node is selected instead.
                     if (insertedSlot != null)
                     {
                        vm = FindViewModel(slave, insertedSlot);
                     }

                     // module that has been selected by slot before is not valid anymore
                     if (vm == null)
                     {
                        vm = FindViewModel(slave);
                     }

                     if (vm != null)
                     {
                        MainDialogVm.SelectNode(vm);
                     }
                  }
               }
            }
         }

         if (MainDialogVm.CurrOpMode == OperationMode.EDiagnose)
         {
            if (code == NotificationCode.EMasterError ||
                code == NotificationCode.EMasterWarn ||
                code == NotificationCode.EMasterStateChanged)
            {
               // update state icons
               var bmp = Icon;
               // WPF images are DispatcherObjects, and a frozen image has no Dispatcher. In that
               // case the state refresh is skipped.
               if (bmp != null && bmp.Dispatcher != null)
               {
                  UpdateChildrenState();
               }
            }
            if (code == NotificationCode.EConnectionLost)
            {
                // The message and the switch to configuration mode appear only if the wrapper is
                // not already disconnected. The return also skips forwarding to pages and the root
                // slave.
                if (Device.State != EcMasterUnitState.EDisconnected)
                {
                    ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                        LangMan[1054].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                    MainDialogVm.SetMode(OperationMode.EConfig);
                }
                return;
            }
            if (code == NotificationCode.EBusTopologyChanged)
            {
               ReloadBusTopology();
            }
            // Uses the internal check so snapshots requested by the device are saved even while
            // automatic mode blocks the manual command.
            if (code == NotificationCode.EOnSaveSnapshot && CanSaveSnapshotInt)
            {
               SaveSnapshot();
            }
            if (code == NotificationCode.EOnPerformanceMeasured)
            {
               // Measurement results arrive as rows of strings. The user picks a CSV file, and
               // cancelling the dialog returns without forwarding.
               string[][] values = data as string[][];
               if (values == null)
               {
                  return;
               }
               ISaveFileDialog saveFileDialog = new SaveFileDialogViewModel();
               saveFileDialog.FileName = "PerformanceMonitoring.csv";
               saveFileDialog.Filter = LangMan[258].Text;
               saveFileDialog.Title = LangMan[257].Text;
               var dlgService = ServiceLocator.Resolve<IDialogService>();

               if (!dlgService.ShowSaveFileDialog(MainDialogVm, saveFileDialog))
               {
                  return;
               }
               EcCore.EcExportVariables.CsvHelper.Write(saveFileDialog.FileName, values);
            }

         }

         // send device notifications to all child view models
         foreach (var viewModel in ViewModels)
         {
            if (viewModel.Value != null)
            {
               // Pages receive the messages joined with newlines, while the root slave receives
               // the raw array.
               viewModel.Value.OnGenericDeviceNotification(code, data, msgs == null ? null : string.Join(Environment.NewLine, msgs));
            }
         }

         if (RootSlaveVm != null)
         {
            RootSlaveVm.NotifyGenericDeviceNotification(code, data, msgs);
         }         
      }

      public void UpdateNodeText()
      {
         // The root slave shows only the device name, without the connection suffix.
         Text = DeviceName + ConnectedString;
         RootSlaveVm.Text = DeviceName;
         OnPropertyChanged("DeviceName");
      }

      /// <summary>
      /// Sets the device icon from the "GeneralDiag" page's master state and the text color from
      /// the bus mismatch state. It then refreshes the topology view and every node below.
      /// </summary>
      public void UpdateChildrenState()
      {
         BitmapImage icon;
         if (MainDialogVm.CurrOpMode == OperationMode.EDiagnose)
         {
            // Get root slave state
            switch (((DiagGeneralViewModel)ViewModels["GeneralDiag"]).CurrentStateAsEnum)
            {
               // Only Preop, Safeop and Op have their own icons. Every other state, including Init
               // and unknown, uses the Init icon.
               case EcEtherCatState.EPreop:
                  icon = DiagDevicePreOpIcon;
                  break;
               case EcEtherCatState.ESafeop:
                  icon = DiagDeviceSafeOpIcon;
                  break;
               case EcEtherCatState.EOp:
                  icon = DiagDeviceOpIcon;
                  break;
               default:
                  icon = DiagDeviceInitIcon;
                  break;
            }
         }
         else
         {
            icon = DefaultImg;
         }
         Icon = icon;

         SolidColorBrush textColor;
         if (MainDialogVm.CurrOpMode == OperationMode.EDiagnose)
         {
            // In diagnose mode a bus mismatch colors the text with the warning color and sets
            // tooltip 5627.
            if (Device.Device.IsBusMisMatch)
            {
               textColor = DiagDeviceWarnColor;
               ToolTip = LangMan[5627].Text;
            }
            else
            {
               textColor = DiagDeviceDefaultColor;
            }
         }
         else
         {
            textColor = DiagDeviceDefaultColor;
         }
         TextColor = textColor;

         MainDialogVm.UpdateTopologyView(this, true);
         UpdateChildrenState(this);
      }

      /// <summary>
      /// Depth-first: each node updates its own state before its children.
      /// </summary>
      public void UpdateChildrenState(TreeViewSubItemViewModel slave)
      {
         slave.UpdateSlaveState();
         foreach (TreeViewSubItemViewModel child in slave.Children)
         {
            UpdateChildrenState(child);
         }
      }

      public void BuildContextMenu()
      {
         BuildCfgModeContextMenu();
         BuildDiagModeContextMenu();
      }

      private void BuildDiagModeContextMenu()
      {
         // The list is cleared first, so calling this again rebuilds the menu instead of appending
         // to it.
         IList<MenuItemViewModel> contextItems = _diagContextMenu.MenuItems;

         contextItems.Clear();
         contextItems.Add(new MenuItemViewModel { FallbackText = "Network-Mismatch-Analyzer", LanguageId = 51, Command = ShowMasterDiffCommand });
         contextItems.Add(new MenuItemViewModel { FallbackText = "Line Crossed Analyzer", Command = ShowLineCrossedAnalyzerCommand });
         contextItems.Add(new MenuItemViewModel { FallbackText = "Clear Error Counters", LanguageId = 52, Command = ClearErrorCountersCommand });
         
         // The capture-file items appear only when the main dialog shows capture-file features.
         // The snapshot chooser is added only in capture-file mode with a loaded capture file and
         // a configured path.
         if (MainDialogVm.IsCaptureFileVisible)
         {
            contextItems.Add(MenuItemViewModel.Separator);
            contextItems.Add(new MenuItemViewModel { FallbackText = "Save Diagnosis Data", LanguageId = 1075, Command = SaveSnapshotCommand });
            DiagAutoSaveSnapshotMenu = new MenuItemViewModel { FallbackText = "Auto Save Diagnosis Data", LanguageId = 1076, IsCheckable = true, Command = AutoSaveSnapshotCommand };
            contextItems.Add(DiagAutoSaveSnapshotMenu);
            if (Device.Device.CaptureFile != null &&
               Device.Device.SettingsData.Settings.Mode == EcDeviceCfgSettings.MasterMode.ECaptureFile &&
               !string.IsNullOrEmpty(Device.Device.SettingsData.Settings.CaptureFile))
            {
               SelectSnapshotMenuItem = new MenuItemViewModel() { FallbackText = "Select Diagnosis Data", LanguageId = 1077 };
               // The array is sized to the snapshot count and filled by each snapshot's list
               // index.
               Snapshots = new string[Device.Device.CaptureFile.Snapshots.Count];
               foreach (var captureFileSnapshot in Device.Device.CaptureFile.Snapshots)
               {
                  var snapshot = captureFileSnapshot;
                  // idx is declared inside the loop body, so each RelayCommand lambda captures its
                  // own index rather than a shared variable.
                  int idx = Device.Device.CaptureFile.Snapshots.IndexOf(snapshot);
                  SelectSnapshotMenuItem.MenuItems.Add(new MenuItemViewModel{
                     Text = captureFileSnapshot.DateTime.ToString(),
                     IsCheckable = true,
                     Param = captureFileSnapshot,
                     IsChecked = Device.Device.CaptureFile.CurrentSnapshot == captureFileSnapshot,
                     Command = new RelayCommand(param=>SelectSnapshot(idx))
                  });
                  Snapshots[idx] = captureFileSnapshot.DateTime.ToString();
                  if (Device.Device.CaptureFile.CurrentSnapshot == snapshot)
                  {
                     Snapshot = Snapshots[idx];
                  }
               }
               OnPropertyChanged("Snapshots");
               OnPropertyChanged("Snapshot");
               contextItems.Add(SelectSnapshotMenuItem);
            }

         }
         contextItems.Add(MenuItemViewModel.Separator);
         _diagPerfMonitoringMenu = new MenuItemViewModel { FallbackText = "Enable Performance Monitoring", LanguageId = 209, MenuIconFromRessources = "diag32x32.png", IsCheckable = true, Command = EnablePerfMonitoringCommand };
         contextItems.Add(_diagPerfMonitoringMenu);

         // Plugins receive the finished menu last and can add or change items.
         MainDialogVm.PluginManager.UpdateMenu(EcViewPluginBase.EMenuType.EDiagDevice, _diagContextMenu);
      }

      private void UpdateSnapshotContextMenu()
      {
         // Re-checks only the items whose Param holds a snapshot, so the item matching
         // CurrentSnapshot ends up as the only checked snapshot item.
         foreach (var menu in SelectSnapshotMenuItem.MenuItems)
         {
            var snapshot = menu.Param as EcCaptureFile.Snapshot;
            if (snapshot != null)
            {
               menu.IsChecked = Device.Device.CaptureFile.CurrentSnapshot == snapshot;
            }
         }
      }

      /// <summary>
      /// Works only in capture-file mode. The index selects from both CaptureFile.Snapshots and
      /// Snapshots, so they must stay in the same order.
      /// </summary>
      public bool SelectSnapshot(int idx)
      {
         if (!IsCaptureFileMode) return false;
         if (Device.Device != null && Device.Device.CaptureFile != null)
         {
            // Order: switch the device's snapshot, update the displayed text and check marks,
            // notify the main dialog, then reload the topology from the new snapshot.
            Device.Device.CaptureFile.CurrentSnapshot = Device.Device.CaptureFile.Snapshots[idx];
            Snapshot = Snapshots[idx];
            UpdateSnapshotContextMenu();
            MainDialogVm.OnSelectedSnapshot();
            ReloadBusTopology();
            return true;
         }
         return false;
      }

      private void ReloadBusTopology()
      {
          // Reinitializes the device cache, then scans with scanBus false (second argument true)
          // and forces a full refresh of the main dialog.
          ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[1059].Text, () =>
                                                                        {
                                                                           Device.Device.InitCache();
                                                                        },
                                                                        showCancelMessage: false);

          ScanWithProgress(false, true);
          MainDialogVm.ForceRefresh(true);
      }

      private void BuildCfgModeContextMenu()
      {
         IList<MenuItemViewModel> contextItems = _cfgContextMenu.MenuItems;

         contextItems.Clear();
         contextItems.Add(new MenuItemViewModel { FallbackText = "Scan EtherCAT Bus", LanguageId = 200, MenuIconFromRessources = "scan.png", Command = ScanCommand });
         contextItems.Add(MenuItemViewModel.Separator);
         contextItems.Add(new MenuItemViewModel { FallbackText = "Append Slave", LanguageId = 210, InputGestureText = "Ins", MenuIconFromRessources = "append.png", Command = AppendCommand });
         contextItems.Add(new MenuItemViewModel { FallbackText = "Remove Master Unit", LanguageId = 203, InputGestureText = "Del", MenuIconFromRessources = "remove.png", Command = RemoveCommand });
         contextItems.Add(MenuItemViewModel.Separator);
         contextItems.Add(new MenuItemViewModel { FallbackText = "Paste Slave", LanguageId = 215, InputGestureText = "Ctrl+V", MenuIconFromRessources = "paste.png", Command = PasteCommand });
         contextItems.Add(MenuItemViewModel.Separator);
         contextItems.Add(new MenuItemViewModel { FallbackText = "Expand All", LanguageId = 255, MenuIconFromRessources = "edit.png", Command = ExpandAllCommand });
         contextItems.Add(new MenuItemViewModel { FallbackText = "Collapse All", LanguageId = 256, MenuIconFromRessources = "edit.png", Command = CollapseAllCommand });
         contextItems.Add(MenuItemViewModel.Separator);
         contextItems.Add(new MenuItemViewModel { FallbackText = "Export ENI", LanguageId = 204, InputGestureText = "Ctrl+E", MenuIconFromRessources = "export.png", Command = GenerateEniCommand });
         // The EniBuilder and ESI2C export items appear only when a root slave exists and the main
         // dialog enables the matching feature.
         if (RootSlaveVm != null)
         {
           if (MainDialogVm.EnableEniBuilderSupport || MainDialogVm.EnableEsi2CSupport)
           {
             if (MainDialogVm.EnableEniBuilderSupport)
             {
               contextItems.Add(new MenuItemViewModel { FallbackText = "Export EniBuilder Configuration", LanguageId = 206, MenuIconFromRessources = "export.png", Command = ExportEniBuilderConfigCommand });
             }
             if (MainDialogVm.EnableEsi2CSupport)
             {
               contextItems.Add(new MenuItemViewModel { FallbackText = "Export ESI2C C-Header", LanguageId = 247, MenuIconFromRessources = "export.png", Command = ExportEsi2CHeaderCommand });
             }
           }
         }
         contextItems.Add(new MenuItemViewModel { FallbackText = "Import ENI", LanguageId = 245, MenuIconFromRessources = "open.png", Command = ImportEniCommand });
         contextItems.Add(MenuItemViewModel.Separator);
         contextItems.Add(new MenuItemViewModel { FallbackText = "Change Master Unit", LanguageId = 243, MenuIconFromRessources = "edit.png", Command = ChangeMasterUnitCommand });
         contextItems.Add(new MenuItemViewModel { FallbackText = "Edit Topology", LanguageId = 251, MenuIconFromRessources = "edit.png", Command = EditTopologyCommand });
         contextItems.Add(new MenuItemViewModel { FallbackText = "EoE Endpoint", Command = ShowEoeEndpointCommand });

         // As with the diagnosis menu, plugins adjust the finished configuration menu.
         MainDialogVm.PluginManager.UpdateMenu(EcViewPluginBase.EMenuType.EConfigDevice, _cfgContextMenu);
      }

      /// <summary>
      /// Rebuilds the device's direct child nodes from the slave tree. Existing slave view models
      /// are reused through a mapping taken before Children is cleared, so their state survives.
      /// Children are built from the flat or classic slave view depending on the main dialog's tree
      /// style. The previous selection is restored at the end.
      /// </summary>
      public void UpdateChildren(bool onChangeTreeStyle = false)
      {
          TreeViewSubItemViewModel selectedNmOld = MainDialogVm.SelectedTreeNode;

         // The mapping must be collected before Children.Clear, because it is built by walking the
         // current children.
         var mapping = GetViewModelMapping();
         // Pending cut marks are reset and the clipboard is cleared, since the rebuilt nodes would
         // no longer match the cut data.
         ResetCutClipboardData();
         Children.Clear();

         // A dirty process image is rebuilt first, with a wait cursor shown during the rebuild.
         if (Device.Device.ProcessImage.IsDirty)
         {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            Device.Device.ProcessImage.AutoRebuild();
            System.Windows.Input.Mouse.OverrideCursor = null;
         }

         SlaveTreeNode slaveTreeNode = Device.SlavesAsClassicView;
         if (MainDialogVm.CurrentTreeStyle == ETreeStyle.EFlatMode)
         {
            slaveTreeNode = Device.SlavesAsFlatView;
         }
         foreach (SlaveTreeNode treeNode in slaveTreeNode.Children)
         {
            SlaveViewModel svm;
            EcSlave slave = treeNode.Slave;
            if (mapping == null || !mapping.ContainsKey(slave))
            {
               // New nodes become MdpSlaveViewModel only for MDP-capable slaves that are not
               // imported safety slaves and have no E-Bus output ports. All other slaves get a
               // plain SlaveViewModel.
               if (slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMdp) && !slave.IsImportedSafetySlave 
                  && !slave.HasEbusOutputPorts)
               {
                  svm = MdpSlaveViewModel.Create(treeNode, this);
               }
               else
               {
                  svm = SlaveViewModel.Create(treeNode, this);
               }
            }
            else
            {
               svm = mapping[slave];
            }

            svm.Update(treeNode, this, mapping);
            // The device node is expanded only when at least one child is added.
            IsExpanded = true;
            Children.Add(svm);
         }
         MainDialogVm.UpdateDeviceContextMenu();

         // A change of tree style skips the topology-view refresh.
         if (!onChangeTreeStyle)
         {
            MainDialogVm.UpdateTopologyView();
         }

         MainDialogVm.UpdateStatusBar();
         UpdateNodeText();

          // Restore old selection
          if (selectedNmOld != null)
          {
              MainDialogVm.SelectNode(selectedNmOld);
          }
      }

      public void ResetCutClipboardData()
      {
         List<EcSlave> slaves;
         // When slaves are pending for cut, their text colors are reset and the slave clipboard is
         // cleared.
         if (SlaveViewModel.EcClipboard.GetLocalData(out slaves))
         {
            ChangeColorOfPendingCutSlaves(true);
            SlaveViewModel.EcClipboard.Clear();
            return;
         }
         EcSlave slave;
         EcSlaveCfgMdp.Slot slot;
         if (MdpSlotViewModel.EcClipboard.GetLocalData(out slave, out slot))
         {
            ChangeColorOfPendingCutSlot(true);
            SlaveViewModel.EcClipboard.Clear();
         }
      }

      /// <summary>
      /// Colors the slaves pending for cut on this device: black when reset is true, light gray
      /// when it is false.
      /// </summary>
      public void ChangeColorOfPendingCutSlaves(bool reset = true)
      {
         List<EcSlave> slaves = SlaveViewModel.EcClipboard.GetSlavesForCut(Device.Device);
         if (slaves == null)
         {
            return;
         }
         foreach (EcSlave slave in slaves)
         {
            SlaveViewModel svm = FindViewModel(slave);
            if (svm != null)
            {
               svm.TextColor = reset ? Brushes.Black : Brushes.LightGray;
            }
         }
      }

      /// <summary>
      /// Same as ChangeColorOfPendingCutSlaves, but for a single module slot. It does nothing
      /// unless the slot's slave has an MdpSlaveViewModel that contains the slot.
      /// </summary>
      public void ChangeColorOfPendingCutSlot(bool reset = true)
      {
         EcSlave slave;
         EcSlaveCfgMdp.Slot slot;
         if (!MdpSlotViewModel.EcClipboard.GetLocalData(out slave, out slot))
         {
            return;
         }
         MdpSlaveViewModel svm = FindViewModel(slave) as MdpSlaveViewModel;
         if (svm == null)
         {
            return;
         }
         MdpSlotViewModel modvm = svm.FindViewModel(slot);
         if (modvm != null)
         {
            modvm.TextColor = reset ? Brushes.Black : Brushes.LightGray;
            MainDialogVm.UpdateDeviceContextMenu();
         }
      }

      /// <summary>
      /// Writes the device's ENI to a file and then calls EcTestScriptManager.Gen for that path.
      /// Exceptions are logged as internal errors and return false, and the file stream is closed
      /// in all cases.
      /// </summary>
      public bool GenerateEni(string filename)
      {
         Stream fs = null;
         try
         {
            using (var memstr = new MemoryStream())
            {
               // The ENI is generated in memory first, so a failed generation leaves no file
               // behind. FileMode.Create replaces an existing file only after generation succeeds.
               if (!GenerateEni(memstr, filename))
               {
                  return false;
               }

               memstr.Position = 0;
               fs = File.Open(filename, FileMode.Create, FileAccess.Write);
               EcXmlUtility.CopyStream(memstr, fs);

               EcTestScriptManager.Gen(filename);
               return true;
            }
         }
         catch (Exception e)
         {
            Logger.LogMsg(LogMsg.EInternalError, e.Message);
            return false;
         }
         finally
         {
            if (fs != null) fs.Close();
         }
      }

      /// <summary>
      /// Shows message 344 when any error state is set, except those listed in ignored. In admin
      /// mode the caller may continue after the message; otherwise it returns false.
      /// </summary>
      public bool CheckErrorStates(EcCore.EcErrorStates.EErrorState[] ignored = null)
        {
            if (MainDialogVm.ErrorStates.IsErrorStateSet(ignored))
            {
                ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                  LangMan[344].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);

                if (MainDialogVm.EnableAdminMode)
                {
                    // proceed with generate eni
                    return true;
                }
                return false;
            } 
            return true;
        }

      /// <summary>
      /// Writes the ENI into the stream and logs success or failure under eniName, which only
      /// labels the log entries.
      /// </summary>
      public bool GenerateEni(Stream outStream, string eniName)
      {
         if (Device.Device.GenerateEni(outStream))
         {
            Logger.LogMsg(LogMsg.EEniGenerated, eniName);
            return true;
         }
         Logger.LogMsg(LogMsg.EEniGenerationFailed, eniName);
         return false;
      }

      /// <summary>
      /// Connects only in ELocal, ERemote and ECaptureFile modes. A failed attempt that was not cancelled
      /// shows error 320 and resets the connection.
      /// </summary>
      public bool Connect()
      {
         // A null device returns false, and an already connected device returns true without any
         // dialog.
         if (Device.Device == null) return false;
         if (Device.Device.IsConnected) return true;

         if (CurrentMode != EcDeviceCfgSettings.MasterMode.ELocal &&
             CurrentMode != EcDeviceCfgSettings.MasterMode.ERemote &&
             CurrentMode != EcDeviceCfgSettings.MasterMode.ECaptureFile)
         {
            return false;
         }

         bool connectCanceled;
         if (ConnectWithProgress(out connectCanceled))
         {
            ConnectedString = string.Format(" <{0}>", LangMan[1052].Text);
            return true;
         }

         if (connectCanceled)
         {
            return false;
         }

         ShowMasterError(320);
         Device.Disconnect();
         return false;
      }

      /// <summary>
      /// The out flag separates a cancelled connection from a failed one. Only a failure makes
      /// Connect show error 320.
      /// </summary>
      bool ConnectWithProgress(out bool wasCancelPressed)
      {
         wasCancelPressed = false;
         var connRes = false;
         if (!ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[1051].Text, () =>
                                                                         {
                                                                            connRes = Device.Connect();
                                                                         },
                                                                         showCancelMessage: true))
         {
            wasCancelPressed = true;
            return false; // conection process has been cancelled
         }
         return connRes;
      }

      bool CanDisconnect
      {
         get
         {
            if (IsDisposing) return false;
            if (IsMultiSelection) return false;
            // Disconnecting is offered in every mode except EOffline, with a single selection.
            return (CurrentMode != EcDeviceCfgSettings.MasterMode.EOffline);
         }
      }

      /// <summary>
      /// EOffline mode has no connection to close. The call still returns true.
      /// </summary>
      public bool Disconnect()
      {
         if (CurrentMode != EcDeviceCfgSettings.MasterMode.EOffline)
         {
            ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[1057].Text, () =>
                                                                        {
                                                                           Device.Disconnect();
                                                                        },
                                                                        showCancelMessage: false);
            // The suffix is cleared after the progress dialog closes.
            ConnectedString = "";
         }
         return true;
      }

      /// <summary>
      /// Brings the master to a configured state: from a local ENI in ELocal, via fallback rules in
      /// ERemote, otherwise by generating and sending an ENI. It then scans, optionally goes to Op,
      /// and shows warnings. Returns false on any failure shown to the user.
      /// </summary>
      public bool Configure()
      {
         var scanRequired = true;
         var isFallback = false;
         var localEniConfigured = false;
         if (CurrentMode == EcDeviceCfgSettings.MasterMode.ELocal)
         {
            // In ELocal with the EcLyser mode or local ENI files enabled, the local ENI file is
            // sent. Success marks the run as a fallback and skips the ENI generation below.
            if (ViewModelSettings.UseEcLyserMode || MainDialogVm.EnableLocalEniFile)
            {
               var success = false;
               ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[1056].Text, () =>
                                                                           {
                                                                              success = ConfigureMasterWithLocalEniFile();
                                                                           },
                                                                           showCancelMessage: false);
               if (!success)
               {
                  ShowMasterError(5608); // "Could not transmit EtherCAT-Configuration to EtherCAT Master."
                  return false;
               }
               isFallback = true;
               localEniConfigured = true;
            }
         }

         if (CurrentMode == EcDeviceCfgSettings.MasterMode.ERemote)
         {
            // Same remote fallback rules as in Scan. In addition, an empty slave list disables the
            // configuration pass.
            if (Device.Device.GetConfigCheckSum() != 0)
            {
               scanRequired = false;
               isFallback = true;
            }
            if (scanRequired && Device.Device.IsMasterVersionSmaller("02.04.02.07", true))
            {
               scanRequired = false;
               isFallback = true;
            }
            else if (scanRequired && Device.Device.IsMasterVersionSmaller("02.05.01.00", true) && Device.GetMasterState() > EcEtherCatState.EUnknown)
            {
               scanRequired = false;
               isFallback = true;
            }
            // With no slaves configured in ERemote mode, no configuration pass is made.
            if (Device.Device.Slaves.Count == 0)
            {
               scanRequired = false;
            }
         }

         EConfigureMasterError masterConfigureResult;
         if (!localEniConfigured && scanRequired)
         {
            // With no slaves configured, the bus is scanned first so that there is a topology to
            // configure.
            if (Device.Device.Slaves.Count == 0)
            {
               if (!ScanWithProgress(true))
               { 
                  return false;
               }
            }
            // When error states are set, the master gets the device-generated Preop configuration
            // and the bus is rescanned. On success the state is set to Preop and warning 5619 is
            // shown.
            if (MainDialogVm.ErrorStates.IsErrorStateSet(null))
            {
               // scan busdevice
               if (ConfigureMasterWithProgress(true) == EConfigureMasterError.ESuccess && ScanWithProgress(false, true))
               {
                  Device.Device.SetMasterState(EcEtherCatState.EPreop);
                  ShowMasterError(5619);// msg.5619: "Config does not fit to connected topology. The current topology has been imported."
                  return true;
               }
               ShowMasterError(5608); // "Could not transmit EtherCAT-Configuration to EtherCAT Master."
               return false;
            }

            masterConfigureResult = ConfigureMasterWithProgress(false);
            if (masterConfigureResult != EConfigureMasterError.ESuccess)
            {
               if (masterConfigureResult == EConfigureMasterError.EGenEniFailed)
               {
                  // When ENI generation failed, the same Preop fallback as above is tried, and
                  // success is reported with warning 5609.
                  if (ConfigureMasterWithProgress(true) == EConfigureMasterError.ESuccess && ScanWithProgress(false))
                  {
                     Device.Device.SetMasterState(EcEtherCatState.EPreop);
                     ShowMasterError(5609);// Generation of slave configuration failed: {0} (ErrCode: 0x{1:X}) -> Config does not fit to connected topology. The topology has been imported.
                     return true;
                  }
                  ShowMasterError(5608); // "Could not transmit EtherCAT-Configuration to EtherCAT Master."
                  return false;
               }
               else
               {
                  // Code 0x98110127 gets its own message 5645 instead of the general transmit
                  // error 5608.
                  if (Device.Device.LastErrorCode == 0x98110127)
                  {
                     ShowMasterError(5645); // "The file local_eni_file is located on a different hardware file system."
                     return false;
                  }

                  ShowMasterError(5608); // "Could not transmit EtherCAT-Configuration to EtherCAT Master."
                  return false;
               }
            }
         }

         // The state before the scan is kept to detect below whether the scan moved the master out
         // of EUnknown.
         EcEtherCatState masterState = Device.GetMasterState();
         if (!ScanWithProgress(false, isFallback))
         {
            return false;
         }

         // If the master started in EUnknown and is above EInit after the scan, it is set back to
         // EInit. Failing that shows 5611 and aborts.
         if (scanRequired && masterState == EcEtherCatState.EUnknown && Device.GetMasterState() > EcEtherCatState.EInit)
         {
            if (!Device.Device.SetMasterState(EcEtherCatState.EInit))
            {
               ShowMasterError(5611);
               return false;
            }
         }

         // The switch to Op is attempted only when a configuration pass was required and the link
         // is up. It is also skipped on a bus mismatch, on crossed lines, and in capture-file
         // replay.
         if (scanRequired && Device.Device.IsLinkConnected && !Device.Device.IsBusMisMatch &&
             !Device.Device.IsLineCrossed && IsNotCaptureFileMode)
         {
            // try to switch to safeop if link is up
            if (ViewModelSettings.UseEcLyserMode)
            {
               _setToOperational = 1;
            }

            // Asks only while the answer is still -1. For example, answering No stores 0, and
            // later Configure calls neither ask nor switch. The EcLyser mode forces 1 without
            // asking.
            if (_setToOperational == -1)
            {
               _setToOperational = 0;
               if (ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                    LangMan[328].Text, EcDefaultSettings.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
               {
                  _setToOperational = 1;
               }
            }
            if (_setToOperational == 1)
            {
               SetMasterStateWithProgress(EcEtherCatState.EOp);
            }
         }
         // show warnings
         if (Device.Device.IsBusMisMatch && !Device.Device.IsLineCrossed)
         {
             ShowMasterError(4112); // Network-Mismatch occured. Parts of configured network cannot be reached. Check network.         
         }
         // A device that dropped its connection during configuration makes the call fail after
         // message 1054.
         if (Device.Device.State == EcMasterUnitState.EDisconnecting ||
             Device.Device.State == EcMasterUnitState.EDisconnected)
         {
            ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
               LangMan[1054].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
            return false;
         }

         return true;
      }

      /// <summary>
      /// Sets the master state inside a non-cancellable progress dialog. A failure is only logged
      /// as a warning with the error text, code and requested state.
      /// </summary>
      public bool SetMasterStateWithProgress(EcEtherCatState newState)
      {
         var success = false;
         ProgressDialogViewModelHelper.Show(MainDialogVm, LangMan[3340].Text, () =>
                                                                     {
                                                                        success = Device.Device.SetMasterState(newState);
                                                                     },
                                                                     showCancelMessage: false);
         if (!success)
         {
            Logger.LogMsg(LogLevel.EWarn, string.Format(LangMan[1061].Text, Device.Device.LastErrorText, Device.Device.LastErrorCode, newState));
         }
         return success;
      }

      /// <summary>
      /// Collects each SlaveViewModel below tvm keyed by its EcSlave. A device node contributes its
      /// root slave, and when the same slave appears more than once, the first node found
      /// depth-first is kept.
      /// </summary>
      void GetViewModelMapping(TreeViewSubItemViewModel tvm, Dictionary<EcSlave, SlaveViewModel> mapping)
      {
         var dvm = tvm as DeviceViewModel;
         if (dvm != null)
         {
            // Dictionary.Add throws on a duplicate key, so this line expects the root slave not to
            // be in the mapping yet.
            mapping.Add(dvm.RootSlaveVm.Slave, dvm.RootSlaveVm);
         }
         var svm = tvm as SlaveViewModel;
         if ((svm != null) && (!mapping.ContainsKey(svm.Slave)))
         {
            mapping.Add(svm.Slave, svm);
         }

         foreach (TreeViewSubItemViewModel child in tvm.Children)
         {
            GetViewModelMapping(child, mapping);
         }
      }

      /// <summary>
      /// Builds a fresh mapping on each call, so it reflects the tree as it is at that moment.
      /// </summary>
      public Dictionary<EcSlave, SlaveViewModel> GetViewModelMapping()
      {
         var mapping = new Dictionary<EcSlave, SlaveViewModel>();
         GetViewModelMapping(this, mapping);
         return mapping;
      }

      /// <summary>
      /// Walks the whole tree on every call and returns null when the slave has no node.
      /// </summary>
      public SlaveViewModel FindViewModel(EcSlave slave)
      {
         var mapping = new Dictionary<EcSlave, SlaveViewModel>();
         GetViewModelMapping(this, mapping);
         if (mapping.ContainsKey(slave))
         {
            return mapping[slave];
         }
         return null;
      }

      public MdpSlotViewModel FindViewModel(EcSlave slave, EcSlaveCfgMdp.Slot slot)
      {
         // Returns null when the slave's node is not an MdpSlaveViewModel, so the slot lookup runs
         // only on MDP slaves.
         MdpSlaveViewModel svm = FindViewModel(slave) as MdpSlaveViewModel;
         if (svm == null)
         {
            return null;
         }
         return svm.FindViewModel(slot);
      }

      #endregion
   }
}
