/*
 * Represents one slot of an MDP slave in the tree and offers append, remove, cut, copy and paste
 * of its module through lazily created commands, each guarded by a `Can*` property. Cut and copy
 * go through `EcClipboard`. Cut stores a local in-process reference to the slave and slot, which
 * paste turns into a move. Copy stores global data: the whole configuration serialized together
 * with the device index, slave id and slot number, which paste resolves in a read-only copy and
 * then copies from. Append and paste target this slot only while it holds no module and otherwise
 * fall through to the next slot. The configuration-mode context menu is built once in the
 * constructor, and `OnOperationModeSwitch` swaps the visible items per mode. `Update` refreshes
 * text, icon and color from a slot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using EcCore;
using EcResources.Language;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.ItemVM;
using EcViewResources;

namespace EcViewModel.TreeVM
{
    public class MdpSlotViewModel : TreeViewSubItemViewModel
    {
        public IEcCustomPropertyList CustomProperties { get; private set; }
        public EcSlaveCfgMdp.Slot SlotVm { get; private set; }
        public MdpSlaveViewModel ParentVm { get; private set; }
        public Dictionary<string, ViewModelBase> ViewModels { get; private set; }

        public bool IsCaptureFileMode
        {
            // While disposing this answers false without touching `ParentVm`, which `OnDispose`
            // sets to null.
            get { return !IsDisposing && ParentVm.DeviceVm.IsCaptureFileMode; }
        }

        public bool IsNotCaptureFileMode
        {
            // Returns true while disposing, the mirror of `IsCaptureFileMode`, without
            // dereferencing the nulled `ParentVm`.
            get { return IsDisposing || ParentVm.DeviceVm.IsNotCaptureFileMode; }
        }

        private RelayCommand _appendCommand;

        public ICommand AppendCommand
        {
            get
            {
                // Each command is created on first access and cached; its can-execute delegate
                // re-reads the matching `Can*` property.
                return _appendCommand ?? (_appendCommand = new RelayCommand(param =>
                                                                            {
                                                                                Append();
                                                                            },
                                                                             param =>
                                                                             {
                                                                                 return CanAppend;
                                                                             }));
            }
        }

        private RelayCommand _removeCommand;

        public ICommand RemoveCommand
        {
            get
            {
                return _removeCommand ?? (_removeCommand = new RelayCommand(param =>
                                                                            {
                                                                                Remove();
                                                                            },
                                                                            param =>
                                                                            {
                                                                                return CanRemove;
                                                                            }));
            }
        }

        private RelayCommand _cutCommand;

        public ICommand CutCommand
        {
            get
            {
                return _cutCommand ?? (_cutCommand = new RelayCommand(param =>
                                                                      {
                                                                          Cut();
                                                                      },
                                                                      param =>
                                                                      {
                                                                          return CanCut;
                                                                      }));
            }
        }

        private RelayCommand _copyCommand;

        public ICommand CopyCommand
        {
            get
            {
                return _copyCommand ?? (_copyCommand = new RelayCommand(param =>
                                                                        {
                                                                            Copy();
                                                                        },
                                                                        param =>
                                                                        {
                                                                            return CanCopy;
                                                                        }));
            }
        }

        private RelayCommand _pasteCommand;

        public ICommand PasteCommand
        {
            get
            {
                return _pasteCommand ?? (_pasteCommand = new RelayCommand(param =>
                                                                          {
                                                                              Paste();
                                                                          },
                                                                          param =>
                                                                          {
                                                                              return CanPaste;
                                                                          }));
            }
        }

        /// <summary>
        /// Requires this slot to carry a module entry, at least one slot of the slave to be free,
        /// and slave support for `EMdpAnyWithAny`. Disposing, multi-selection or a disabled slave
        /// rule it out first.
        /// </summary>
        private bool CanAppend
        {
            get
            {
                if (IsDisposing)
                {
                    return false;
                }

                if (ParentVm.IsMultiSelection)
                {
                    return false;
                }

                if (ParentVm.Slave.IsDisabled)
                {
                    return false;
                }

                if (SlotVm.ModuleEntry == null)
                {
                    return false;
                }

                // When every slot already has a module assigned, there is nowhere to append.
                if (ParentVm.Slave.MdpData.Slots.All(s =>
                                                     {
                                                         return s.IsModuleAssigned;
                                                     }))
                {
                    return false;
                }

                return ParentVm != null && ParentVm.Slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMdpAnyWithAny);
            }
        }

        public void Append()
        {
            if (!CanAppend)
            {
                return;
            }

            // A cancelled dialog yields null and nothing changes.
            var moduleEntry = CallSlaveSelectDialog(MainDialogVm, ParentVm.Slave, SlotVm);
            if (moduleEntry == null)
            {
                return;
            }

            var slotVm = SlotVm;
            // Because `CanAppend` demands a module entry here, the new module normally goes to the
            // following slot. For example, appending on the slot at index 2 of 5 applies it at
            // index 3, and on the last slot nothing happens.
            if (SlotVm.ModuleEntry != null)
            {
                slotVm = FindNextSlot(SlotVm);
                if (slotVm == null)
                {
                    return;
                }
            }

            ParentVm.Slave.MdpData.ApplySlot(slotVm, moduleEntry, false);
        }

        /// <summary>
        /// Removal is only offered for a slot that holds a module entry.
        /// </summary>
        private bool CanRemove
        {
            get
            {
                if (IsDisposing)
                {
                    return false;
                }

                if (ParentVm.IsMultiSelection)
                {
                    return false;
                }

                if (ParentVm.Slave.IsDisabled)
                {
                    return false;
                }

                if (SlotVm.ModuleEntry != null)
                {
                    return true;
                }

                return false;
            }
        }

        public void Remove()
        {
            if (!CanRemove)
            {
                return;
            }

            var forceUpdate = false;
            // `moveSubsequentAssignments` is requested only when the feature is supported and a
            // later slot exists. For the last slot it is false.
            if (ParentVm.Slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMdpAnyWithAny) && FindNextSlot(SlotVm) != null)
            {
                forceUpdate = true;
            }

            ParentVm.Slave.MdpData.ClearSlot(SlotVm, moveSubsequentAssignments: forceUpdate);
        }

        /// <summary>
        /// Unlike remove, cut and copy do not require the slot to hold a module.
        /// </summary>
        private bool CanCut
        {
            get
            {
                if (IsDisposing)
                {
                    return false;
                }

                if (ParentVm.IsMultiSelection)
                {
                    return false;
                }

                if (ParentVm.Slave.IsDisabled)
                {
                    return false;
                }

                return true;
            }
        }

        public void Cut()
        {
            if (!CanCut)
            {
                return;
            }

            // The clipboard write is bracketed by a reset call before it and a call with `reset`
            // false after it. Both calls are delegated to the device view model.
            ChangeColorOfPendingCutSlot();
            EcClipboard.SetLocalData(ParentVm.Slave, SlotVm);
            ChangeColorOfPendingCutSlot(false);
        }

        private bool CanCopy
        {
            get
            {
                if (IsDisposing)
                {
                    return false;
                }

                if (ParentVm.IsMultiSelection)
                {
                    return false;
                }

                if (ParentVm.Slave.IsDisabled)
                {
                    return false;
                }

                return true;
            }
        }

        public void Copy()
        {
            if (!CanCopy)
            {
                return;
            }

            // Only the reset call is made. The copy is then serialized globally, and the device
            // context menu is rebuilt to reflect the new clipboard content.
            ChangeColorOfPendingCutSlot();
            EcClipboard.SetGlobalData(ParentVm.Slave, SlotVm);
            MainDialogVm.UpdateDeviceContextMenu();
        }

        public bool CanPaste
        {
            get
            {
                if (IsDisposing)
                {
                    return false;
                }

                if (ParentVm.IsMultiSelection)
                {
                    return false;
                }

                // Checks only the slave and the clipboard; the target slot is chosen in `Paste`.
                return CanPasteModule(ParentVm.Slave);
            }
        }

        public void Paste()
        {
            if (!CanPaste)
            {
                return;
            }

            ChangeColorOfPendingCutSlot();

            var slotVm = SlotVm;
            // An empty slot receives the paste directly. An occupied one forwards it to the next
            // slot, and the last occupied slot aborts.
            if (SlotVm.ModuleEntry != null)
            {
                slotVm = FindNextSlot(SlotVm);
                if (slotVm == null)
                {
                    return;
                }
            }

            PasteModule(MainDialogVm, ParentVm.Slave, slotVm);
        }

        /// <summary>
        /// Item sets for the two operation modes, copied into `ContextMenu` by
        /// `OnOperationModeSwitch`.
        /// </summary>
        private readonly MenuItemViewModel _cfgContextMenu = new MenuItemViewModel();
        private readonly MenuItemViewModel _diagContextMenu = new MenuItemViewModel();

        protected MdpSlotViewModel(MdpSlaveViewModel parentVm, EcSlaveCfgMdp.Slot slotVm) : base(parentVm)
        {
            ViewModels = new Dictionary<string, ViewModelBase>();
            // `slotVm.Nr` scopes the slave's custom properties to this slot.
            CustomProperties = EcCustomPropertyList.CreateMdpSlavesHelper(parentVm.Slave.CustomProperties, slotVm.Nr);

            // `ParentVm` must be assigned before `BuildContextMenu`, which reads `ParentVm.Slave`.
            ParentVm = parentVm;
            SlotVm = slotVm;

            BuildContextMenu();
        }

        public static MdpSlotViewModel Create(MdpSlaveViewModel parentVm, EcSlaveCfgMdp.Slot slotVm)
        {
            // `Init` runs after construction because the sub view models need `ParentVm` and
            // `SlotVm` already set.
            var vm = new MdpSlotViewModel(parentVm, slotVm);
            vm.Init();
            return vm;
        }

        protected override void Init()
        {
            // The "General" key is read back by `GetShortInfo`. "Variables" receives this slot as
            // its owner.
            ViewModels["General"] = new CfgSlotGeneralViewModel(ParentVm, SlotVm);
            ViewModels["Variables"] = new VariablesViewModel(ParentVm.DeviceVm, null, this, false);

            base.Init();
        }

        protected override void OnDispose()
        {
            // Sub view models are disposed before the references are dropped. After that, the
            // `IsDisposing` guards keep commands from reaching the nulled parent.
            foreach (var viewModelPair in ViewModels)
            {
                if (viewModelPair.Value != null)
                {
                    viewModelPair.Value.Dispose();
                }
            }

            CustomProperties = null;
            ParentVm = null;
            SlotVm = null;

            base.OnDispose();
        }

        public override void OnOperationModeSwitch(OperationMode mode)
        {
            // `EConfig` selects the configuration menu and any other mode uses the diagnose menu.
            // The same item instances are shared, not copied.
            var newContextMenu = mode == OperationMode.EConfig ? _cfgContextMenu : _diagContextMenu;
            ContextMenu.MenuItems.Clear();
            foreach (MenuItemViewModel menuItem in newContextMenu.MenuItems)
            {
                ContextMenu.MenuItems.Add(menuItem);
            }

            // A mode whose menu has no items hides the context menu entirely.
            ContextMenu.Visibility = ContextMenu.MenuItems.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        public override void OnLanguageSwitch()
        {
            // Both menus are relabelled, so switching mode later shows current texts.
            LanguageSwitch(_cfgContextMenu);
            LanguageSwitch(_diagContextMenu);
        }

        public override string[][] GetShortInfo()
        {
            // The indexer throws if "General" is missing; `Init` always sets it. A value of
            // another type yields null.
            var vmSlotGeneral = ViewModels["General"] as CfgSlotGeneralViewModel;
            if (vmSlotGeneral == null) //e.g. if this is a terminal
            {
                return null;
            }

            // Three rows of label and value: module type, vendor and module name.
            return new string[3][]
                   {
                       new[]
                       {
                           LangMan[2011].Text, vmSlotGeneral.ModuleType
                       },
                       new[]
                       {
                           LangMan[2013].Text, vmSlotGeneral.SlaveVendor
                       },
                       new[]
                       {
                           LangMan[2012].Text, vmSlotGeneral.ModuleName
                       },
                   };
        }

        public override void UpdateSlaveState()
        {
            System.Windows.Media.Imaging.BitmapImage icon;
            if (MainDialogVm.CurrOpMode == OperationMode.EDiagnose)
            {
                // The diagnose icon follows the parent slave's "GeneralDiag" state. The cast
                // throws if that entry has another type, and any state other than PreOp, SafeOp or
                // Op shows the Init icon.
                var diagGeneralVm = (DiagGeneralViewModel)ParentVm.ViewModels["GeneralDiag"];
                switch (diagGeneralVm.CurrentStateAsEnum)
                {
                    case EcEtherCatState.EPreop:
                        icon = TreeViewItemViewModel.DiagDevicePreOpIcon;
                        break;
                    case EcEtherCatState.ESafeop:
                        icon = TreeViewItemViewModel.DiagDeviceSafeOpIcon;
                        break;
                    case EcEtherCatState.EOp:
                        icon = TreeViewItemViewModel.DiagDeviceOpIcon;
                        break;
                    default:
                        icon = TreeViewItemViewModel.DiagDeviceInitIcon;
                        break;
                }
            }
            else
            {
                icon = CfgMdpViewModel.LoadSlotImage(SlotVm);
            }

            Icon = icon;
            MainDialogVm.UpdateTopologyView(this, true);
        }

        public void NotifyGenericDeviceNotification(NotificationCode code, object data, string[] msgs)
        {
            foreach (KeyValuePair<string, ViewModelBase> viewModelPair in ViewModels)
            {
                if (viewModelPair.Value != null)
                {
                    // Null message arrays pass through as null; otherwise the messages are joined
                    // with line breaks. Null sub view models are skipped.
                    viewModelPair.Value.OnGenericDeviceNotification(code, data, msgs == null ? null : string.Join(Environment.NewLine, msgs));
                }
            }
        }

        public void Update(EcSlaveCfgMdp.Slot slot)
        {
            // Replaces the tracked slot, so later commands act on the slot passed here.
            SlotVm = slot;

            var text = slot.Name;
            var icon = TreeViewItemViewModel.DefaultImg;
            var textColor = (System.Windows.Media.Brush)System.Windows.Media.Brushes.DarkGray;

            if (slot.IsModuleAssigned)
            {
                // Format `D3` pads the slot number to at least three digits. For example, slot 7
                // with module "AI4" shows "007: AI4", and slot 1234 shows "1234: …".
                text = string.Format("{0:D3}: {1}", slot.Nr, ParentVm.MdpData.GetCustomModuleNameOfSlot(slot));
                icon = CfgMdpViewModel.LoadSlotImage(slot);
                // A disabled slave shows assigned modules in light gray. Unassigned slots stay
                // dark gray with the default icon and a " [--]" suffix.
                textColor = !ParentVm.Slave.IsDisabled ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.LightGray;
            }
            else
            {
                text += " [--]";
            }

            this.Text = text;
            this.Icon = icon;
            this.TextColor = textColor;
        }

        private void ChangeColorOfPendingCutSlot(bool reset = true)
        {
            ParentVm.DeviceVm.ChangeColorOfPendingCutSlot(reset);
        }

        /// <summary>
        /// Two clipboard channels under one format key. Local data holds live references for a cut,
        /// and global data holds a self-contained serialized snapshot for a copy.
        /// </summary>
        public class EcClipboard
        {
            /// <summary>
            /// The format key shared by the local and global entries.
            /// </summary>
            public const string DataFormat = "EcEngineer_{5C7B8F5B-CCB1-40D7-9E2F-4EED9969C091}";

            public static void SetLocalData(EcSlave slave, EcSlaveCfgMdp.Slot slot)
            {
                EcClipboardManager.Instance.SetLocalData(DataFormat, new LocalData
                                                                     {
                                                                         Slave = slave,
                                                                         Slot = slot
                                                                     });
            }

            public static bool GetLocalData(out EcSlave slave, out EcSlaveCfgMdp.Slot slot)
            {
                slave = null;
                slot = null;

                // Returns false, with both outputs null, when there is no local entry or it is not
                // a `LocalData`.
                var data = EcClipboardManager.Instance.GetLocalData(DataFormat) as LocalData;
                if (data == null)
                {
                    return false;
                }
                slave = data.Slave;
                slot = data.Slot;
                return true;
            }

            /// <summary>
            /// Identifies the slot by device index, slave id and slot number inside a complete
            /// serialized configuration, so it can be resolved without live object references.
            /// </summary>
            [Serializable]
            public class GlobalData
            {
                public int Device { get; set; }
                public string SlaveType { get; set; }
                public uint SlaveId { get; set; }
                public uint SlotNr { get; set; }
                public byte[] ConfigFile { get; set; }
            }

            public static void SetGlobalData(EcSlave slave, EcSlaveCfgMdp.Slot slot)
            {
                var config = slave.Device.AppInstance.Configuration;
                using (var ms = new MemoryStream())
                {
                    // If serialization fails, nothing is stored and the previous clipboard content
                    // remains.
                    if (!config.Save(ms, true))
                    {
                        return;
                    }

                    var globalData = new GlobalData
                                     {
                                         Device = config.Devices.IndexOf(slave.Device),
                                         SlaveType = slave.Type,
                                         SlaveId = ((EcTreeDevice)slave).UniqueId,
                                         SlotNr = slot.Nr,
                                         ConfigFile = ms.ToArray()
                                     };

                    EcClipboardManager.Instance.SetData(DataFormat, globalData);
                }
            }

            /// <summary>
            /// Lets `CanPasteModule` check the slave type without loading the stored configuration.
            /// On false, `slaveType` stays "" and the flag stays false.
            /// </summary>
            public static bool GetGlobalDataFast(out string slaveType, out bool isConfigFileLoaded)
            {
                slaveType = "";
                isConfigFileLoaded = false;

                var data = EcClipboardManager.Instance.GetData(DataFormat) as GlobalData;
                if (data == null)
                {
                    return false;
                }

                slaveType = data.SlaveType;
                isConfigFileLoaded = EcConfiguration.IsReadOnlyConfigurationLoaded(data.ConfigFile);
                return true;
            }

            public static bool GetGlobalData(MainDialogViewModel mainDialogVm, out EcSlave slave, out EcSlaveCfgMdp.Slot slot)
            {
                slave = null;
                slot = null;

                var globalData = EcClipboardManager.Instance.GetData(DataFormat) as GlobalData;
                if (globalData == null)
                {
                    return false;
                }

                EcConfiguration config = null;
                // When the configuration is not already loaded read-only, loading runs under a
                // progress dialog; otherwise it is loaded directly.
                if (!EcConfiguration.IsReadOnlyConfigurationLoaded(globalData.ConfigFile))
                {
                    ProgressDialogViewModelHelper.Show(mainDialogVm, mainDialogVm.LangMan[1058].Text, () =>
                                                                                                      {
                                                                                                          config = EcConfiguration.LoadConfigurationForRead(globalData.ConfigFile);
                                                                                                      }, false);
                }
                else
                {
                    config = EcConfiguration.LoadConfigurationForRead(globalData.ConfigFile);
                }

                if (config == null)
                {
                    return false;
                }

                // The device index and `UniqueId` are resolved in the loaded copy, so the returned
                // slave and slot belong to that read-only configuration, not the live one.
                slave = config.Devices[globalData.Device].Slaves.FirstOrDefault(s =>
                                                                                {
                                                                                    return ((EcTreeDevice)s).UniqueId == globalData.SlaveId;
                                                                                });
                if (slave == null)
                {
                    return false;
                }

                // Any lookup miss, whether configuration, slave or slot, returns false and leaves
                // the outputs null.
                slot = slave.MdpData.FindSlot(globalData.SlotNr);
                if (slot == null)
                {
                    return false;
                }

                return true;
            }

            public static void Clear()
            {
                EcClipboardManager.Instance.Clear();
            }

            public class LocalData
            {
                public EcSlave Slave { get; set; }
                public EcSlaveCfgMdp.Slot Slot { get; set; }
            }
        }

        public static bool CanPasteModule(EcSlave slave)
        {
            if (slave.IsDisabled)
            {
                return false;
            }

            EcSlave originSlave;
            EcSlaveCfgMdp.Slot originSlot;
            // Local data takes precedence. When it is present, global data is never consulted,
            // even if the local checks reject the paste.
            if (EcClipboard.GetLocalData(out originSlave, out originSlot))
            {
                // A move needs a free slot, the same slave type, the same device and the same
                // address, which confines a cut-and-paste to one slave.
                if (slave.MdpData.Slots.All(s =>
                                            {
                                                return s.IsModuleAssigned;
                                            }))
                {
                    return false;
                }

                if (!originSlave.Type.Equals(slave.Type))
                {
                    return false;
                }

                if (originSlave.Device != slave.Device)
                {
                    return false;
                }

                if (originSlave.Address != slave.Address)
                {
                    return false;
                }

                return true;
            }

            string slaveType;
            bool isConfigFileLoaded;
            if (EcClipboard.GetGlobalDataFast(out slaveType, out isConfigFileLoaded))
            {
                // A copy needs only a free slot and a matching slave type; the device is not
                // compared.
                if (slave.MdpData.Slots.All(s =>
                                            {
                                                return s.IsModuleAssigned;
                                            }))
                {
                    return false;
                }

                if (!slaveType.Equals(slave.Type))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        public static void PasteModule(MainDialogViewModel mainDialogVm, EcSlave slave, EcSlaveCfgMdp.Slot slot)
        {
            if (!CanPasteModule(slave))
            {
                return;
            }

            EcSlave originSlave;
            EcSlaveCfgMdp.Slot originSlot;
            if (EcClipboard.GetLocalData(out originSlave, out originSlot))
            {
                // The clipboard is cleared before moving, so a cut pastes at most once. A failed
                // move shows message 5635.
                EcClipboard.Clear();

                if (!slave.MdpData.MoveModule(originSlot, slot))
                {
                    DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(mainDialogVm, mainDialogVm.LangMan[5635].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                return;
            }

            EcSlave globalOriginSlave;
            EcSlaveCfgMdp.Slot globalOriginSlot;
            if (EcClipboard.GetGlobalData(mainDialogVm, out globalOriginSlave, out globalOriginSlot))
            {
                // The global entry is also cleared, so a copied module can be pasted only once. If
                // resolving the global data fails, nothing is cleared and no message appears.
                EcClipboard.Clear();

                if (!slave.MdpData.CopyModule(globalOriginSlot, slot))
                {
                    DialogService.ServiceLocator.Resolve<IDialogService>().ShowMessageBox(mainDialogVm, mainDialogVm.LangMan[5634].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        public static EcSlaveCfgMdp.ModuleEntry CallSlaveSelectDialog(MainDialogViewModel mainDialogVm, EcSlave slave, EcSlaveCfgMdp.Slot slotVm)
        {
            // Opens the selection dialog in MDP mode, limited to this slave and slot.
            var dialogVm = new SlaveSelectDialogViewModel(mainDialogVm.AppInstance.EsiManager)
                           {
                               Mode = SlaveSelectDialogViewModel.EMode.EMdp,
                               Slave = slave,
                               SlotVm = slotVm
                           };
            dialogVm.Init();

            DialogService.ServiceLocator.Resolve<IDialogService>().ShowDialog(mainDialogVm, dialogVm);
            if (dialogVm.DialogResult != DialogResult.EOk)
            {
                return null;
            }

            // A non-OK result returns null. Otherwise the chosen module is looked up by its ident
            // in the slave's own MDP data.
            return slave.MdpData.FindModuleEntry(dialogVm.SelectedDevice.ModuleEntry.ModuleIdent);
        }

        private void BuildContextMenu()
        {
            BuildCfgModeContextMenu();
        }

        private MenuItemViewModel _appendMenuItem;
        private MenuItemViewModel _removeMenuItem;

        private void BuildCfgModeContextMenu()
        {
            var list = _cfgContextMenu.MenuItems;

            _appendMenuItem = new MenuItemViewModel
                              {
                                  FallbackText = "Append Module",
                                  LanguageId = 230,
                                  MenuIconFromRessources = "append.png",
                                  Command = AppendCommand
                              };
            list.Add(_appendMenuItem);

            _removeMenuItem = new MenuItemViewModel
                              {
                                  FallbackText = "Remove Module",
                                  LanguageId = 232,
                                  MenuIconFromRessources = "remove.png",
                                  Command = RemoveCommand
                              };
            list.Add(_removeMenuItem);

            // Append and Remove are always present. The separator and the cut, copy and paste
            // items are added only with `EMdpAnyWithAny` support, and this check runs once, at
            // construction.
            if (!ParentVm.Slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMdpAnyWithAny))
            {
                return;
            }

            list.Add(MenuItemViewModel.Separator);

            {
                var menuItem = new MenuItemViewModel
                               {
                                   FallbackText = "Cut Module",
                                   LanguageId = 234,
                                   MenuIconFromRessources = "cut.png",
                                   Command = CutCommand
                               };
                list.Add(menuItem);
            }

            {
                var menuItem = new MenuItemViewModel
                               {
                                   FallbackText = "Copy Module",
                                   LanguageId = 237,
                                   MenuIconFromRessources = "copy.png",
                                   Command = CopyCommand
                               };
                list.Add(menuItem);
            }

            {
                var menuItem = new MenuItemViewModel
                               {
                                   FallbackText = "Paste Module",
                                   LanguageId = 235,
                                   MenuIconFromRessources = "paste.png",
                                   Command = PasteCommand
                               };
                list.Add(menuItem);
            }
        }

        public EcSlaveCfgMdp.Slot FindNextSlot(EcSlaveCfgMdp.Slot mdpSlot)
        {
            // Reads the slots via `ParentVm.MdpData`. Occupancy of the returned slot is not
            // checked.
            var allSlots = ParentVm.MdpData.Slots;
            var index = allSlots.IndexOf(mdpSlot);
            // Returns null when the slot is not in the list or is the last one. For example, with
            // 4 slots, index 3 yields null and index 1 yields the slot at index 2.
            if (index == -1)
            {
                return null;
            }

            if (index + 1 == allSlots.Count)
            {
                return null;
            }

            return allSlots[index + 1];
        }
    }
}
