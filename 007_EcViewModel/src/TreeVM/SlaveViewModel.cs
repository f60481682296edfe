/*
 * Presents one slave node of the configuration tree and drives the slave operations offered in its
 * context menu. Instances come from Create: the constructor binds the SlaveTreeNode, icon, node
 * text and both context menus, then Init fills the per-tab view model dictionary and calls Update,
 * which rebuilds the child view models recursively. Each command pairs a Can* getter with an
 * action, and most of them first gather the current tree selection through
 * CollectSelectedSlavesOnly. The action then calls into the slave or device model and shows a
 * message box when that call reports failure. Copy and paste go through the nested EcClipboard. It
 * keeps either live slave references or a serializable snapshot that bundles the saved
 * configuration bytes, the slaves' unique ids and a serialized sub tree, which paste later maps
 * back onto a read-only loaded configuration.
 */
using EcCore;
using EcEniEngine;
using EcViewModel.ItemVM;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewPlugin;
using EcViewResources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EcViewModel.TreeVM
{
    /// <summary>
    /// Tree item for a single slave; the EcSlave it shows is not held directly but read through
    /// _slaveTreeNode, so rebinding the node in Update switches the slave as well.
    /// </summary>
    public class SlaveViewModel : TreeViewSubItemViewModel
    {
        /// <summary>
        /// Static helpers that store slave selections in EcClipboardManager.Instance under the
        /// single DataFormat key. LocalData holds live object references for cut and move, while
        /// GlobalData is a self-contained serializable copy used for copy and paste. Both kinds
        /// share the key, and readers tell them apart by their runtime type.
        /// </summary>
        public class EcClipboard
        {
            #region DataClasses

            /// <summary>
            /// Snapshot used for copy: instead of object references it stores the whole saved
            /// configuration plus enough keys (device index, unique ids) to find the same slaves
            /// again after GetGlobalData reloads that configuration.
            /// </summary>
            [Serializable]
            public class GlobalData
            {
                #region MemberVariables

                /// <summary>
                /// Position of the device in config.Devices, not a reference, so it still addresses
                /// the matching device in the configuration rebuilt from ConfigFile.
                /// </summary>
                public int Device { get; set; } // index of device which holds the slaves
                /// <summary>
                /// Raw value of an EcSlave.SlavePort.PortType, taken from the first slave only;
                /// GetGlobalDataFast casts it back so CanPasteSlave can test port compatibility
                /// without loading ConfigFile.
                /// </summary>
                public UInt32 InputPortType { get; set; }
                /// <summary>
                /// Kept in selection order; GetGlobalData looks each id up in the reloaded device
                /// and skips ids that it cannot find there.
                /// </summary>
                public UInt32[] UniqueIds { get; set; } // unique ids of slaves
                /// <summary>
                /// Result of subTree.Serialize read with an 'as' cast, so it is null if Serialize
                /// hands back any other type.
                /// </summary>
                public List<EcTree.ConfigEntry> SubTree { get; set; }
                /// <summary>
                /// Bytes written by config.Save for the entire configuration that owns the first
                /// slave, not just the copied slaves.
                /// </summary>
                public Byte[] ConfigFile { get; set; }

                #endregion MemberVariables
            }

            /// <summary>
            /// Holds live EcSlave references and is not marked serializable, so it is only usable
            /// inside the running process, through SetLocalData and GetLocalData.
            /// </summary>
            public class LocalData
            {
                #region MemberVariables

                public List<EcSlave> Slaves { get; set; }

                #endregion MemberVariables
            }


            #endregion //DataClasses

            #region Members

            /// <summary>
            /// Key under which both local and global entries are stored and looked up.
            /// </summary>
            public const string DataFormat = "EcEngineer_{9866EA0A-A37E-477A-92F3-C23AB74DDE99}";

            #endregion Members

            #region Methods

            /// <summary>
            /// A null or empty list returns without touching the clipboard, so whatever was stored
            /// earlier stays there.
            /// </summary>
            public static void SetLocalData(List<EcSlave> slaves)
            {
                if (slaves == null || slaves.Count == 0) return;

                var localData = new LocalData {Slaves = slaves};
                EcClipboardManager.Instance.SetLocalData(DataFormat, localData);
            }

            /// <summary>
            /// Succeeds only when the local entry under DataFormat is a LocalData; the out list is
            /// null on failure and may still be empty on success.
            /// </summary>
            public static bool GetLocalData(out List<EcSlave> slaves)
            {
                slaves = null;

                if (EcClipboardManager.Instance.GetLocalData(DataFormat) is LocalData localData)
                {
                    slaves = localData.Slaves;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Builds a GlobalData from a selection. Everything is taken from slaves[0]: the
            /// configuration it belongs to, its device index and its input port type, so the list
            /// must come from one device. subTree must not be null because it is serialized
            /// unconditionally. Nothing is stored when the list is null or empty, or when saving
            /// the configuration fails.
            /// </summary>
            public static void SetGlobalData(List<EcSlave> slaves, EcTree subTree)
            {
                if (slaves == null || slaves.Count == 0) return;

                var config = slaves[0].Device.AppInstance.Configuration;

                using (var ms = new MemoryStream())
                {
                    // The configuration is saved into memory first; if Save reports false, the
                    // method leaves without storing anything and the old clipboard contents
                    // remain.
                    if (config.Save(ms, true) == false) return;

                    var data = new GlobalData
                    {
                        Device = config.Devices.IndexOf(slaves[0].Device),
                        InputPortType = (UInt32)slaves[0].EniSlave.GetInputPortType(),
                        UniqueIds = slaves.Select(s => s.UniqueId).ToArray(),
                        SubTree = subTree.Serialize() as List<EcTree.ConfigEntry>,
                        ConfigFile = ms.ToArray()
                    };

                    // Goes through SetData rather than SetLocalData, so this entry lives in the
                    // manager's global store and is read back with GetData.
                    EcClipboardManager.Instance.SetData(DataFormat, data);
                }
            }

            /// <summary>
            /// Cheap read of the stored GlobalData header for enable-state checks: it returns the
            /// recorded input port type and whether ConfigFile is reported as already loaded,
            /// without loading the configuration itself. Outputs stay EUnused and false when no
            /// GlobalData is stored.
            /// </summary>
            public static bool GetGlobalDataFast(out EcSlave.SlavePort.PortType inputPortType, out bool isConfigFileLoaded)
            {
                inputPortType = EcSlave.SlavePort.PortType.EUnused;
                isConfigFileLoaded = false;

                if (!(EcClipboardManager.Instance.GetData(DataFormat) is GlobalData data)) return false;

                inputPortType = (EcSlave.SlavePort.PortType)data.InputPortType;
                isConfigFileLoaded = EcConfiguration.IsReadOnlyConfigurationLoaded(data.ConfigFile);

                return true;
            }

            /// <summary>
            /// Rebuilds pasteable slaves from the stored snapshot. ConfigFile is loaded as a
            /// separate read-only configuration, then each unique id is searched in the device at
            /// the stored index, and the sub tree is deserialized against that same device. Returns
            /// false, with both outputs null, if no GlobalData is stored or loading produced no
            /// configuration; otherwise true even if no id matched.
            /// </summary>
            public static bool GetGlobalData(MainDialogViewModel mainDialogVm, out List<EcSlave> slaves, out EcTree subTree)
            {
                slaves = null;
                subTree = null;

                if (!(EcClipboardManager.Instance.GetData(DataFormat) is GlobalData data)) return false;
                EcConfiguration config = null;

                // When the configuration in these bytes is not yet reported as loaded, the load
                // runs inside a progress dialog; otherwise it runs inline without one.
                if (!EcConfiguration.IsReadOnlyConfigurationLoaded(data.ConfigFile))
                {
                    ProgressDialogViewModelHelper.Show(mainDialogVm, mainDialogVm.LangMan[1058].Text,
                        () => { config = EcConfiguration.LoadConfigurationForRead(data.ConfigFile, false); });
                }
                else
                {
                    config = EcConfiguration.LoadConfigurationForRead(data.ConfigFile, false);
                }

                // A failed load leaves slaves and subTree null, so callers must check the return
                // value before using them.
                if (config == null) return false;

                slaves = new List<EcSlave>();

                // Example: UniqueIds {5, 9, 12} against a reloaded device whose slaves carry ids 5
                // and 12 yields a list of two slaves, 5 then 12; id 9 is dropped silently.
                foreach (var uniqueId in data.UniqueIds)
                {
                    var slave = config.Devices[data.Device].Slaves.FirstOrDefault(s => s.UniqueId == uniqueId);
                    if (slave != null) slaves.Add(slave);
                }

                // The tree is rebuilt against the reloaded device, so its nodes refer to slaves of
                // that configuration and not to the ones that were copied.
                subTree = new EcTree();
                subTree.Deserialize(data.SubTree, config.Devices[data.Device]);
                return true;
            }

            /// <summary>
            /// PasteSlave calls this before inserting, so a stored selection is consumed by one
            /// paste attempt even if that paste is later cancelled or fails.
            /// </summary>
            public static void Clear()
            {
                EcClipboardManager.Instance.Clear();
            }

            /// <summary>
            /// Returns the local selection only when its first slave belongs to the given device,
            /// otherwise null; later slaves in the list are not compared.
            /// </summary>
            public static List<EcSlave> GetSlavesForCut(EcDevice device)
            {
                List<EcSlave> slaves;

                if (!GetLocalData(out slaves)) return null;

                // check if slaves are from same device
                if (device != slaves[0].Device) return null;

                return slaves;
            }

            #endregion Methods
        }

        #region Members

        /// <summary>
        /// Command instances are created lazily by the matching properties below; OnDispose resets
        /// some of them to null.
        /// </summary>
        private RelayCommand _appendCommand;
        private RelayCommand _removeCommand;
        private RelayCommand _cutCommand;
        private RelayCommand _copyCommand;
        private RelayCommand _pasteCommand;
        private RelayCommand _appendMdpCommand;
        private RelayCommand _pasteMdpCommand;
        private RelayCommand _createGroupCommand;
        private RelayCommand _removeGroupCommand;
        private RelayCommand _detachHcGroupCommand;
        private RelayCommand _attachHcGroupCommand;
        private RelayCommand _enableSlaveCommand;
        private RelayCommand _disableSlaveCommand;
        private RelayCommand _resetEsiDataCommand;
        private RelayCommand _changeSlaveCommand;
        private RelayCommand _selectSlaveFromProjectTemplateCommand;

        /// <summary>
        /// Source of Slave and of child nodes; replaced in Update and set to null in OnDispose.
        /// </summary>
        private SlaveTreeNode _slaveTreeNode;

        /// <summary>
        /// Two prebuilt menus, one per operation mode; OnOperationModeSwitch copies the items of
        /// the active one into ContextMenu.
        /// </summary>
        private readonly MenuItemViewModel _cfgContextMenu = new MenuItemViewModel();
        private readonly MenuItemViewModel _diagContextMenu = new MenuItemViewModel();

        #endregion Members

        #region Commands
        /// <summary>
        /// Each command property creates its RelayCommand on first access; execution calls the
        /// action method and CanExecute reads the matching Can* property.
        /// </summary>
        public System.Windows.Input.ICommand AppendCommand =>
            _appendCommand ?? (_appendCommand = new RelayCommand(param => Append(), param => CanAppend));

        public System.Windows.Input.ICommand RemoveCommand =>
            _removeCommand ?? (_removeCommand = new RelayCommand(param => Remove(), param => CanRemove));

        public System.Windows.Input.ICommand CutCommand =>
            _cutCommand ?? (_cutCommand = new RelayCommand(param => Cut(), param => CanCut));

        public System.Windows.Input.ICommand CopyCommand =>
            _copyCommand ?? (_copyCommand = new RelayCommand(param => CopySlave(), param => CanCopySlave));

        public System.Windows.Input.ICommand PasteCommand =>
            _pasteCommand ?? (_pasteCommand = new RelayCommand(param => PasteSlave(), param => CanPasteSlave));

        public System.Windows.Input.ICommand AppendMdpCommand =>
            _appendMdpCommand ?? (_appendMdpCommand = new RelayCommand(param => AppendMdp(), param => CanAppendMdp));

        public System.Windows.Input.ICommand PasteMdpCommand =>
            _pasteMdpCommand ?? (_pasteMdpCommand = new RelayCommand(param => PasteMdp(), param => CanPasteMdp));

        public System.Windows.Input.ICommand CreateGroupCommand =>
            _createGroupCommand ?? (_createGroupCommand = new RelayCommand(param => CreateGroup(), param => CanCreateGroup));

        public System.Windows.Input.ICommand RemoveGroupCommand =>
            _removeGroupCommand ?? (_removeGroupCommand = new RelayCommand(param => RemoveGroup(), param => CanRemoveGroup));

        public System.Windows.Input.ICommand DetachHcGroupCommand =>
            _detachHcGroupCommand ?? (_detachHcGroupCommand = new RelayCommand(param => DetachHcGroup(), param => CanDetachHcGroup));

        public System.Windows.Input.ICommand AttachHcGroupCommand =>
            _attachHcGroupCommand ?? (_attachHcGroupCommand = new RelayCommand(param => AttachHcGroup(), param => CanAttachHcGroup));

        public System.Windows.Input.ICommand EnableSlaveCommand => 
            _enableSlaveCommand ?? (_enableSlaveCommand = new RelayCommand(param => EnableSlave(), param => CanEnableSlave));

        public System.Windows.Input.ICommand DisableSlaveCommand => 
            _disableSlaveCommand ?? (_disableSlaveCommand = new RelayCommand(param => DisableSlave(), param => CanDisableSlave));

        /// <summary>
        /// Unlike the others, this property returns null instead of creating a command once
        /// disposal has started and no command exists yet.
        /// </summary>
        public System.Windows.Input.ICommand ResetEsiDataCommand =>
           _resetEsiDataCommand ?? (IsDisposing
           ? null
           : (_resetEsiDataCommand = new RelayCommand(param => ResetEsiData(),
                 param => CanResetEsiData)));

        public System.Windows.Input.ICommand ChangeSlaveCommand => 
            _changeSlaveCommand ?? (_changeSlaveCommand = new RelayCommand(param => ChangeSlave(), param => CanChangeSlave));

        public System.Windows.Input.ICommand SelectSlaveFromProjectTemplateCommand =>
            _selectSlaveFromProjectTemplateCommand ?? (_selectSlaveFromProjectTemplateCommand = new RelayCommand(
                param => SelectSlaveFromProjectTemplate(), param => CanSelectSlaveFromProjectTemplate));

        #endregion Commands

        #region Properties

        /// <summary>
        /// Text is set from the slave in UpdateNodeText, so the display name follows it.
        /// </summary>
        public override string DisplayName => Text;

        public IEcCustomPropertyList CustomProperties => Slave.CustomProperties;

        /// <summary>
        /// Null while disposing, because Slave is then null.
        /// </summary>
        public EcDevice Device => Slave?.Device;

        /// <summary>
        /// Checks IsDisposing before touching _slaveTreeNode, which is null after OnDispose, so
        /// callers read null instead of dereferencing the cleared node.
        /// </summary>
        public EcSlave Slave => IsDisposing ? null : _slaveTreeNode.Slave;

        /// <summary>
        /// Walks up the parent chain: a DeviceViewModel parent is returned directly, a
        /// SlaveViewModel parent is asked recursively, and any other parent yields null.
        /// </summary>
        public DeviceViewModel DeviceVm
        {
            get
            {
                var parent = Parent as DeviceViewModel;
                var parent2 = Parent as SlaveViewModel;

                return parent ?? parent2?.DeviceVm;
            }
        }

        /// <summary>
        /// Tab view models keyed by name, filled in Init; entries for features the slave lacks are
        /// stored as null, so readers use null-conditional access.
        /// </summary>
        public Dictionary<string, ViewModelBase> ViewModels { get; private set; }

        /// <summary>
        /// Falls back to false during disposal, when DeviceVm may no longer be reachable.
        /// </summary>
        public bool IsCaptureFileMode => IsDisposing ? false : DeviceVm.IsCaptureFileMode;

        /// <summary>
        /// Falls back to true during disposal, the opposite of IsCaptureFileMode.
        /// </summary>
        public bool IsNotCaptureFileMode => IsDisposing ? true : DeviceVm.IsNotCaptureFileMode;

        #endregion Properties

        #region Constructor/Destructor

        /// <summary>
        /// Factory used for every slave node: the constructor only binds the node, and the virtual
        /// Init is called afterwards, so it runs on a fully constructed object, including derived
        /// types such as MdpSlaveViewModel.
        /// </summary>
        public static SlaveViewModel Create(SlaveTreeNode node, TreeViewItemViewModel parent)
        {
            var result = new SlaveViewModel(node, parent);
            result.Init();

            return result;
        }

        /// <summary>
        /// Binds the node and sets up icon, text and menus. On a null node the assertion path
        /// returns before ViewModels, the node, the icon and the menus are set.
        /// </summary>
        protected SlaveViewModel(SlaveTreeNode node, TreeViewItemViewModel parent) : base(parent)
        {
            if (EcResources.Logger.InternalError.AssertArgument(node != null, "SlaveViewModel: node is null")) return;

            ViewModels = new Dictionary<string, ViewModelBase>();

            _slaveTreeNode = node;

            // Starts from the default image and swaps in the slave's own icon bytes when the ESI
            // data carries any.
            Icon = DefaultImg;
            if (Slave?.EniSlave != null && Slave.EniSlave.IconAsBytes != null)
                Icon = Slave.EniSlave.IconAsBytes.ArrayToImage();
            UpdateNodeText();
            // Must come after _slaveTreeNode is set, because building the configuration menu
            // queries Slave for MDP support.
            BuildContextMenu();
        }

        /// <summary>
        /// Creates one view model per configuration or diagnosis tab, then runs base.Init and
        /// finally Update to build the child nodes. Nothing is done once disposal has started.
        /// </summary>
        protected override void Init()
        {
            if (IsDisposing) return;

            ViewModels["General"] = new CfgSlaveGeneralViewModel(DeviceVm, Slave);
            ViewModels["Variables"] = new VariablesViewModel(DeviceVm, Slave, null);
            ViewModels["InitCmds"] = new InitCmdsViewModel(DeviceVm, Slave, MainDialogVm);
            ViewModels["Pdos"] = new CfgPdoViewModel(MainDialogVm, DeviceVm, Slave);
            ViewModels["Advanced"] = new CfgGeneralExpertViewModel(MainDialogVm, null, Slave, DeviceVm);
            // Feature-dependent tabs store null when the slave does not support the feature; the
            // same pattern follows for Eoe, Mdp, History and DcDiag.
            ViewModels["Dc"] = Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EDc) ? new CfgDcViewModel(DeviceVm, Slave) : null;
            ViewModels["EcatP"] = new CfgSlaveEcatpViewModel(Slave);
            ViewModels["Eoe"] = Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EEoe) ? new EoeViewModel(MainDialogVm, Slave) : null;
            ViewModels["CoeOd"] = new CoeOdViewModel(MainDialogVm, DeviceVm, Slave, this, CoeOdViewModel.CoeOdFilter.ENone);
            ViewModels["SoeOd"] = new SoeOdViewModel(MainDialogVm, DeviceVm, Slave, this);
            // The MDP tab needs MDP support and is also left out for imported safety slaves.
            ViewModels["Mdp"] =
                    Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp) &&
                    !Slave.IsImportedSafetySlave
                ? new CfgMdpViewModel(MainDialogVm, DeviceVm, Slave)
                : null;
            ViewModels["Group"] = new CfgHcViewModel(MainDialogVm, DeviceVm, Slave);
            ViewModels["XmlSlave"] = new CfgXmlSlaveViewModel(MainDialogVm, Slave);
            ViewModels["XmlFilter"] = new CfgXmlFilterViewModel(MainDialogVm, Slave);
            ViewModels["CyclicTasks"] = new CfgSlaveCyclicTasks(this);

            ViewModels["IO"] = new CfgIoLinkTabViewModel(this);
            ViewModels["XmlSlotMod"] = new CfgXmlSlotModSlaveViewModel(MainDialogVm, Slave);
            ViewModels["GeneralDiag"] = new DiagGeneralViewModel(MainDialogVm, DeviceVm, Slave);

            ViewModels["Extended"] = new DiagSlaveExtendedViewModel(MainDialogVm, DeviceVm, Slave);
            ViewModels["EscReg"] = new DiagSlaveEscRegViewModel(MainDialogVm, DeviceVm, Slave);
            ViewModels["Eeprom"] = new DiagSlaveEepromViewModel(DeviceVm, Slave);
            ViewModels["EepromHex"] = new DiagSlaveEepromHexViewModel(DeviceVm, Slave);
            ViewModels["CoeDiag"] = new DiagSlaveCoeViewModel(DeviceVm, Slave);
            // Second CoE object dictionary view model, separate from CoeOd, switched to online SDO
            // information mode for the diagnosis side.
            ViewModels["CoeSdoInfoDiag"] = new CoeOdViewModel(
                MainDialogVm, DeviceVm, Slave, this, CoeOdViewModel.CoeOdFilter.ENone)
            {
                Online = true,
                SdoInfo = true
            };
            ViewModels["SoeDiag"] = new DiagSlaveSoeViewModel(DeviceVm, Slave);
            ViewModels["Aoe"] = new DiagSlaveAoeViewModel(MainDialogVm, DeviceVm, Slave);
            ViewModels["Foe"] = new DiagSlaveFoeViewModel(this);
            ViewModels["History"] = Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ECoeDiagHistory) ? new DiagSlaveHistoryViewModel(MainDialogVm, DeviceVm, Slave) : null;
            ViewModels["DcDiag"] = Slave.IsSupported(EcSlave.EFeature.EDcOnline) ? new DiagSlaveDcViewModel(MainDialogVm, DeviceVm, Slave) : null;

            // Update is called with the same node and parent and a null mapping, so every child
            // view model is newly created at this point.
            base.Init();
            Update(_slaveTreeNode, Parent, null);
        }

        /// <summary>
        /// Releases everything this node owns: the tab view models, several command instances, and
        /// child tree items, followed by the node reference and base cleanup.
        /// </summary>
        protected override void OnDispose()
        {
            foreach (var vm in ViewModels)
                vm.Value?.Dispose();

            _appendCommand = null;
            _removeCommand = null;
            _cutCommand = null;
            _copyCommand = null;
            _pasteCommand = null;
            _createGroupCommand = null;
            _removeGroupCommand = null;

            // dispose sub devices of master slaves
            var children = DeviceVm?.RootSlaveVm == this ? DeviceVm.Children : Children;
            foreach (TreeViewSubItemViewModel svm in children)
                svm.Dispose();

            Children.Clear();

            // Cleared after children are disposed; Slave keeps working afterwards because it
            // returns null once IsDisposing is set.
            _slaveTreeNode = null;

            base.OnDispose();
        }
        #endregion Constructor/Destructor

        #region Methods

        /// <summary>
        /// Rebuilds ContextMenu from the menu that belongs to the new mode. The diagnose menu
        /// receives no items from BuildDiagModeContextMenu, so in diagnose mode the menu is
        /// collapsed.
        /// </summary>
        public override void OnOperationModeSwitch(OperationMode mode)
        {
            var menu = mode == OperationMode.EConfig ? _cfgContextMenu : _diagContextMenu;
            ContextMenu.MenuItems.Clear();
            foreach (var child in menu.MenuItems)
                ContextMenu.MenuItems.Add(child);

            ContextMenu.Visibility = ContextMenu.MenuItems.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Both menus are refreshed, including the inactive one, so switching mode later shows the
        /// current language.
        /// </summary>
        public override void OnLanguageSwitch()
        {
            LanguageSwitch(_cfgContextMenu);
            LanguageSwitch(_diagContextMenu);
        }

        #region Methods

        /// <summary>
        /// Builds label and value rows for the short info window from the General tab; returns null
        /// if that tab is missing. EcLyser mode shows name, vendor id, product code and revision,
        /// where a vendor id of 10 prints as "0x0A / 10"; the normal mode shows name, description
        /// and vendor.
        /// </summary>
        public override string[][] GetShortInfo()
        {
            var general = ViewModels["General"] as CfgSlaveGeneralViewModel;
            if (general == null) return null;

            if (ViewModelSettings.UseEcLyserMode)
            {
                return new[]
                {
                    new[] { LangMan[2011].Text, general.SlaveName },
                    new[] { LangMan[2013].Text, $"0x{Slave.VendorId:X2} / {Slave.VendorId}" },
                    new[] { LangMan[2014].Text, general.SlaveProductCode },
                    new[] { LangMan[2015].Text, general.SlaveRevisionNo },
                };
            }

            return new[]
            {
                new[] { LangMan[2011].Text, general.SlaveName },
                new[] { LangMan[2012].Text, general.SlaveDescription },
                new[] { LangMan[2013].Text, general.SlaveVendor }
            };
        }

        /// <summary>
        /// Chooses the tree icon. In diagnose mode it follows the EtherCAT state reported by the
        /// GeneralDiag tab, and any state other than PreOp, SafeOp or Op shows the init icon. In
        /// other modes it uses the slave's ESI icon or the default image. The group icon and
        /// topology view are refreshed as well.
        /// </summary>
        public override void UpdateSlaveState()
        {
            BitmapImage img;

            var mode = MainDialogVm.CurrOpMode;
            if (mode == OperationMode.EDiagnose)
            {
                switch (((DiagGeneralViewModel)ViewModels["GeneralDiag"]).CurrentStateAsEnum)
                {
                    case EcEtherCatState.EPreop:
                        img = DiagDevicePreOpIcon;
                        break;

                    case EcEtherCatState.ESafeop:
                        img = DiagDeviceSafeOpIcon;
                        break;

                    case EcEtherCatState.EOp:
                        img = DiagDeviceOpIcon;
                        break;

                    default:
                        img = DiagDeviceInitIcon;
                        break;
                }
            }
            else
            {
                if (Slave?.EniSlave != null && Slave.EniSlave.IconAsBytes != null)
                    img = Slave.EniSlave.IconAsBytes.ArrayToImage();
                else
                    img = DefaultImg;
            }

            // Group icons are recomputed here too, so switching to diagnose mode clears them
            // through UpdateGroupIcon.
            UpdateGroupIcon();

            // update item
            Icon = img;
            // Pushes the new state into the topology view for this node.
            MainDialogVm.UpdateTopologyView(this, true);
        }

        /// <summary>
        /// Reports false while disposing or before the main dialog is reachable.
        /// </summary>
        public bool IsMultiSelection => IsDisposing ? false : MainDialogVm == null ? false : MainDialogVm.IsMultiSelection;

        /// <summary>
        /// Appending requires a single selected, connected and enabled slave; the final decision
        /// belongs to the slave model.
        /// </summary>
        public bool CanAppend
        {
            get
            {
                if (IsDisposing) return false;
                if (Slave == null) return false;
                if (IsMultiSelection) return false;
                if (Slave.IsDisconnected) return false;
                if (Slave.IsDisabled) return false;

                return Slave.CanAppendSlaves3();
            }
        }

        /// <summary>
        /// Checks room for at least one more slave before opening the selection dialog;
        /// CallSlaveSelectDialog checks again with the real count once the user has chosen.
        /// </summary>
        public void Append()
        {
            if (Slave == null) return;
            if (!DeviceVm.CheckMaxSlaveCount(1)) return;

            CallSlaveSelectDialog();
        }

        /// <summary>
        /// Only in configuration mode. The selection is gathered with ignoreDisabled set, so
        /// disabled slaves can be removed too, and the device model then decides whether the whole
        /// set may go.
        /// </summary>
        public bool CanRemove
        {
            get
            {
                if (IsDisposing) return false;
                if (MainDialogVm == null || MainDialogVm.CurrOpMode != OperationMode.EConfig) return false;

                if (!CollectSelectedSlavesOnly(out var slaves, true)) return false;

                return Slave.Device.CanRemoveSlaves3(slaves);
            }
        }

        /// <summary>
        /// Removes the selected slaves after an optional Yes/No/Cancel confirmation, where anything
        /// other than Yes aborts. A wait cursor is shown during removal and an error box appears
        /// when collecting or removing fails.
        /// </summary>
        public void Remove(bool skipAskUser = false)
        {
            // CanRemove is evaluated again because the method can be called directly, for example
            // with skipAskUser, not only through the command.
            if (!CanRemove) return;

            if (!skipAskUser)
            {
                if (DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                    MainDialogVm.LangMan[5637].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            }

            // ReSharper disable once RedundantAssignment
            var result = false;

            Mouse.OverrideCursor = Cursors.Wait;

            // The selection is gathered again rather than reused from CanRemove, so it reflects
            // the tree at the moment of removal.
            if (CollectSelectedSlavesOnly(out var slaves, true) &&
                Slave.Device.RemoveSlaves3(slaves))
            {
                result = true;
            }

            if (!result)
            {
                DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                    MainDialogVm.LangMan[5636].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            Mouse.OverrideCursor = null;
        }

        public bool CanCut => false;

        public void Cut()
        {
            if (!CanCut) return;
            if (!CollectSelectedSlavesOnly(out var slaves)) return;

            ChangeColorOfPendingCutSlaves(true);

            EcClipboard.SetLocalData(slaves);

            ChangeColorOfPendingCutSlaves(false);
        }

        /// <summary>
        /// Delegates to the device view model; the default true is used on the copy and paste
        /// paths.
        /// </summary>
        private void ChangeColorOfPendingCutSlaves(bool reset = true)
        {
            DeviceVm.ChangeColorOfPendingCutSlaves(reset);

        }

        /// <summary>
        /// Runs the full collection for copying, including building the sub tree, each time the
        /// enable state is queried; disabled slaves in the selection make it false.
        /// </summary>
        public bool CanCopySlave
        {
            get
            {
                if (IsDisposing) return false;
                if (Slave.IsDisconnected) return false;
                if (!CollectSelectedSlaves(out var slaves, out var subTree, false, true)) return false;

                return Slave.CanCopySlaves3(slaves);
            }
        }
        

        /// <summary>
        /// Packs the selection into the global clipboard. Any pending cut colouring is reset first,
        /// and the sub tree is built from the selected slaves alone. The device context menu is
        /// refreshed afterwards so its paste entry reflects the new contents.
        /// </summary>
        public void CopySlave()
        {
            ChangeColorOfPendingCutSlaves(true);
            if (!CollectSelectedSlaves(out var slaves, out var subTree, false, true)) return;

            EcClipboard.SetGlobalData(slaves, subTree);

            MainDialogVm.UpdateDeviceContextMenu();
        }

        /// <summary>
        /// Paste is allowed on a connected, enabled slave that is not a non-head group member.
        /// Local data must come from this device and have a compatible port between its first slave
        /// and this one. Global data only needs an output port of the recorded input type, unless
        /// that type is EUnused. Example: recorded type A and a slave whose outputs are all type B
        /// gives false.
        /// </summary>
        public bool CanPasteSlave
        {
            get
            {
                if (IsDisposing) return false;
                if (Slave.IsDisconnected) return false;
                if (Slave.IsDisabled) return false;
                // Inside a group only the head slave accepts pasted slaves.
                if (EcDeviceCfgGroups.IsMemberOfGroup(Slave) && !EcDeviceCfgGroups.IsHeadOfGroup(Slave)) return false;

                // Local cut data is consulted first; GetSlavesForCut yields null when it belongs
                // to another device.
                var slaves = EcClipboard.GetSlavesForCut(DeviceVm.Device.Device);

                if (slaves?.Count > 0)
                {
                    var ports = Device.GetCompatiblePorts(slaves[0], Slave, false).ToList();
                    if (ports.Count == 0) return false;

                    return true;
                }
                
                // Uses the fast header read so enabling the menu entry never loads the stored
                // configuration.
                if (EcClipboard.GetGlobalDataFast(out var inputPortType, out var isConfigFileLoaded))
                {
                    if (inputPortType != EcSlave.SlavePort.PortType.EUnused &&
                        !Slave.Ports.Any(p => p.IsOutput && p.Type == inputPortType))
                        return false;

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True when this slave's unique id is listed among the members of any group that carries
        /// an HC identification value; groups without such a value are skipped.
        /// </summary>
        public bool IsHcGroupMember
        {
            get
            {
                if (IsDisposing) return false;

                foreach (var group in Slave.Device.GroupsData.Groups)
                {
                    if (!group.HcIdentificationValue.HasValue) continue;

                    foreach (var member in group.Members)
                    {
                        if (Slave.UniqueId == member)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Inserts clipboard slaves below this one. Local data is moved with CutSlaves3, and global
        /// data is copied with CopySlaves3 after being rebuilt from its stored configuration. In
        /// both branches the clipboard is cleared before the insertion is attempted, and an error
        /// box appears when no port connection exists or the model call fails.
        /// </summary>
        public void PasteSlave()
        {
            if (CanPasteSlave == false) return;
            ChangeColorOfPendingCutSlaves(true);
            if (EcClipboard.GetLocalData(out var slaves))
            {
                EcClipboard.Clear();

                var isInserted = false;

                // Pasting a moved selection onto its own first slave stops without a message.
                if (Slave == slaves[0])
                {
                    return;
                }

                // Lists the ways the selection can be attached to this slave: an input port of the
                // pasted slaves, plus, optionally, output ports where the existing downstream
                // slave can be reconnected.
                var connections = Device.GetPossiblePortConnections(Slave, slaves);
                if (connections.Count > 0)
                {
                    EcSlave.SlavePort.PortName portName;
                    EcTreeDevice nextParentSlave = null;
                    var nextParentPortName = EcSlave.SlavePort.PortName.EPortUndef;

                    // display port selection dialog
                    if (connections.Count > 1 || connections[0].OutputPorts.Count > 1)
                    {
                        var dlgVm = new PortSelectDialogViewModel(Slave);
                        foreach (var connection in connections) dlgVm.AddPortConnection(connection);

                        DialogService.ServiceLocator.Resolve<IDialogService>().ShowDialog(MainDialogVm, dlgVm);
                        // Cancelling the port dialog ends the paste silently, with the clipboard
                        // already cleared.
                        if (dlgVm.DialogResult != DialogResult.EOk) return;

                        portName = dlgVm.SelectedParentOutputPort.PortConnection.InputPort.PortName;
                        // When no downstream port is chosen, nextParentSlave stays null and its
                        // port stays EPortUndef.
                        if (dlgVm.SelectedOutputPortOfSlaves != null)
                        {
                            nextParentSlave = dlgVm.SelectedOutputPortOfSlaves.OutputPort.Slave;
                            nextParentPortName = dlgVm.SelectedOutputPortOfSlaves.OutputPort.PortName;
                        }
                    }
                    else
                    {
                        portName = connections[0].InputPort.PortName;
                        if (connections[0].OutputPorts.Count > 0)
                        {
                            nextParentSlave = connections[0].OutputPorts[0].Slave;
                            nextParentPortName = connections[0].OutputPorts[0].PortName;
                        }
                    }
                    
                    // The wait cursor covers only the model call, not the port dialog.
                    Mouse.OverrideCursor = Cursors.Wait;
                    
                    if (Slave.CutSlaves3(slaves, portName, nextParentSlave, nextParentPortName))
                    {
                        isInserted = true;
                    }
                    Mouse.OverrideCursor = null;
                }

                if (!isInserted)
                {
                    DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(
                        MainDialogVm,
                        MainDialogVm.LangMan[5633].Text,
                        EcDefaultSettings.ProductName,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else if (EcClipboard.GetGlobalData(MainDialogVm, out slaves, out var subTree))
            {
                // Clipboard contents are dropped before any question or dialog, as in the local
                // branch.
                EcClipboard.Clear();

                var isInserted = false;

                // If the source device contains imported safety slaves, the user must confirm with
                // Yes; No and Cancel both end the paste.
                if (slaves[0].Device.ContainsImportedSafetySlaves &&
                    DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                        MainDialogVm.LangMan[5618].Text, EcDefaultSettings.ProductName,
                        MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;

                // The rebuilt sub tree is passed along, so connections are evaluated for the
                // copied structure and not only for the flat list.
                var connections = Device.GetPossiblePortConnections(Slave, slaves, subTree);
                if (connections.Count > 0)
                {
                    EcSlave.SlavePort.PortName portName;
                    EcTreeDevice nextParentSlave = null;
                    var nextParentPortName = EcSlave.SlavePort.PortName.EPortUndef;

                    if (connections.Count > 1 || connections[0].OutputPorts.Count > 1)
                    {
                        var dlgVm = new PortSelectDialogViewModel(Slave);
                        foreach (var connection in connections) dlgVm.AddPortConnection(connection);

                        DialogService.ServiceLocator.Resolve<IDialogService>().ShowDialog(MainDialogVm, dlgVm);
                        if (dlgVm.DialogResult != DialogResult.EOk) return;

                        portName = dlgVm.SelectedParentOutputPort.PortConnection.InputPort.PortName;
                        if (dlgVm.SelectedOutputPortOfSlaves != null)
                        {
                            nextParentSlave = dlgVm.SelectedOutputPortOfSlaves.OutputPort.Slave;
                            nextParentPortName = dlgVm.SelectedOutputPortOfSlaves.OutputPort.PortName;
                        }
                    }
                    else
                    {
                        portName = connections[0].InputPort.PortName;
                        if (connections[0].OutputPorts.Count > 0)
                        {
                            nextParentSlave = connections[0].OutputPorts[0].Slave;
                            nextParentPortName = connections[0].OutputPorts[0].PortName;
                        }
                    }

                    // The limit is checked with the number of slaves actually found in the
                    // reloaded configuration, after the port choice.
                    if (!DeviceVm.CheckMaxSlaveCount(slaves.Count)) return;
                    
                    Mouse.OverrideCursor = Cursors.Wait;
                    
                    if (Slave.CopySlaves3(slaves, subTree, portName, nextParentSlave, nextParentPortName))
                    {
                        isInserted = true;
                    }
                    Mouse.OverrideCursor = null;
                }

                if (!isInserted)
                {
                    DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(
                        MainDialogVm,
                        MainDialogVm.LangMan[5631].Text,
                        EcDefaultSettings.ProductName,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Module appending is offered only on MdpSlaveViewModel instances with at least one slot,
        /// on a single selection, and only while some slot still has no module assigned.
        /// </summary>
        public bool CanAppendMdp
        {
            get
            {
                if (IsDisposing) return false;
                if (Slave == null) return false;
                if (Slave.IsDisabled) return false;
                if (Slave.IsDisconnected) return false;
                if (IsMultiSelection) return false;

                var mdpVm = this as MdpSlaveViewModel;
                if (mdpVm == null || mdpVm.Slave.MdpData.Slots.Count == 0) return false;

                if (Slave.MdpData.Slots.All(s => s.IsModuleAssigned)) return false;

                return true;
            }
        }

        /// <summary>
        /// Opens the module chooser for the first slot and applies the chosen ESI module to it; a
        /// null choice from the dialog ends the method.
        /// </summary>
        public void AppendMdp()
        {
            if (!CanAppendMdp) return;

            var slot = Slave.MdpData.Slots[0];
            var esiMod = MdpSlotViewModel.CallSlaveSelectDialog(MainDialogVm, Slave, slot);
            if (esiMod == null) return;

            Slave.MdpData.ApplySlot(slot, esiMod);
        }

        /// <summary>
        /// Module pasting needs an MDP node with slots; whether the clipboard holds a usable module
        /// is left to MdpSlotViewModel.CanPasteModule.
        /// </summary>
        public bool CanPasteMdp
        {
            get
            {
                if (IsDisposing) return false;
                if (IsMultiSelection) return false;
                if (Slave.IsDisabled) return false;
                if (Slave.IsDisconnected) return false;

                var mdpVm = this as MdpSlaveViewModel;
                if (mdpVm == null || mdpVm.Slave.MdpData.Slots.Count == 0) return false;

                return MdpSlotViewModel.CanPasteModule(mdpVm.Slave);
            }
        }

        /// <summary>
        /// Clears pending cut colouring on slots and pastes into the first slot of this MDP slave.
        /// </summary>
        public void PasteMdp()
        {
            if (!CanPasteMdp) return;

            var mdpVm = this as MdpSlaveViewModel;
            if (mdpVm == null) return;

            DeviceVm.ChangeColorOfPendingCutSlot(true);
            MdpSlotViewModel.PasteModule(MainDialogVm, Slave, mdpVm.Slave.MdpData.Slots[0]);
        }

        /// <summary>
        /// Group creation needs configuration mode and a selection without disabled slaves; the
        /// groups model decides on the set.
        /// </summary>
        public bool CanCreateGroup
        {
            get
            {
                if (IsDisposing) return false;
                if (Slave.IsDisconnected) return false;
                if (MainDialogVm == null || MainDialogVm.CurrOpMode != OperationMode.EConfig) return false;
                if (!CollectSelectedSlavesOnly(out var slaves)) return false;

                return Slave.Device.GroupsData.CanCreate(slaves);
            }
        }

        /// <summary>
        /// Creates a group from the selection sorted into bus order. On success it asks for the HC
        /// identification value in a group dialog; any result other than OK removes the new group
        /// again. On failure an error box is shown.
        /// </summary>
        public void CreateGroup()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // ReSharper disable once RedundantAssignment
            var result = false;

            if (CollectSelectedSlavesOnly(out var slaves))
            {
                // Sorts the list in place, so Create and the later GetGroupBySlaves both see bus
                // order.
                Slave.Device.ProcessImage.SortSlavesInBusOrder(slaves);
                if (Slave.Device.GroupsData.Create(slaves, true))
                {
                    result = true;
                }
            }

            Mouse.OverrideCursor = null;

            if (!result)
            {
                DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                    MainDialogVm.LangMan[5641].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                // new group created -> ask user for HC identification value
                var group = Slave.Device.GroupsData.GetGroupBySlaves(slaves);
                // If the new group cannot be found again, no dialog is shown and the group stays.
                if (group == null) return;

                var dialogService = DialogService.ServiceLocator.Resolve<IDialogService>();
                var dialogVm = new GroupDialogViewModel(Slave.Device.GroupsData.GetHeadSlaveOfGroup(group));
                dialogService.ShowDialog(MainDialogVm, dialogVm);

                if (dialogVm.DialogResult == DialogResult.EOk) return;

                // Rollback when the identification dialog is not confirmed.
                Slave.Device.GroupsData.Remove(group, true);
            }
        }

        /// <summary>
        /// The group is looked up by its member set or by the selected head slave; no group means
        /// false.
        /// </summary>
        public bool CanRemoveGroup
        {
            get
            {
                if (IsDisposing) return false;
                if (Slave.IsDisconnected) return false;
                if (!CollectSelectedSlavesOnly(out var slaves)) return false;

                var group = Slave.Device.GroupsData.GetGroupBySlavesOrHeadSlave(slaves);
                return group == null ? false : Slave.Device.GroupsData.CanRemove(group);
            }
        }

        /// <summary>
        /// Looks up the group as CanRemoveGroup does and removes it; silently does nothing without
        /// a matching group.
        /// </summary>
        public void RemoveGroup()
        {
            if (!CollectSelectedSlavesOnly(out var slaves)) return;

            var group = Slave.Device.GroupsData.GetGroupBySlavesOrHeadSlave(slaves);
            if (group == null) return;

            Slave.Device.GroupsData.Remove(group, true);
        }

        /// <summary>
        /// Detaching requires configuration mode, a group matching the selection, and the groups
        /// model's consent.
        /// </summary>
        public bool CanDetachHcGroup
        {
            get
            {
                if (IsDisposing) return false;
                if (Slave.IsDisconnected) return false;
                if (MainDialogVm == null || MainDialogVm.CurrOpMode != OperationMode.EConfig) return false;

                if (!CollectSelectedSlavesOnly(out var slaves)) return false;
                var group = Slave.Device.GroupsData.GetGroupBySlavesOrHeadSlave(slaves);

                return group == null ? false : slaves.Count > 0 && Slave.Device.GroupsData.CanDetachHcGroup(group);
            }
        }

        /// <summary>
        /// Detaches the selected HC group and shows an error box when no group matches or detaching
        /// fails.
        /// </summary>
        public void DetachHcGroup()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // ReSharper disable once RedundantAssignment
            var result = false;

            if (CollectSelectedSlavesOnly(out var slaves))
            {
                var group = Slave.Device.GroupsData.GetGroupBySlavesOrHeadSlave(slaves);
                if (group != null && Slave.Device.GroupsData.DetachHcGroup(group))
                {
                    result = true;
                }
            }

            if (!result)
            {
                DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                    MainDialogVm.LangMan[5643].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Attaching is possible when the selection resolves to a group the model allows to be
        /// attached; unlike detaching, the operation mode is not checked here.
        /// </summary>
        public bool CanAttachHcGroup
        {
            get
            {
                if (IsDisposing) return false;
                if (Slave.IsDisconnected) return false;

                if (!CollectSelectedSlavesOnly(out var slaves)) return false;
                var group = Slave.Device.GroupsData.GetGroupBySlavesOrHeadSlave(slaves);

                return group == null ? false : Slave.Device.GroupsData.CanAttachHcGroup(group);
            }
        }

        /// <summary>
        /// Reconnects a group at its previous place in the tree. GetPreviousParent supplies the
        /// former parent slave and port; if port connections exist, the port is chosen (by dialog
        /// when ambiguous) and overrides the reported one. The group model then attaches the group
        /// with those values, and an error box reports failure.
        /// </summary>
        public void AttachHcGroup()
        {
            if (!CollectSelectedSlavesOnly(out var slaves))
                return;

            var result = false;

            var nextParentPortName = EcSlave.SlavePort.PortName.EPortUndef;
            EcSlave.SlavePort.PortName portName;
            EcTreeDevice nextParentSlave = null;

            // parentSlave and parentOutputPortName stay in scope after the if, so whatever
            // GetPreviousParent wrote is passed to AttachHcGroup even when no connection was
            // found.
            if (Slave.Device.Tree.GetPreviousParent(Slave.Device, slaves, out var parentSlave,
                out var parentOutputPortName))
            {
                var connections = Device.GetPossiblePortConnections(parentSlave, slaves, null, true);
                if (connections.Count > 0)
                {
                    // display port selection dialog
                    if (connections.Count > 1 || connections[0].OutputPorts.Count > 1)
                    {
                        var dlgVm = new PortSelectDialogViewModel(Slave);
                        foreach (var connection in connections) dlgVm.AddPortConnection(connection);

                        DialogService.ServiceLocator.Resolve<IDialogService>().ShowDialog(MainDialogVm, dlgVm);
                        if (dlgVm.DialogResult != DialogResult.EOk) return;

                        portName = dlgVm.SelectedParentOutputPort.PortConnection.InputPort.PortName;
                        // The input port from the chosen connection replaces the output port name
                        // reported by GetPreviousParent.
                        parentOutputPortName = portName;
                        if (dlgVm.SelectedOutputPortOfSlaves != null)
                        {
                            nextParentSlave = dlgVm.SelectedOutputPortOfSlaves.OutputPort.Slave;
                            nextParentPortName = dlgVm.SelectedOutputPortOfSlaves.OutputPort.PortName;
                        }
                    }
                    else
                    {
                        portName = connections[0].InputPort.PortName;
                        parentOutputPortName = portName;
                        if (connections[0].OutputPorts.Count > 0)
                        {
                            nextParentSlave = connections[0].OutputPorts[0].Slave;
                            nextParentPortName = connections[0].OutputPorts[0].PortName;
                        }
                    }
                }
            }

            // The wait cursor is set only after any port dialog has closed.
            Mouse.OverrideCursor = Cursors.Wait;

            var group = Slave.Device.GroupsData.GetGroupBySlavesOrHeadSlave(slaves);
            if (group != null && Slave.Device.GroupsData.AttachHcGroup(group, parentSlave, parentOutputPortName, nextParentSlave, nextParentPortName))
            {
                result = true;
            }

            Mouse.OverrideCursor = null;

            if (!result)
            {
                DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                    MainDialogVm.LangMan[5644].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Disabled slaves must be accepted here, since enabling targets them, so the selection is
        /// gathered with ignoreDisabled set.
        /// </summary>
        public bool CanEnableSlave
        {
            get
            {
                if (IsDisposing) return false;
                if (Slave.IsDisconnected) return false;
                if (!CollectSelectedSlavesOnly(out var slaves, true)) return false;

                return Device.CanEnableSlaves(slaves);
            }
        }

        /// <summary>
        /// Reconnects and enables the selected slaves, using the same previous-parent lookup and
        /// port choice as AttachHcGroup; the device model receives the parent and downstream port
        /// values and an error box reports failure.
        /// </summary>
        public void EnableSlave()
        {
            if (!CollectSelectedSlavesOnly(out var slaves, true)) return;

            var result = false;

            var nextParentPortName = EcSlave.SlavePort.PortName.EPortUndef;
            EcSlave.SlavePort.PortName portName;
            EcTreeDevice nextParentSlave = null;

            if (Slave.Device.Tree.GetPreviousParent(Slave.Device, slaves, out var parentSlave, out var parentOutputPortName))
            {
                var connections = Device.GetPossiblePortConnections(parentSlave, slaves, null, true);
                if (connections.Count > 0)
                {
                    // display port selection dialog
                    if (connections.Count > 1 || connections[0].OutputPorts.Count > 1)
                    {
                        var dlgVm = new PortSelectDialogViewModel(Slave);
                        foreach (var connection in connections) dlgVm.AddPortConnection(connection);

                        DialogService.ServiceLocator.Resolve<IDialogService>().ShowDialog(MainDialogVm, dlgVm);
                        if (dlgVm.DialogResult != DialogResult.EOk) return;

                        portName = dlgVm.SelectedParentOutputPort.PortConnection.InputPort.PortName;
                        parentOutputPortName = portName;
                        if (dlgVm.SelectedOutputPortOfSlaves != null)
                        {
                            nextParentSlave = dlgVm.SelectedOutputPortOfSlaves.OutputPort.Slave;
                            nextParentPortName = dlgVm.SelectedOutputPortOfSlaves.OutputPort.PortName;
                        }
                    }
                    else
                    {
                        portName = connections[0].InputPort.PortName;
                        parentOutputPortName = portName;
                        if (connections[0].OutputPorts.Count > 0)
                        {
                            nextParentSlave = connections[0].OutputPorts[0].Slave;
                            nextParentPortName = connections[0].OutputPorts[0].PortName;
                        }
                    }
                }
            }

            Mouse.OverrideCursor = Cursors.Wait;

            if (Slave.Device.EnableSlaves(slaves, parentSlave, parentOutputPortName, nextParentSlave, nextParentPortName))
            {
                result = true;
            }

            Mouse.OverrideCursor = null;

            if (!result)
            {
                DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                    MainDialogVm.LangMan[5640].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Disabling needs a connected slave and a selection without disabled slaves; the device
        /// model decides on the set.
        /// </summary>
        public bool CanDisableSlave
        {
            get
            {
                if (IsDisposing) return false;
                if (Slave.IsDisconnected) return false;

                if (!CollectSelectedSlavesOnly(out var slaves)) return false;
                return Device.CanDisableSlaves(slaves);
            }
        }

        /// <summary>
        /// Disables the selection after sorting it into bus order; an error box appears when
        /// collecting or disabling fails.
        /// </summary>
        public void DisableSlave()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // ReSharper disable once RedundantAssignment
            var result = false;

            if (CollectSelectedSlavesOnly(out var slaves))
            {
                Slave.Device.ProcessImage.SortSlavesInBusOrder(slaves);

                if (Slave.Device.DisableSlaves(slaves))
                {
                    result = true;
                }
            }

            if (!result)
            {
                DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                    MainDialogVm.LangMan[5639].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Collects without sub-device checks and accepts the selection only if no slave in it is
        /// disconnected or disabled.
        /// </summary>
        public bool CanResetEsiData
        {
            get
            {
                if (IsDisposing) return false;
                if (!CollectSelectedSlavesOnly(out var slaves, false, false)) return false;

                foreach (var slave in slaves)
                {
                    if (slave.IsDisconnected) return false;
                    if (slave.IsDisabled) return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Reloads ESI data for every selected slave. All slaves are checked first, so one that
        /// cannot reload stops the operation before any slave changes. If any slave uses MDP, the
        /// user picks whether top-level ESI is loaded: Cancel stops, Yes sets the flag, No
        /// continues without it. Dependencies are updated once after all reloads.
        /// </summary>
        public void ResetEsiData()
        {
            if (!CollectSelectedSlavesOnly(out var slaves, false, false)) return;

            foreach (var slave in slaves)
            {
                if (!slave.CanReloadEsiData())
                {
                    DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(
                        MainDialogVm,
                        MainDialogVm.LangMan[5632].Text,
                        EcDefaultSettings.ProductName,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }


            var loadMdpTopEsi = false;

            if (slaves.Any(s => s.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp)))
            {
                var result = DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(MainDialogVm,
                    LangMan[5614].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel) return;

                loadMdpTopEsi = (result == MessageBoxResult.Yes);
            }

            foreach (var slave in slaves)
            {
                slave.ReloadEsiData(loadMdpTopEsi, true);
            }

            // This slave's device covers the whole selection, because CollectSelectedSlavesOnly
            // rejects slaves from other devices.
            Device.UpdateDependencies();
        }

        /// <summary>
        /// Changing is offered for a single, enabled, connected slave.
        /// </summary>
        public bool CanChangeSlave
        {
            get
            {
                if (IsDisposing) return false;
                if (IsMultiSelection) return false;
                if (Slave.IsDisabled) return false;
                if (Slave.IsDisconnected) return false;

                return true;
            }
        }

        /// <summary>
        /// Replaces this slave's revision with one chosen in a dialog, optionally for every slave
        /// of the same type. For MDP slaves the user also chooses whether to load top-level ESI,
        /// and module addresses are checked for every target first. A failing check stops before
        /// any change, while a failing change shows a message and the loop goes on.
        /// </summary>
        public void ChangeSlave()
        {
            var dialogService = DialogService.ServiceLocator.Resolve<IDialogService>();

            var dlgVm = new ChangeSlaveDialogViewModel(Slave);
            if (!dlgVm.Items.Any())
            {
                dialogService.ShowMessageBox(MainDialogVm,
                    MainDialogVm.LangMan[1503].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            dialogService.ShowDialog(MainDialogVm, dlgVm);
            if (dlgVm.DialogResult != DialogResult.EOk) return;

            // No means only this slave is changed; it only becomes Yes when the user agrees in the
            // same-type question.
            var result = MessageBoxResult.No;
            var loadMdpTopEsi = false;

            // Example: with three slaves of this type on the device the count is 3, so the user is
            // asked whether all of them should change.
            if (Slave.Device.Slaves.Count(s => s.Type.Equals(Slave.Type)) > 1)
            {
                result = dialogService.ShowMessageBox(MainDialogVm,
                    string.Format(MainDialogVm.LangMan[1533].Text, Slave.Type), EcDefaultSettings.ProductName,
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
            }

            if (Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp))
            {
                loadMdpTopEsi = dialogService.ShowMessageBox(MainDialogVm,
                                    string.Format(MainDialogVm.LangMan[1534].Text, Slave.Type), EcDefaultSettings.ProductName,
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                
                List<EcSlave> devicesToProcess;
                // The list to check mirrors the list that will be changed below.
                if (result != MessageBoxResult.Yes) devicesToProcess = new List<EcSlave> {Slave};
                else devicesToProcess = Device.Slaves.Where(s => s.Type.Equals(Slave.Type)).ToList();
                
                // check mdp module end addresses
                foreach (var deviceToProcess in devicesToProcess)
                {
                    EcSlaveCfgMdp.ModuleEntry errorEntry;
                    // Each target is checked against the revision picked in the dialog; errorEntry
                    // names the module type shown in the message.
                    if (!Slave.Device.CheckMdpModulesForChangeSlave(deviceToProcess, dlgVm.SelectedItem.Revision, out errorEntry))
                    {
                        dialogService.ShowMessageBox(MainDialogVm,
                            string.Format(MainDialogVm.LangMan[1505].Text, deviceToProcess.Name, errorEntry.ModuleType), 
                            EcDefaultSettings.ProductName,
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
            }

            if (result == MessageBoxResult.No)
            {
                if (!Slave.Device.ChangeSlave(Slave, dlgVm.SelectedItem.Revision, loadMdpTopEsi))
                {
                    dialogService.ShowMessageBox(MainDialogVm,
                        MainDialogVm.LangMan[1504].Text, EcDefaultSettings.ProductName,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {
                // Every slave on the device whose Type matches is changed with the same revision
                // and ESI flag.
                foreach (var childSlave in Device.Slaves)
                {
                    if (Slave.Type != childSlave.Type) continue;

                    if (!childSlave.Device.ChangeSlave(childSlave, dlgVm.SelectedItem.Revision, loadMdpTopEsi))
                    {
                        dialogService.ShowMessageBox(MainDialogVm,
                            MainDialogVm.LangMan[1504].Text, EcDefaultSettings.ProductName,
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// Available only on a single connected slave while a project template is active and has a
        /// non-empty path.
        /// </summary>
        public bool CanSelectSlaveFromProjectTemplate
        {
            get
            {
                if (IsDisposing) return false;
                if (IsMultiSelection) return false;
                if (Slave.IsDisconnected) return false;

                return ViewModelSettings.ProjectTemplate.Activate && !string.IsNullOrEmpty(ViewModelSettings.ProjectTemplate.Path);
            }
        }

        /// <summary>
        /// Lets the user replace this slave with one from the project template. The settings are
        /// checked again, the dialog lists matching template slaves (revision optionally ignored),
        /// an empty list shows an information box, and confirming hands the chosen template slave
        /// to ReplaceSlave.
        /// </summary>
        public void SelectSlaveFromProjectTemplate()
        {
            var dialogService = DialogService.ServiceLocator.Resolve<IDialogService>();
            
            if (!ViewModelSettings.ProjectTemplate.Activate || 
                string.IsNullOrEmpty(ViewModelSettings.ProjectTemplate.Path))
                return;

            var dlgVm = new ChangeSlaveDialogViewModel(Slave, ViewModelSettings.ProjectTemplate.Path, ViewModelSettings.ProjectTemplate.IgnoreRevision);
            if (!dlgVm.Items.Any())
            {
                dialogService.ShowMessageBox(MainDialogVm,
                    MainDialogVm.LangMan[6432].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            dialogService.ShowDialog(MainDialogVm, dlgVm);
            if (dlgVm.DialogResult != DialogResult.EOk) return;
            
            Slave.Device.ReplaceSlave(Slave, dlgVm.SelectedItem.Slave);
        }

        /// <summary>
        /// Forwards a device notification to every tab view model and then down the tree. Messages
        /// are joined with Environment.NewLine, so {"a", "b"} arrives as "a", a line break, "b",
        /// and a null array as null. Children are either slave nodes, which recurse, or MDP slot
        /// nodes; for the root slave the children are taken from the device view model.
        /// </summary>
        public void NotifyGenericDeviceNotification(NotificationCode code, object data, string[] msgs)
        {
            foreach (var vm in ViewModels)
                vm.Value?.OnGenericDeviceNotification(code, data, msgs == null ? null : string.Join(Environment.NewLine, msgs));

            var children = DeviceVm?.RootSlaveVm == this ? DeviceVm.Children : Children;
            foreach (var child in children)
            {
                var svm = child as SlaveViewModel;
                if (svm != null)
                    svm.NotifyGenericDeviceNotification(code, data, msgs);
                else
                {
                    var mCoe = child as MdpSlotViewModel;
                    mCoe?.NotifyGenericDeviceNotification(code, data, msgs);
                }
            }
        }
        #endregion

        #endregion Methods

        #region Helpers

        /// <summary>
        /// Runs once from the constructor; the Command properties used here create their
        /// RelayCommands on first access.
        /// </summary>
        private void BuildContextMenu()
        {
            BuildCfgModeContextMenu();
            BuildDiagModeContextMenu();
        }

        /// <summary>
        /// Adds no items, which leaves the diagnose mode menu empty.
        /// </summary>
        private void BuildDiagModeContextMenu()
        {
        }

        /// <summary>
        /// Fills the configuration menu in a fixed order: append and remove, cut/copy/paste, MDP
        /// entries when supported, enable/disable, ESI and slave replacement, group commands, then
        /// HC group commands, separated by separators.
        /// </summary>
        private void BuildCfgModeContextMenu()
        {
            var items = _cfgContextMenu.MenuItems;
            items.Add(new MenuItemViewModel
            {
                FallbackText = "Append Slave",
                LanguageId = 210,
                InputGestureText = "Ins",
                MenuIconFromRessources = "append.png",
                Command = AppendCommand
            });
            items.Add(new MenuItemViewModel
            {
                FallbackText = "Remove Slave",
                LanguageId = 212,
                InputGestureText = "Del",
                MenuIconFromRessources = "remove.png",
                Command = RemoveCommand
            });
            items.Add(MenuItemViewModel.Separator);
            items.Add(new MenuItemViewModel
            {
                FallbackText = "Cut Slave",
                LanguageId = 213,
                InputGestureText = "Ctrl+X",
                MenuIconFromRessources = "cut.png",
                Command = CutCommand
            });
            items.Add(new MenuItemViewModel
            {
                FallbackText = "Copy Slave",
                LanguageId = 216,
                InputGestureText = "Ctrl+C",
                MenuIconFromRessources = "copy.png",
                Command = CopyCommand
            });
            items.Add(new MenuItemViewModel
            {
                FallbackText = "Paste Slave",
                LanguageId = 215,
                InputGestureText = "Ctrl+V",
                MenuIconFromRessources = "paste.png",
                Command = PasteCommand
            });
            items.Add(MenuItemViewModel.Separator);

            // Module entries appear only for slaves whose ESI supports MDP; for other slaves this
            // block and its separator are skipped.
            if (Slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp))
            {
                items.Add(new MenuItemViewModel
                {
                    FallbackText = "Append Module",
                    LanguageId = 231,
                    MenuIconFromRessources = "append.png",
                    Command = AppendMdpCommand
                });
                items.Add(new MenuItemViewModel
                {
                    FallbackText = "Paste Module",
                    LanguageId = 233,
                    MenuIconFromRessources = "paste.png",
                    Command = PasteMdpCommand
                });
                items.Add(MenuItemViewModel.Separator);
            }

            items.Add(new MenuItemViewModel
            {
                FallbackText = "Enable Slave",
                LanguageId = 248,
                MenuIconFromRessources = "append.png",
                Command = EnableSlaveCommand
            });

            items.Add(new MenuItemViewModel
            {
                FallbackText = "Disable Slave",
                LanguageId = 249,
                MenuIconFromRessources = "remove.png",
                Command = DisableSlaveCommand
            });
            items.Add(MenuItemViewModel.Separator);

            items.Add(new MenuItemViewModel
            {
                FallbackText = "Reset ESI data",
                LanguageId = 242,
                MenuIconFromRessources = "new.png",
                Command = ResetEsiDataCommand
            });

            items.Add(new MenuItemViewModel
            {
                FallbackText = "Change Slave",
                LanguageId = 250,
                MenuIconFromRessources = "edit.png",
                Command = ChangeSlaveCommand
            });
            
            items.Add(new MenuItemViewModel
            {
                FallbackText = "Select from Template",
                LanguageId = 254,
                MenuIconFromRessources = "edit.png",
                Command = SelectSlaveFromProjectTemplateCommand
            });
            
            items.Add(MenuItemViewModel.Separator);

            items.Add(new MenuItemViewModel
            {
                FallbackText = "Create Group",
                LanguageId = 221,
                MenuIconFromRessources = "hotconnect.png",
                Command = CreateGroupCommand
            });

            items.Add(new MenuItemViewModel
            {
                FallbackText = "Remove Group",
                LanguageId = 222,
                MenuIconFromRessources = "remove.png",
                Command = RemoveGroupCommand
            });

            items.Add(MenuItemViewModel.Separator);
            items.Add(new MenuItemViewModel
            {
                FallbackText = "Detach HC Group",
                LanguageId = 217,
                MenuIconFromRessources = "remove.png",
                Command = DetachHcGroupCommand
            });

            items.Add(new MenuItemViewModel
            {
                FallbackText = "Attach HC Group",
                LanguageId = 218,
                MenuIconFromRessources = "hotconnect.png",
                Command = AttachHcGroupCommand
            });

#region Plugin
            // The plugin manager gets the finished menu last, so it can act on the complete list
            // of built-in entries.
            MainDialogVm.PluginManager.UpdateMenu(EcViewPluginBase.EMenuType.EConfigSlave, _cfgContextMenu);
            #endregion
        }

        #endregion Helpers

        #region Helpers

        /// <summary>
        /// Rebinds this view model to a node and parent, which lets an existing instance be reused
        /// through mapping. It then refreshes text colour, group icon, children and node text, and
        /// finally the short info window. Nothing beyond the rebinding happens when Slave is null,
        /// for example while disposing.
        /// </summary>
        public void Update(SlaveTreeNode node, TreeViewItemViewModel parent,
            Dictionary<EcSlave, SlaveViewModel> mapping)
        {
            _slaveTreeNode = node;
            Parent = parent;
            if (Slave == null) return;

            // Disabled slaves are drawn in light grey, all others in black.
            TextColor = Slave.IsDisabled ? Brushes.LightGray : Brushes.Black;

            UpdateGroupIcon();
            UpdateChildren(mapping);
            UpdateNodeText();
            if (MainDialogVm != null)
                MainDialogVm.UpdateShortInfoWindow();
        }

        /// <summary>
        /// Uses the slave's display name when it is non-empty; an empty name on the root slave
        /// shows "EtherCAT-Master", and on any other slave leaves Text as it was.
        /// </summary>
        private void UpdateNodeText()
        {
            if (Slave == null) return;

            if (!Slave.DisplayName.Equals(string.Empty))
            {
                Text = Slave.DisplayName;
            }
            else if (Slave.IsRootSlave) Text = "EtherCAT-Master";
        }

        /// <summary>
        /// Rebuilds Children from the node's children in node order. A view model found in mapping
        /// under the same EcSlave is reused; otherwise a new one is created, as MdpSlaveViewModel
        /// for MDP slaves that are neither imported safety slaves nor have EBus output ports. Each
        /// child is then updated with the same mapping, which recurses down the tree.
        /// </summary>
        public virtual void UpdateChildren(Dictionary<EcSlave, SlaveViewModel> mapping)
        {
            Children.Clear();

            foreach (var childNode in _slaveTreeNode.Children)
            {
                SlaveViewModel svm;

                var slv = childNode.Slave;
                if (mapping == null || !mapping.ContainsKey(slv))
                {
                    svm = slv.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp) && !slv.IsImportedSafetySlave && !slv.HasEbusOutputPorts
                            ? MdpSlaveViewModel.Create(childNode, this)
                            : Create(childNode, this);
                }
                else
                {
                    svm = mapping[slv];
                }

                svm.Update(childNode, this, mapping);
                Children.Add(svm);
            }
        }

        /// <summary>
        /// Sets the small group marker. Diagnose mode shows none. Otherwise the first match wins:
        /// unconnected slaves get the remove image, then head of a single-slave group, head of a
        /// group, and member (last or body). Detached HC groups use floating variants for heads.
        /// Disabled slaves get no group marker unless unconnected.
        /// </summary>
        private void UpdateGroupIcon()
        {
            if (MainDialogVm.CurrOpMode == OperationMode.EDiagnose)
            {
                GroupIcon = null;
                return;
            }

            BitmapImage groupImg = null;
            if (Slave.Device.UnconnectedSlaves.Any(s => s == Slave))
                groupImg = EcIconManager.Instance["remove.png"];
            else if (!Slave.IsDisabled && EcDeviceCfgGroups.IsHeadOfSingleGroup(Slave))
                groupImg = Slave.Device.GroupsData.IsHeadOfDetachedHcGroup(Slave) ? EcIconManager.Instance["hcfloatfirstlast.png"] : EcIconManager.Instance["hcfirstlast.png"];
            else if (!Slave.IsDisabled && EcDeviceCfgGroups.IsHeadOfGroup(Slave))
                groupImg = Slave.Device.GroupsData.IsHeadOfDetachedHcGroup(Slave) ? EcIconManager.Instance["hcfloatfirst.png"] : EcIconManager.Instance["hcfirst.png"];
            else if (!Slave.IsDisabled && EcDeviceCfgGroups.IsMemberOfGroup(Slave))
                groupImg = EcDeviceCfgGroups.IsLastOfGroup(Slave) ? EcIconManager.Instance["hclast.png"] : EcIconManager.Instance["hcbody.png"];

            GroupIcon = groupImg;
        }

        /// <summary>
        /// Opens the ESI slave chooser anchored at this slave and appends the chosen devices. In
        /// slave mode the slave limit is checked with the real count, and the selection is emptied
        /// if the master lacks SoE while a chosen device supports it. New slaves are created from
        /// vendor id, product code and revision and appended at the chosen output port, passing the
        /// project template when active; failure shows an error box.
        /// </summary>
        private void CallSlaveSelectDialog()
        {
            var dlgVm = new SlaveSelectDialogViewModel(MainDialogVm.AppInstance.EsiManager)
            {
                Mode = SlaveSelectDialogViewModel.EMode.ESlave,
                Slave = Slave
            };
            dlgVm.Init();

            var dialogService = DialogService.ServiceLocator.Resolve<IDialogService>();
            dialogService.ShowDialog(MainDialogVm, dlgVm);
            if (dlgVm.DialogResult != DialogResult.EOk) return;

            var esiSlaves = dlgVm.GetSelectedEsiSlaves();

            // check max slave count and SoE support of the master
            if (dlgVm.Mode == SlaveSelectDialogViewModel.EMode.ESlave)
            {
                if (!DeviceVm.CheckMaxSlaveCount(esiSlaves.Count)) return;

                foreach (var esiSlave in esiSlaves)
                {
                    // If the master lacks SoE while a chosen device supports it, the whole
                    // selection is dropped rather than only one entry.
                    if (!Slave.Device.Emi.FeaturesGrp["SoE"].GetAsBoolean(EcEmiProperty.EObject.EValue) &&
                        esiSlave.IsSupported(EcEniSlave.EFeature.ESoe))
                    {
                        MainDialogVm.Logger.LogMsg(EcResources.Logger.LogMsg.FeatureNotSupportedByMaster, esiSlave.Name, "SoE");
                        esiSlaves.Clear();
                        break;
                    }
                }
            }

            if (esiSlaves.Count > 0)
            {
                // Stays null when no template is active, so the append call gets no template.
                EcDevice.ProjectTemplate template = null;
                if (ViewModelSettings.ProjectTemplate.Activate)
                {
                    template = new EcDevice.ProjectTemplate
                    {
                        Path = ViewModelSettings.ProjectTemplate.Path,
                        IgnoreRevision = ViewModelSettings.ProjectTemplate.IgnoreRevision
                    };
                }
                
                var slaves = esiSlaves.Select(esiSlave =>
                    EcSlave.CreateSlave(Slave.Device, esiSlave.VendorId,
                        esiSlave.ProductCode,
                        esiSlave.RevisionNo)).ToList();
                // The output port picked in the dialog decides where the new slaves are attached.
                var selectedOutPort = dlgVm.SelectedOutputPort.Port;
                var res = false;
                // The append call is run through the test script manager's performance wrapper;
                // res carries its result out of the lambda.
                EcTestScriptManager.Perf("Slave.AppendSlaves3",
                    () => { res = Slave.AppendSlaves3(slaves, selectedOutPort.Name, template); });
                if (!res)
                {
                    dialogService.ShowMessageBox(MainDialogVm,
                    MainDialogVm.LangMan[5638].Text, EcDefaultSettings.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Gathers the EcSlave objects of all selected tree nodes that are slave view models with a
        /// bound slave. The whole collection fails when a slave is disabled (unless
        /// ignoreDisabled), belongs to another device, or, with checkSubDevices, breaks the
        /// sub-device pairing. Returns true only when at least one slave remains.
        /// </summary>
        private bool CollectSelectedSlavesOnly(out List<EcSlave> slaves, bool ignoreDisabled = false, bool checkSubDevices = true)
        {
            slaves = new List<EcSlave>();
            var nodes = MainDialogVm.SelectedTreeNodes;

            // With no selection list at all the method fails with an empty output list.
            if (nodes == null) return false;
            var slavesVm = nodes.Select(node => node as SlaveViewModel).Where(svm => svm != null && svm.Slave != null).ToList();
            var ecSlaves = slavesVm.Select(svm => svm.Slave).ToList();

            foreach (var slave in ecSlaves)
            {
                if (!ignoreDisabled && slave.IsDisabled) return false;
                // Every selected slave must belong to the device shown by this node's device view
                // model, so operations never span devices.
                if (DeviceVm.Device.Device != slave.Device) return false;

                // Example: a sub device whose MainSubDevice is 100 passes only if a selected slave
                // has Address 100, and a main sub device at Address 100 passes only if some
                // selected slave names 100 as its MainSubDevice.
                if (checkSubDevices)
                {
                    // check if main sub device is selected
                    if (slave.IsSubDevice && ecSlaves.All(s => s.Address != slave.MainSubDevice))
                        return false;

                    // check if all sub devices are selected
                    if (slave.IsMainSubDevice && ecSlaves.All(s => s.MainSubDevice != slave.Address))
                        return false;
                }
                
                // Duplicate nodes for the same slave are added once, compared by reference,
                // keeping the first position.
                if (!slaves.Any(s => s == slave)) slaves.Add(slave);
            }

            return slaves.Count > 0;
        }

        /// <summary>
        /// Adds a sub tree to the collected selection: for copying it is built from the selected
        /// slaves alone, otherwise it is extracted from the device tree. Returns false when
        /// collection fails or no sub tree could be built.
        /// </summary>
        private bool CollectSelectedSlaves(out List<EcSlave> slaves, out EcTree subTree,
            bool ignoreDisabled = false, bool forCopy = false)
        {
            subTree = null;

            if (!CollectSelectedSlavesOnly(out slaves, ignoreDisabled)) return false;

            if (slaves.Count > 0)
            {
                subTree = forCopy ? EcTree.BuildSubTreeOfSingleSlaves(slaves) : Device.Tree.ExtractSubTree(slaves);
                return subTree != null;
            }

            return false;
        }

        #endregion Helpers
    }
}
