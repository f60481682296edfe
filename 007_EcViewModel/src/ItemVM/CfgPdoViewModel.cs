/*
 * Drives the PDO configuration page of one slave. It shows the input and output PDOs as two trees
 * of PDO rows with entry rows under them, and passes add, edit, delete, move, import and
 * assignment changes to the slave's PdosData. Update rebuilds both trees from PdosData through
 * UpdatePdoList and lets each TreeSelectionHelper decide whether the new list replaces the old one
 * and what gets selected. The selection and focus setters keep _isOutputDirection current, and
 * every command uses it to choose which tree it acts on. Rebuilds are deferred while the view is
 * inactive, using _isRefreshPending, which OnActivation consumes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using EcCore;
using EcEniEngine;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;
using EcViewResources;
using Ec = EcCore.EcDefaultSettings;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// Row objects created here get this instance as Parent, and a PDO row's checkbox calls back
    /// into ChangePdoSelection.
    /// </summary>
    public class CfgPdoViewModel : ViewModelBase
    {
        private readonly MainDialogViewModel _mainDialogVm;
        private readonly DeviceViewModel _deviceVm;
        private readonly EcSlave _slave;

        /// <summary>
        /// Set by the constructor and by PDO notifications that arrive while the view is inactive,
        /// so the next OnActivation runs a single Update.
        /// </summary>
        private bool _isRefreshPending;

        private ObservableCollection<CfgPdoViewModelPdoVm> _inputPdos;
        private object _selectedInputItem;
        private List<object> _selectedInputItems;
        private bool _inputPdosEnabled;
        private bool _inputPdosHasFocus;
        private ObservableCollection<CfgPdoViewModelPdoVm> _outputPdos;
        private object _selectedOutputItem;
        private List<object> _selectedOutputItems;
        private bool _outputPdosEnabled;
        /// <summary>
        /// False means the input tree is the active one. Assigning a selected item or list, or
        /// giving a tree focus, sets this flag. SelectedPdo, SelectedPdos, the LastAction target,
        /// and the dialog's Rx/Tx direction all read it.
        /// </summary>
        private bool _isOutputDirection;
        private bool _outputPdosHasFocus;

        private ICommand _addCommand;
        /// <summary>
        /// The commands are created on first access. Their CanExecute re-reads the Can* properties,
        /// so the button state follows the current selection and slave state.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new RelayCommand(param => Add(), param => CanAdd));

        private ICommand _editCommand;
        public ICommand EditCommand => _editCommand ?? (_editCommand = new RelayCommand(param => Edit(), param => CanEdit));

        private ICommand _deleteCommand;
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand(param => Delete(), param => CanDelete));

        private ICommand _moveUpCommand;
        public ICommand MoveUpCommand => _moveUpCommand ?? (_moveUpCommand = new RelayCommand(param => MoveUp(), param => CanMoveUp));

        private ICommand _moveDownCommand;
        public ICommand MoveDownCommand => _moveDownCommand ?? (_moveDownCommand = new RelayCommand(param => MoveDown(), param => CanMoveDown));

        private ICommand _importCommand;
        public ICommand ImportCommand => _importCommand ?? (_importCommand = new RelayCommand(param => Import(), param => CanImport));

        public TreeSelectionHelper SelectionHelperInputPdos { get; private set; }
        public ObservableCollection<CfgPdoViewModelPdoVm> InputPdos
        {
            get { return _inputPdos; }
            set
            {
                if (_inputPdos != value)
                {
                    _inputPdos = value;
                    OnPropertyChanged("InputPdos");
                }
            }
        }
        public object SelectedInputItem
        {
            get { return _selectedInputItem; }
            set
            {
                if (_selectedInputItem != value)
                {
                    _selectedInputItem = value;
                    // Any assignment, including null, makes the input tree the active direction.
                    _isOutputDirection = false;
                    OnPropertyChanged("SelectedInputItem");
                }
            }
        }
        public List<object> SelectedInputItems
        {
            get { return _selectedInputItems; }
            set
            {
                if (_selectedInputItems != value)
                {
                    _selectedInputItems = value;
                    _isOutputDirection = false;
                    OnPropertyChanged("SelectedInputItems");
                }
            }
        }
        public bool InputPdosEnabled
        {
            get { return _inputPdosEnabled; }
            set
            {
                if (_inputPdosEnabled != value)
                {
                    _inputPdosEnabled = value;
                    OnPropertyChanged("InputPdosEnabled");
                }
            }
        }
        public bool InputPdosHasFocus
        {
            get { return _inputPdosHasFocus; }
            set
            {
                if (_inputPdosHasFocus != value)
                {
                    _inputPdosHasFocus = value;
                    // Only gaining focus switches the direction. Losing focus leaves the other
                    // tree's claim unchanged.
                    if (_inputPdosHasFocus)
                    {
                        _isOutputDirection = false;
                    }
                    OnPropertyChanged("InputPdosHasFocus");
                }
            }
        }

        public TreeSelectionHelper SelectionHelperOutputPdos { get; private set; }
        public ObservableCollection<CfgPdoViewModelPdoVm> OutputPdos
        {
            get { return _outputPdos; }
            set
            {
                if (_outputPdos != value)
                {
                    _outputPdos = value;
                    OnPropertyChanged("OutputPdos");
                }
            }
        }
        public object SelectedOutputItem
        {
            get { return _selectedOutputItem; }
            set
            {
                if (_selectedOutputItem != value)
                {
                    _selectedOutputItem = value;
                    // The mirror of the input setter: any assignment makes the output tree active.
                    _isOutputDirection = true;
                    OnPropertyChanged("SelectedOutputItem");
                }
            }
        }
        public List<object> SelectedOutputItems
        {
            get { return _selectedOutputItems; }
            set
            {
                if (_selectedOutputItems != value)
                {
                    _selectedOutputItems = value;
                    _isOutputDirection = true;
                    OnPropertyChanged("SelectedOutputItems");
                }
            }
        }
        public bool OutputPdosEnabled
        {
            get { return _outputPdosEnabled; }
            set
            {
                if (_outputPdosEnabled != value)
                {
                    _outputPdosEnabled = value;
                    OnPropertyChanged("OutputPdosEnabled");
                }
            }
        }
        public bool OutputPdosHasFocus
        {
            get { return _outputPdosHasFocus; }
            set
            {
                if (_outputPdosHasFocus != value)
                {
                    _outputPdosHasFocus = value;
                    if (_outputPdosHasFocus)
                    {
                        _isOutputDirection = true;
                    }
                    OnPropertyChanged("OutputPdosHasFocus");
                }
            }
        }

        /// <summary>
        /// Resolves the single PDO the active tree points at. It returns null when the selection
        /// list is null or holds more than one item. When an entry row is selected, it returns that
        /// entry's parent PDO row, so selecting entry 0x6000:01 under PDO 0x1A00 yields the 0x1A00
        /// row. An empty list still falls through to the single selected item.
        /// </summary>
        public CfgPdoViewModelPdoVm SelectedPdo
        {
            get
            {
                List<object> items = _isOutputDirection ? SelectedOutputItems : SelectedInputItems;
                if ((items == null) || (items.Count > 1))
                {
                    return null;
                }
                object item = _isOutputDirection ? SelectedOutputItem : SelectedInputItem;
                if (item == null)
                {
                    return null;
                }
                var pdo = item as CfgPdoViewModelPdoVm;
                if (pdo != null)
                {
                    return pdo;
                }
                var pdoEntry = item as CfgPdoViewModelPdoEntryVm;
                return pdoEntry == null ? null : pdoEntry.Parent;
            }
            // Writes to whichever tree is active, and that setter keeps the direction unchanged.
            set
            {
                if (_isOutputDirection)
                {
                    SelectedOutputItem = value;
                }
                else
                {
                    SelectedInputItem = value;
                }
            }
        }

        /// <summary>
        /// Used only for multi-selection, meaning more than one item. Entry rows are dropped and
        /// PDOs marked mandatory are filtered out. The result is null when nothing is left, so a
        /// selection of two mandatory PDOs gives null.
        /// </summary>
        public List<CfgPdoViewModelPdoVm> SelectedPdos
        {
            get
            {
                List<object> items = _isOutputDirection ? SelectedOutputItems : SelectedInputItems;
                if ((items == null) || (items.Count <= 1))
                {
                    return null;
                }
                List<CfgPdoViewModelPdoVm> pdos = items.OfType<CfgPdoViewModelPdoVm>().Where(pdo => !(pdo.Pdo.Mandatory.HasValue && pdo.Pdo.Mandatory.Value)).ToList();
                return (pdos.Count > 0) ? pdos : null;
            }
        }

        public bool IsExpertModeOn => _mainDialogVm.IsExpertModeOn;

        /// <summary>
        /// The checks run in order. No slave returns false, and admin mode then overrides
        /// everything else. Fixed PDOs, linked copies, imported safety slaves and supported XML
        /// slave data each block adding. Otherwise the slave must support CoE PDO assignment.
        /// </summary>
        public bool CanAdd
        {
            get
            {
                if (_slave == null)
                {
                    return false;
                }
                if (_mainDialogVm.EnableAdminMode)
                {
                    return true;
                }
                if (HasFixedPdos || _slave.LinkedCopyLinkSlave || _slave.IsImportedSafetySlave)
                {
                    return false;
                }
                if (EcEniEngineDefaults.EnableXmlSlaveSupport && _slave.XmlSlaveData.IsSupported)
                {
                    return false;
                }
                return _slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ECoePdoAssign);
            }
        }

        /// <summary>
        /// Uses the same gates as CanAdd except the PDO assignment feature check. Outside admin
        /// mode it also requires a single resolved PDO.
        /// </summary>
        private bool CanEdit
        {
            get
            {
                if (_slave == null)
                {
                    return false;
                }
                if (_mainDialogVm.EnableAdminMode)
                {
                    return true;
                }
                if (HasFixedPdos || _slave.LinkedCopyLinkSlave || _slave.IsImportedSafetySlave)
                {
                    return false;
                }
                if (EcEniEngineDefaults.EnableXmlSlaveSupport && _slave.XmlSlaveData.IsSupported)
                {
                    return false;
                }
                if (SelectedPdo == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Admin mode returns true even with nothing selected, and Delete then returns early. A
        /// multi-selection is enough because SelectedPdos already excludes mandatory PDOs. A single
        /// PDO must be neither MDP-generated nor mandatory.
        /// </summary>
        private bool CanDelete
        {
            get
            {
                if (_slave == null)
                {
                    return false;
                }
                if (_mainDialogVm.EnableAdminMode)
                {
                    return true;
                }
                if (HasFixedPdos || _slave.LinkedCopyLinkSlave || _slave.IsImportedSafetySlave)
                {
                    return false;
                }
                if (EcEniEngineDefaults.EnableXmlSlaveSupport && _slave.XmlSlaveData.IsSupported)
                {
                    return false;
                }
                if (!_slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ECoePdoAssign))
                {
                    return false;
                }
                if (SelectedPdos != null)
                {
                    return true;
                }
                if (SelectedPdo == null)
                {
                    return false;
                }
                if (SelectedPdo.Pdo.MdpGenerated)
                {
                    return false;
                }
                return !(SelectedPdo.Pdo.Mandatory.HasValue && SelectedPdo.Pdo.Mandatory.Value);
            }
        }

        /// <summary>
        /// Builds on CanEdit, so the same admin and slave gates apply. PdosData.CanMovePdo is then
        /// asked about an offset of -1.
        /// </summary>
        private bool CanMoveUp
        {
            get
            {
                if (!CanEdit)
                {
                    return false;
                }
                if (SelectedPdo == null)
                {
                    return false;
                }
                return _slave.PdosData.CanMovePdo(SelectedPdo.Pdo, -1);
            }
        }

        /// <summary>
        /// Same as CanMoveUp with an offset of +1.
        /// </summary>
        private bool CanMoveDown
        {
            get
            {
                if (!CanEdit)
                {
                    return false;
                }
                if (SelectedPdo == null)
                {
                    return false;
                }
                return _slave.PdosData.CanMovePdo(SelectedPdo.Pdo, +1);
            }
        }

        /// <summary>
        /// Fixed PDOs are checked before admin mode, so they block import even for an admin.
        /// Otherwise the slave must support PDO upload, must not be an imported safety slave or a
        /// linked copy, and must not support hot connect.
        /// </summary>
        private bool CanImport
        {
            get
            {
                if (HasFixedPdos)
                {
                    return false;
                }
                if (_mainDialogVm.EnableAdminMode)
                {
                    return true;
                }
                return (_slave != null) && _slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ECoePdoUpload) &&
                       !_slave.IsImportedSafetySlave && !_slave.LinkedCopyLinkSlave &&
                       !_slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EHotConnect);
            }
        }

        /// <summary>
        /// True only when XML slave support is enabled globally, the slave's XML data is both
        /// supported and activated, and its ENI slave XML data reports the FixedPdo feature.
        /// </summary>
        public bool HasFixedPdos
        {
            get
            {
                return (_slave != null) && EcEniEngineDefaults.EnableXmlSlaveSupport && _slave.XmlSlaveData.IsSupported &&
                       _slave.XmlSlaveData.IsActivated && _slave.EniSlave.XmlSlaveData.IsFeatureSupported(EcEniSlaveXml.EFeature.FixedPdo);
            }
        }

        /// <summary>
        /// Both selection lists start empty rather than null. SelectedOutputItems is assigned last,
        /// so the initial direction is output. The trees are not built here; the first OnActivation
        /// runs Update.
        /// </summary>
        public CfgPdoViewModel(MainDialogViewModel mainDialogVm, DeviceViewModel deviceVm, EcSlave slave)
        {
            SelectionHelperInputPdos = new TreeSelectionHelper {SupportUpdateListSelection = true};
            SelectionHelperOutputPdos = new TreeSelectionHelper {SupportUpdateListSelection = true};
            SelectedInputItems = new List<object>();
            SelectedOutputItems = new List<object>();

            _mainDialogVm = mainDialogVm;
            _deviceVm = deviceVm;
            _slave = slave;
            _isRefreshPending = true;
        }

        /// <summary>
        /// Rebuilds only if a refresh was deferred, and clears the flag first.
        /// </summary>
        public override void OnActivation()
        {
            base.OnActivation();
            if (_isRefreshPending)
            {
                _isRefreshPending = false;
                Update();
            }
        }

        /// <summary>
        /// An explicit refresh always rebuilds, whether or not one was pending.
        /// </summary>
        public override void OnRefresh()
        {
            Update();
        }

        /// <summary>
        /// Does nothing without a selection. Any dialog answer other than Yes, including No and
        /// Cancel, aborts.
        /// </summary>
        private void Delete()
        {
            if ((SelectedPdo == null) && (SelectedPdos == null))
            {
                return;
            }
            // The active tree's helper is told a delete happened before the data changes, so that
            // helper can pick the next selection in the rebuild that follows.
            if (ServiceLocator.Resolve<IDialogService>().ShowMessageBox(_deviceVm.MainDialogVm, LangMan[2910].Text,
                    Ec.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            (_isOutputDirection ? SelectionHelperOutputPdos : SelectionHelperInputPdos).LastAction = ListSelectionHelper.ELastAction.EDeletedItem;
            if (SelectedPdo != null)
            {
                // A single delete uses the one-argument overload. No separate dependency update is
                // issued here.
                _slave.PdosData.Delete(SelectedPdo.Pdo);
            }
            else
            {
                // Each delete passes true; the shared dependency update runs only once after the
                // loop. The first failed delete stops the loop, but that update still runs.
                foreach (CfgPdoViewModelPdoVm pdo in SelectedPdos)
                {
                    if (!_slave.PdosData.Delete(pdo.Pdo, true))
                    {
                        break;
                    }
                }
                _slave.Device.UpdateDependencies();
            }
        }

        /// <summary>
        /// Opens the editor on a new, empty Pdo with editMode false. An OK result goes to
        /// PdosData.Add.
        /// </summary>
        private void Add()
        {
            var pdo = new EcSlaveCfgPdo.Pdo();
            CallEditPdoDialog(pdo, false);
        }

        /// <summary>
        /// Edits the resolved single PDO. Rows from a multi-selection give null here and are
        /// ignored.
        /// </summary>
        private void Edit()
        {
            if (SelectedPdo == null)
            {
                return;
            }
            CallEditPdoDialog(SelectedPdo.Pdo, true);
        }

        /// <summary>
        /// Marks the active helper with a move action, then shifts the PDO one position toward the
        /// start through MovePdo2.
        /// </summary>
        private void MoveUp()
        {
            if (SelectedPdo == null)
            {
                return;
            }
            (_isOutputDirection ? SelectionHelperOutputPdos : SelectionHelperInputPdos).LastAction = ListSelectionHelper.ELastAction.EMovedItem;
            _slave.PdosData.MovePdo2(SelectedPdo.Pdo, -1);
        }

        /// <summary>
        /// Same as MoveUp, but shifts the PDO one position toward the end.
        /// </summary>
        private void MoveDown()
        {
            if (SelectedPdo == null)
            {
                return;
            }
            (_isOutputDirection ? SelectionHelperOutputPdos : SelectionHelperInputPdos).LastAction = ListSelectionHelper.ELastAction.EMovedItem;
            _slave.PdosData.MovePdo2(SelectedPdo.Pdo, +1);
        }

        /// <summary>
        /// Runs a PDO scan for this slave through the device view model. The GUI refresh is forced
        /// only when the scan reports success.
        /// </summary>
        private void Import()
        {
            if (!_deviceVm.PdoOrMdpScan(_slave, DeviceViewModel.EScanType.EPdoScan))
            {
                return;
            }
            _mainDialogVm.ForceGuiRefresh();
        }

        /// <summary>
        /// Reacts only to PDO edit and PDO tab notifications. It rebuilds now if this page is the
        /// active view, and otherwise defers the rebuild. A missing main dialog also defers.
        /// </summary>
        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            if ((code == NotificationCode.EOnEditPdo) || (code == NotificationCode.EOnPdoTabChanged))
            {
                if ((_mainDialogVm != null) && _mainDialogVm.IsActiveView(this))
                {
                    Update();
                }
                else
                {
                    _isRefreshPending = true;
                }
            }
        }

        /// <summary>
        /// Does nothing while the slave has no PDO data.
        /// </summary>
        public void Update()
        {
            EcSlaveCfgPdo pdoCfg = _slave.PdosData;
            if (pdoCfg == null)
            {
                return;
            }
            // A tree is enabled only if the slave has at least one sync manager of that direction.
            InputPdosEnabled = _slave.PdosData.SyncManagers.Any(sm => sm.Type == EcSlaveCfgPdo.ESyncManagerType.EInputs);
            OutputPdosEnabled = _slave.PdosData.SyncManagers.Any(sm => sm.Type == EcSlaveCfgPdo.ESyncManagerType.EOutputs);
            // The current selections are captured before rebuilding, so they can be restored at
            // the end if neither helper selects anything.
            object selectedInputPdo = SelectedInputItem;
            object selectedOutputPdo = SelectedOutputItem;
            var selectionChanged = false;

            ObservableCollection<CfgPdoViewModelPdoVm> updatedInputPdos = UpdatePdoList(pdoCfg.InputPdos);
            // The helper compares the old and new lists against the current selection. Only when
            // it returns true is the list swapped, and only the active tree takes its selection
            // from the helper.
            if (SelectionHelperInputPdos.Update(InputPdos, updatedInputPdos, (TreeSelectionHelper.IItem) SelectedInputItem))
            {
                InputPdos = updatedInputPdos;
                if (!_isOutputDirection)
                {
                    SelectedInputItem = SelectionHelperInputPdos.SelectedItem;
                    selectionChanged = true;
                }
            }
            ObservableCollection<CfgPdoViewModelPdoVm> updatedOoutputPdos = UpdatePdoList(pdoCfg.OutputPdos);
            if (SelectionHelperOutputPdos.Update(OutputPdos, updatedOoutputPdos, (TreeSelectionHelper.IItem) SelectedOutputItem))
            {
                OutputPdos = updatedOoutputPdos;
                if (_isOutputDirection)
                {
                    SelectedOutputItem = SelectionHelperOutputPdos.SelectedItem;
                    selectionChanged = true;
                }
            }

            // This is the fallback when no helper selection was applied and both trees are empty
            // of selection. The captured objects are reassigned, which also resets
            // _isOutputDirection, and output wins if both are restored.
            if (!selectionChanged && (SelectedInputItem == null) && (SelectedOutputItem == null))
            {
                if (selectedInputPdo != null)
                {
                    SelectedInputItem = selectedInputPdo;
                }
                if (selectedOutputPdo != null)
                {
                    SelectedOutputItem = selectedOutputPdo;
                }
            }
        }

        /// <summary>
        /// Builds new row objects on every call, so rows are never reused between rebuilds. Parent
        /// and Pdo come before IsSelected in the initializer. The IsSelected setter then calls
        /// ChangePdoSelection with the PDO's current state, which returns at once without changing
        /// anything.
        /// </summary>
        public ObservableCollection<CfgPdoViewModelPdoVm> UpdatePdoList(ReadOnlyCollection<EcSlaveCfgPdo.Pdo> pdos)
        {
            var pdoVms = new ObservableCollection<CfgPdoViewModelPdoVm>();
            foreach (EcSlaveCfgPdo.Pdo pdo in pdos)
            {
                var pdoVm = new CfgPdoViewModelPdoVm
                {
                    Parent = this,
                    Pdo = pdo,
                    Name = pdo.Name,
                    HexIndex = "0x" + pdo.Index.ToString("X4"),
                    IsSelected = pdo.Sm != null,
                    ExcludedBy = GetExcludedByPdo(pdos, pdo.Index)
                };
                // Short notation applies only when the slave supports it and does not opt out. Bit
                // 15 gives P or S, bits 12 to 14 give the sync manager digit, and the low 12 bits
                // are printed as four decimal digits. For example, 0x1A00 becomes S-1-2560.
                if (_slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EShortNotationPdoIndex) &&
                    !_slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ENoShortNotationPdoIndex))
                {
                    uint prefix = pdo.Index & 0x8000;
                    uint sm = (pdo.Index >> 12) & 0x7;
                    uint index = pdo.Index & 0xfff;
                    pdoVm.HexIndex = $"{((prefix != 0) ? "P" : "S")}-{sm}-{index:D4}";
                }
                foreach (EcSlaveCfgPdo.PdoEntry pdoEntry in pdo.PdoEntries)
                {
                    CfgPdoViewModelPdoEntryVm pdoEntryVm = new CfgPdoViewModelPdoEntryVm
                    {
                        Parent = pdoVm,
                        PdoEntry = pdoEntry,
                        Name = (pdoEntry.Datatype != null) ? pdoEntry.Name : "---",
                        HexIndex = $"0x{pdoEntry.Index:X4}:{(pdoEntry.Subindex ?? 0):00}",
                        BitLen = pdoEntry.BitLen.ToString()
                    };
                    // The same short notation as for PDO indices, applied to the entry index,
                    // which replaces the hex form with its subindex.
                    if (_slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EShortNotationPdoIndex) && !_slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ENoShortNotationPdoIndex))
                    {
                        uint prefix = pdoEntry.Index & 0x8000;
                        uint sm = (pdoEntry.Index >> 12) & 0x7;
                        uint index = pdoEntry.Index & 0xfff;
                        pdoEntryVm.HexIndex = $"{((prefix != 0) ? "P" : "S")}-{sm}-{index:D4}";
                    }
                    pdoVm.PdoEntires.Add(pdoEntryVm);
                }
                pdoVms.Add(pdoVm);
            }

            return pdoVms;
        }

        /// <summary>
        /// Finds the first other PDO in the same list that is assigned (Sm set) and lists this
        /// index in its Excluded set. It returns null if there is none. For example, an assigned
        /// 0x1A01 that excludes 0x1A00 gives the 0x1A00 row ExcludedBy 0x1A01.
        /// </summary>
        private uint? GetExcludedByPdo(IEnumerable<EcSlaveCfgPdo.Pdo> pdos, uint index)
        {
            return (from EcSlaveCfgPdo.Pdo pdo in pdos where pdo.Index != index
                where pdo.Sm != null
                where pdo.Excluded.Any(excluded => excluded == index)
                select (uint?) pdo.Index).FirstOrDefault();
        }

        /// <returns>True if change operation was successful, otherwise false (user canceled or error in EcSlaveCfgPdo.ChangeAssignment())</returns>
        public bool ChangePdoSelection(EcSlaveCfgPdo.Pdo pdo, bool isSelected)
        {
            // Returns true at once when the requested state already matches the assignment, where
            // a non-null Sm means assigned. This keeps row construction from writing anything.
            if (isSelected == (pdo.Sm != null))
            {
                return true;
            }
            // Both trees are marked as updated, not only the active one, before the assignment is
            // written.
            SelectionHelperInputPdos.LastAction = ListSelectionHelper.ELastAction.EUpdatedItem;
            SelectionHelperOutputPdos.LastAction = ListSelectionHelper.ELastAction.EUpdatedItem;
            return _slave.PdosData.ChangeAssignment(pdo, isSelected);
        }

        /// <summary>
        /// The dialog edits a clone, and the fields are copied separately. The real pdo changes
        /// only after OK. The direction comes from _isOutputDirection: output sets IsRx and
        /// IsOutput, and input sets IsTx. Virtual can be toggled for a new PDO or for one without
        /// entries.
        /// </summary>
        private void CallEditPdoDialog(EcSlaveCfgPdo.Pdo pdo, bool editMode)
        {
            var pdoEditDialogVm = new PdoEditDialogViewModel(_mainDialogVm, _slave)
            {
                Pdo = pdo.Clone(),
                EditMode = editMode,
                Name = pdo.Name,
                Index = pdo.Index,
                Mandatory = pdo.Mandatory, 
                Fixed = pdo.Fixed,
                VirtualEnabled = !editMode || (pdo.PdoEntries.Count == 0),
                Virtual = pdo.Virtual,
                PdoList = _isOutputDirection ? _slave.PdosData.OutputPdos : _slave.PdosData.InputPdos,
                Excluded = pdo.Excluded,
                IsOutput = _isOutputDirection,
                IsTx = !_isOutputDirection,
                IsRx = _isOutputDirection
            };
            // Init is called only after every dialog property above has been assigned, and before
            // the dialog is shown.
            pdoEditDialogVm.Init();
            ServiceLocator.Resolve<IDialogService>().ShowDialog(_mainDialogVm, pdoEditDialogVm);
            // Any result other than OK leaves the pdo and PdosData untouched.
            if (pdoEditDialogVm.DialogResult != DialogResult.EOk)
            {
                return;
            }
            pdo.Name = pdoEditDialogVm.Name;
            pdo.Index = pdoEditDialogVm.Index;
            pdo.Mandatory = pdoEditDialogVm.Mandatory;
            pdo.Fixed = pdoEditDialogVm.Fixed;
            pdo.Virtual = pdoEditDialogVm.Virtual;
            // The output flag is taken from the dialog's Rx choice.
            pdo.IsOutput = pdoEditDialogVm.IsRx;
            // An empty sync manager text means unassigned (null). Any other text goes through
            // uint.Parse.
            pdo.Sm = string.IsNullOrEmpty(pdoEditDialogVm.SelectedSyncManager)
                ? (uint?) null
                : uint.Parse(pdoEditDialogVm.SelectedSyncManager);
            // Only the indices of the checked exclude entries are passed on.
            List<uint> excludes =
                pdoEditDialogVm.Excludes.Where(exclude => exclude.IsChecked).Select(exclude => exclude.Index).ToList();
            // An edit writes back into the existing PDO object and marks both helpers as updated.
            // A new PDO goes to Add without touching the helpers.
            if (editMode)
            {
                SelectionHelperInputPdos.LastAction = ListSelectionHelper.ELastAction.EUpdatedItem;
                SelectionHelperOutputPdos.LastAction = ListSelectionHelper.ELastAction.EUpdatedItem;
                _slave.PdosData.Write(pdo, excludes, pdoEditDialogVm.PdoEntries2);
            }
            else
            {
                _slave.PdosData.Add(pdo, excludes, pdoEditDialogVm.PdoEntries2);
            }
        }
    }

    /// <summary>
    /// One PDO row in either tree. Its entry rows are the tree children, and it takes part in both
    /// tree and list selection matching.
    /// </summary>
    public class CfgPdoViewModelPdoVm: ViewModelBase, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
    {
        public CfgPdoViewModel Parent { get; set; }
        public EcSlaveCfgPdo.Pdo Pdo { get; set; }
        public string Name { get; set; }
        public uint? ExcludedBy { get; set; }
        public string HexIndex { get; set; }
        public ObservableCollection<CfgPdoViewModelPdoEntryVm> PdoEntires { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // Each change goes straight to the slave configuration. If that change fails
                    // or is cancelled, this flag returns to its previous value.
                    if (!Parent.ChangePdoSelection(Pdo, _isSelected))
                    {
                        _isSelected = !value;
                    }
                    // Change notification is raised even after a revert, so a bound view re-reads
                    // the restored value.
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// For example, "TxPdo (excluded by 0x1A01)" when ExcludedBy is 0x1A01.
        /// </summary>
        public string NameEx => ExcludedBy.HasValue ? $"{Name} (excluded by 0x{ExcludedBy.Value:X4})" : Name;

        public bool IsEnabled => true;

        /// <summary>
        /// False while the slave has fixed PDOs, while another assigned PDO excludes this one, or
        /// when the PDO is mandatory.
        /// </summary>
        public bool IsAssignmentAllowed => !Parent.HasFixedPdos && !ExcludedBy.HasValue && (!Pdo.Mandatory.HasValue || !Pdo.Mandatory.Value);

        public CfgPdoViewModelPdoVm()
        {
            PdoEntires = new ObservableCollection<CfgPdoViewModelPdoEntryVm>();
        }

        /// <summary>
        /// Identifies the row to ListSelectionHelper by its displayed index text, which may be in
        /// hex or short notation.
        /// </summary>
        public string ToListSelectionItem()
        {
            return HexIndex;
        }

        /// <summary>
        /// Copies the values of the fresh row into this one. The empty property name then signals
        /// that every property changed, so NameEx and IsAssignmentAllowed are re-read as well.
        /// </summary>
        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
            ListSelectionHelper.CopyItemProperties(item, this);
            OnPropertyChanged("PdoEntires");
            OnPropertyChanged("");
        }

        /// <summary>
        /// PDO rows expose their entry rows as tree children.
        /// </summary>
        public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
        {
            return PdoEntires;
        }
    }

    /// <summary>
    /// One entry row under a PDO row. It is a leaf in the tree.
    /// </summary>
    public class CfgPdoViewModelPdoEntryVm: ViewModelBase, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
    {
        public CfgPdoViewModelPdoVm Parent { get; set; }
        public EcSlaveCfgPdo.PdoEntry PdoEntry { get; set; }
        public string Name { get; set; }
        public string HexIndex { get; set; }
        public string BitLen { get; set; }

        /// <summary>
        /// An entry is enabled only when its parent PDO may change assignment, and an entry without
        /// a parent is disabled.
        /// </summary>
        public bool IsEnabled => (Parent != null) && Parent.IsAssignmentAllowed;

        public string ToListSelectionItem()
        {
            // Combines the parent and entry index texts, for example "0x1A00-0x6000:01", so equal
            // entries under different PDOs stay distinct.
            return Parent.HexIndex + "-" + HexIndex;
        }

        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
            ListSelectionHelper.CopyItemProperties(item, this);
            // The empty property name signals that all properties changed after the copy.
            OnPropertyChanged("");
        }

        public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
        {
            // Entries have no sub-items, so null ends the tree walk here.
            return null;
        }
    }
}
