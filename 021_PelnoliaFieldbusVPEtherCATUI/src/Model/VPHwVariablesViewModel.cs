/*
 * Lists the hardware variables of the EtherCAT master's slaves and modules in VisibleVariables. A
 * device filter, taken from the slot or slave selected in the main dialog's tree, narrows that
 * list. GetDevices rebuilds the row list from the address manager and keeps only slaves and
 * modules that have a variable collection. CreateHwVariablesView and OnAddressChanged then walk
 * those rows, apply the filter and gather the matching variables. UpdateVariablesView is the entry
 * point after a tree selection changes: its Apply methods only set DeviceFilter, and the rebuild
 * follows. ChangeIoAddressProperty writes an address property for the selected row into the custom
 * properties of its EtherCAT slave.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using EcCore;
using static EcEniEngine.EcEniSlaveMdp;
using EcViewModel;
using EcViewModel.TreeVM;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
    internal class VPHwVariablesViewModel : VPViewModelBase, IVPEthercatModelView
    {
        #region Fields
        /// <summary>
        /// Source of the device, the main dialog's selection and the address manager; set once in
        /// the constructor.
        /// </summary>
        private readonly VPEthercatModel _etherCatModel;
        private VPEcSlaveModelView _selectedSlave;

        #endregion Fields

        #region Constructors

        public VPHwVariablesViewModel(VPEthercatModel etherCatModel)
        {
            SelectedSlave = null;
            _etherCatModel = etherCatModel;
            Slaves = new ObservableCollection<VPEcSlaveModelView>();
            VisibleVariables = new ObservableCollection<IVPS7Variable>();
            ExportEaAddresses = new VPDelegateCommand(OnExportEaAddresses);

        }

        #endregion Constructors

        #region Properties

        public ObservableCollection<VPEcSlaveModelView> Slaves { get; private set; }

        public ObservableCollection<IVPS7Variable> VisibleVariables { get; private set; }

        public ICommand ExportEaAddresses { get;  private set; }

        public VPEcSlaveModelView LastSelectedSlave { get; set; }

        public VPEcSlaveModelView SelectedSlave
        {
            get { return _selectedSlave; }
            set
            {
                if (SetProperty(ref _selectedSlave, value))
                {
                    RaisePropertyChanged("SelectedSlave");
                    RaisePropertyChanged("CanChangeOutputAddress");
                    RaisePropertyChanged("CanChangeInputAddress");
                }
            }
        }
        /// <summary>
        /// Read through the master element's configuration on every access, so it follows that
        /// configuration.
        /// </summary>
        public IVPEtherCatAddressManager AddressManager
        {
            get { return _etherCatModel.EcMasterElement.EthercatConfiguration.AdressManager; }
        }

        /// <summary>
        /// Null means no filter; each rebuild substitutes a default VPDeviceFilter.
        /// </summary>
        public VPDeviceFilter DeviceFilter { get; set; }
        #endregion Properties

        #region Access variables
        public bool CanChangeOutputAddress
        {
            get { return SelectedSlave != null && SelectedSlave.HasOutputs; }
        }

        public bool CanChangeInputAddress
        {
            get { return SelectedSlave != null && SelectedSlave.HasInputs; }
        }

        public bool IsStandAlone
        {
            get { return AddressManager.EthercatConfiguration.IsStandAlone; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Dropping the filter before the rebuild lists the variables of every slave and module.
        /// </summary>
        public void Init()
        {
            DeviceFilter = null;
            CreateHwVariablesView();
        }

        /// <summary>
        /// Keeps only rows with a non-null S7VariablesCollection, which the later Any and AddRange
        /// calls rely on. A module is checked even when its parent slave was skipped. Numbering
        /// starts at 0 here: a slave with variables and its two modules become 0, 1 and 2.
        /// </summary>
        private void GetDevices()
        {
            Slaves.Clear();
            int i = 0;
            foreach (VPEcSlaveVm slave in AddressManager.EcSlaves)
            {
                if (slave.S7VariablesCollection != null)
                {
                    VPEcSlaveModelView slaveModelView = new VPEcSlaveModelView(slave)
                                                        {
                                                            ModelViewOwner = this,
                                                            Number = i++,
                                                            AddressManager = AddressManager,
                                                            EtherCatModel = _etherCatModel
                                                        };
                    Slaves.Add(slaveModelView);
                }
                foreach (VPEcSlaveVm module in slave.Modules)
                {
                    if (module.S7VariablesCollection != null)
                    {
                        VPEcSlaveModelView moduleModelView = new VPEcSlaveModelView(module)
                                                             {
                                                                 ModelViewOwner = this,
                                                                 Number = i++,
                                                                 AddressManager = AddressManager,
                                                                 EtherCatModel = _etherCatModel
                                                             };
                        Slaves.Add(moduleModelView);
                    }
                }
            }
        }

        public void UpdateVariablesView()
        {
            // A selected slot node takes precedence over a selected slave node here. With neither
            // selected, Init already rebuilds, so the method returns to avoid a second rebuild.
            if (this._etherCatModel.EcMainDialogViewModel.SelectedMdpSlotTreeNode != null)
            {
                ApplyModuleFilter(this._etherCatModel.EcMainDialogViewModel);
            }
            else if (_etherCatModel.EcMainDialogViewModel.SelectedSlaveTreeNode != null)
            {
                ApplySlaveFilter(_etherCatModel.EcMainDialogViewModel);
            }
            else
            {
                DeviceFilter = null;
                Init();
                return;
            }
            
            CreateHwVariablesView();
        }

        /// <summary>
        /// Does nothing while no row is selected. Otherwise it rebuilds rows and variables like
        /// CreateHwVariablesView, but leaves the selection alone.
        /// </summary>
        public void OnAddressChanged()
        {
            if (SelectedSlave == null)
                return;

            GetDevices();
            string systemName = _etherCatModel.EthercatDevice.Name;
            DeviceFilter = DeviceFilter ?? new VPDeviceFilter();

            // jump into the ContextMenuClosing event in the wpf datagrid and can not reset to Slave = null and can not fire the PropertyOnChanged(set),
            // so that the variables are still displayed in the list 
            VisibleVariables = null;
            RaisePropertyChanged("VisibleVariables");
            VisibleVariables = new ObservableCollection<IVPS7Variable>();
            foreach (VPEcSlaveModelView slaveModelView in Slaves)
            {
                // Slave rows are matched by node id only while no module filter is active. Under a
                // module filter, slave rows go through the module match with every module row,
                // using the parsed NodeId and Slot.
                if (slaveModelView.ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Slave &&
                    !DeviceFilter.IsModuleFilterActive)
                {
                    if (!DeviceFilter.SlaveMatchFilter(systemName, slaveModelView.ModelObject.NodeId))
                        continue;
                }
                else
                {
                    int nodeid;
                    int slot;
                    // A failed parse leaves 0 in nodeid or slot. A row is skipped when neither
                    // value parses, even if the filter would accept the zeros.
                    bool isValidModuleId = int.TryParse(slaveModelView.NodeId, out nodeid);
                    bool isValidSlotId = int.TryParse(slaveModelView.Slot, out slot);
                    if (!DeviceFilter.ModuleMatchFilter(systemName, nodeid, slot) || (!isValidModuleId && !isValidSlotId)) 
                        continue;
                }

                // Variables are appended in row order, so the list follows the slave and module
                // numbering.
                VisibleVariables.AddRange(slaveModelView.ModelObject.S7VariablesCollection);
            }

            RaisePropertyChanged("VisibleVariables");
        }

        public void CreateHwVariablesView()
        {
            GetDevices();
            DeviceFilter = DeviceFilter ?? new VPDeviceFilter();
            string systemName = this._etherCatModel.EthercatDevice.Name;
            VisibleVariables = null;
            RaisePropertyChanged("VisibleVariables");
            VisibleVariables = new ObservableCollection<IVPS7Variable>();
            // The first filtered row that has at least one variable. It is chosen only when the
            // main dialog's tree has the matching kind of node selected: a slave row for a slave
            // node, a module row for a slot node.
            VPEcSlaveModelView preSelectedItemForSelectedSlave = null;
            foreach (VPEcSlaveModelView slaveModelView in Slaves)
            {
                if (slaveModelView.ModelObject.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Slave &&
                    !DeviceFilter.IsModuleFilterActive)
                {
                    if (!DeviceFilter.SlaveMatchFilter(systemName, slaveModelView.ModelObject.NodeId))
                        continue;

                    if (preSelectedItemForSelectedSlave == null && slaveModelView.ModelObject.S7VariablesCollection.Any() &&
                        _etherCatModel.EcMainDialogViewModel.SelectedSlaveTreeNode != null)
                        preSelectedItemForSelectedSlave = slaveModelView;
                }
                else
                {
                    int nodeid;
                    int slot;
                    bool isValidModuleId = int.TryParse(slaveModelView.NodeId, out nodeid);
                    bool isValidSlotId = int.TryParse(slaveModelView.Slot, out slot);
                    if (!DeviceFilter.ModuleMatchFilter(systemName, nodeid, slot) || (!isValidModuleId && !isValidSlotId))
                        continue;

                    if (preSelectedItemForSelectedSlave == null && slaveModelView.ModelObject.S7VariablesCollection.Any() &&
                        _etherCatModel.EcMainDialogViewModel.SelectedMdpSlotTreeNode != null)
                        preSelectedItemForSelectedSlave = slaveModelView;
                }

                VisibleVariables.AddRange(slaveModelView.ModelObject.S7VariablesCollection);
            }
            
            RaisePropertyChanged("VisibleVariables");

            // GetDevices recreates the rows, so the selection is compared through Configuration,
            // and the null-conditional comparison treats two nulls as equal. When they differ, the
            // selection moves to the preselected row, which is null when no tree node applies, so
            // the selection is cleared.
            if (LastSelectedSlave?.ModelObject.Configuration != preSelectedItemForSelectedSlave?.ModelObject.Configuration)
            {
                SelectedSlave = preSelectedItemForSelectedSlave;
                LastSelectedSlave = SelectedSlave;
            }
                
        }
 
        /// <summary>
        /// SelectedSlave must be set, and its configuration decides where the value is written. The
        /// key joins type and index: type T with index 3 gives "T@3".
        /// </summary>
        public bool ChangeIoAddressProperty(int selectedItemIndex, string customPropertiesType, string newValue)
        {
            if (SelectedSlave.ModelObject.Configuration is SlotModule)
            {
                // A slot module's properties are written through its owner slave; false is
                // returned when that owner isn't an EcSlave.
                EcCore.EcSlave parent = SelectedSlave.ModelObject.OwnerSlave.Configuration as EcSlave;
                if (parent == null)
                {
                    return false;
                }
                // CreateMdpSlavesHelper receives the parent's custom properties and the module's
                // used slot number; the key is written through the helper it returns.
                var moduleProperties = EcCore.EcCustomPropertyList.CreateMdpSlavesHelper(
                    parent.CustomProperties, ((SlotModule) SelectedSlave.ModelObject.Configuration).EcSlotModulePair.UsedSlotNumber);

                moduleProperties[string.Format("{0}@{1:d}", customPropertiesType, selectedItemIndex)] = newValue;
                return true;
            }

            // The address managers give a slave row its EcSlave as configuration; the slave of the
            // device that holds its configuration entry gets the property.
            if (SelectedSlave.ModelObject.Configuration is EcCore.EcSlave configuredSlave)
            {
                // The device slave is found by comparing ENI slave configurations with ==; false
                // is returned when no device slave matches.
                EcEniEngine.EcConfigSlave slaveEntry = configuredSlave.EniSlave.SlaveConfig;
                EcCore.EcSlave slave =
                    _etherCatModel.EthercatDevice.Slaves.FirstOrDefault(s => slaveEntry == s.EniSlave.SlaveConfig);

                if (slave == null)
                {
                    return false;
                }
                slave.CustomProperties[string.Format("{0}@{1:d}", customPropertiesType, selectedItemIndex)] = newValue;
                return true;
            }
            return true;
        }
        #endregion Public Methods
        
        #region Command Methods

        /// <summary>
        /// Exports for the selected row's model, or passes null when nothing is selected.
        /// </summary>
        private void OnExportEaAddresses(object parameter)
        {
            VPSymbolTableExport export = new VPSymbolTableExport(AddressManager);
            VPEcSlaveVm slave = SelectedSlave == null ? null : SelectedSlave.ModelObject;
            export.Export(slave);
        }
        #endregion

        /// <summary>
        /// Leaves the filter unchanged when there is no dialog or slot node. First throws
        /// InvalidOperationException when no device slave's modules contain the slot's module
        /// entry, and the cast throws when the slot node's parent is not a SlaveViewModel.
        /// </summary>
        private void ApplyModuleFilter(MainDialogViewModel sourceViewModel)
        {

            if (sourceViewModel == null || sourceViewModel.SelectedMdpSlotTreeNode == null)
            {
                return;
            }

            EcSlave sourceSlave = _etherCatModel.EthercatDevice.Slaves.First(s => s.MdpData.Modules.Any(
                    m => m.ModuleEntries.Contains(sourceViewModel.SelectedMdpSlotTreeNode.SlotVm.ModuleEntry)));

            // The master name comes from the tree's device view rather than from
            // EthercatDevice.Name.
            DeviceFilter = new VPDeviceFilter()
            {
                MasterSystemName = ((SlaveViewModel)sourceViewModel.SelectedMdpSlotTreeNode.ParentVm).DeviceVm.DeviceName,
                SlaveNodeId = (int)sourceSlave.Address,
                ModuleSlot = (int)sourceViewModel.SelectedMdpSlotTreeNode.SlotVm.Nr
            };
        }
         
        /// <summary>
        /// Leaves the filter unchanged when no slave node is selected; otherwise it filters on that
        /// node's device name and slave address.
        /// </summary>
        private void ApplySlaveFilter(MainDialogViewModel sourceViewModel)
        {
            if (sourceViewModel == null || sourceViewModel.SelectedSlaveTreeNode == null)
            {
                return;
            }
            EcSlave sourceSlave = sourceViewModel.SelectedSlaveTreeNode.Slave;

            DeviceFilter = new VPDeviceFilter()
            {
                MasterSystemName = sourceViewModel.SelectedSlaveTreeNode.DeviceVm.DeviceName,
                SlaveNodeId = (int)sourceSlave.Address
            };
        }
    }
}
