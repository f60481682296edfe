/*
 * Presents the EtherCAT master's slaves and their modules as a flat, numbered list of rows for
 * address editing. A device filter, taken from the slave or slot selected in the main dialog's
 * tree, narrows that list. OwnerModel must be set before use, because every address-related
 * property reads through it to the bus configuration's address manager. UpdateFilterAndContent
 * chooses the filter and rebuilds the list through CreateSlaveView, which also tries to restore
 * the earlier selection; OnAddressChanged rebuilds the rows without touching the selection. The
 * recalculate command asks for confirmation, recomputes all addresses and then rebuilds the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using EcCore;
using EcResources.Language;
using EcViewModel;
using EcViewPlugin;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.S7System;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
    public class VPEthercatModelView : VPViewModelBase, IVPEthercatModelView
    {
        #region constructor

        public VPEthercatModelView()
        {
            Slaves = new ObservableCollection<VPEcSlaveModelView>();
        }

        #endregion

        #region properties

        public VPEthercatModel OwnerModel { get; set; }

        /// <summary>
        /// Reads through OwnerModel on every access, so it throws while OwnerModel is not set.
        /// </summary>
        public IVPEtherCatAddressManager AddressManager
        {
            get { return OwnerModel.EcBusconfiguration.AdressManager; }
        }

        public uint ProcessInputBytesAssigned
        {
            get { return (uint) AddressManager.InputImageSize; }
        }

        public uint ProcessOututBytesAssigned
        {
            get { return (uint) AddressManager.OutputImageSize; }
        }

        public EcLanguageManager LangMan
        {
            get { return EcLanguageManager.Instance; }
        }

        public ObservableCollection<VPEcSlaveModelView> Slaves { get; set; }

        private VPEcSlaveModelView _selectedSlave;

        /// <summary>
        /// Both CanChange flags depend on the selection, so their notifications are raised as well,
        /// but only when SetProperty reports a change.
        /// </summary>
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
        /// Remembered before a rebuild; rows are recreated each time, so restoring compares the
        /// underlying Configuration rather than the row objects.
        /// </summary>
        public VPEcSlaveModelView LastSelectedSlave { get; set; }

        internal VPDeviceFilter DeviceFilter { get; set; }

        #endregion

        #region commands

        public ICommand RecalculateSlaveAddressesCommand { get; private set; }

        #endregion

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

        public bool IsExpertModeEnabled
        {
            get { return AddressManager.EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsExpertModeOn ; }
        }

        /// <summary>
        /// Standalone configurations follow the static override flag. Otherwise the CPU that owns
        /// the master element decides through its OB6x setting, and a master not owned by a CPU
        /// allows configuration.
        /// </summary>
        public bool CanConfigureProcessImage
        {
            get
            {
                if (OwnerModel.EcBusconfiguration.IsStandAlone)
                    return VPEthercatModel.ForceEnableProcessImageConfiguration;

                VPComponentCpu cpu = (OwnerModel.EcMasterElement as IVPItemOwner)?.ItemOwner as VPComponentCpu;
                return cpu == null || cpu.Ob61Settings.IsOb6XActive;
            }
        }

        #endregion

        #region implment abstract methods

        /// <summary>
        /// Must run before the command is bound, and it replaces the command object on each call.
        /// Clearing SelectedSlave first means CreateSlaveView records null as LastSelectedSlave, so
        /// no earlier selection is restored.
        /// </summary>
        public void Init()
        {
            RecalculateSlaveAddressesCommand = new VPDelegateCommand(OnRecalulateAddresses);
            RaisePropertyChanged("RecalculateSlaveAddressesCommand");
            RaisePropertyChanged("ProcessInputBytesAssigned");
            RaisePropertyChanged("ProcessOututBytesAssigned");

            SelectedSlave = null;
            CreateSlaveView();
        }

        public void CreateSlaveView()
        {
            LastSelectedSlave = SelectedSlave;

            // Every slave row created gets a number, even one the filter then drops, but a module
            // is numbered only when it matches. For example, with no filter, slave A with two
            // modules followed by slave B gives 1, 2, 3 and 4.
            int incomeNumber = 0;
            Slaves.Clear();
            // With no filter set, a default VPDeviceFilter is used.
            DeviceFilter = DeviceFilter ?? new VPDeviceFilter();
            string systemName = OwnerModel.EthercatDevice.Name;
            SelectedSlave = null;

            foreach (VPEcSlaveVm slave in AddressManager.EcSlaves)
            {
                VPEcSlaveModelView slaveModelView = new VPEcSlaveModelView(slave)
                {
                    ModelViewOwner = this,
                    Number = ++incomeNumber,
                    AddressManager = AddressManager,
                    EtherCatModel = OwnerModel
                };

                int slaveId;
                // A NodeId that doesn't parse leaves slaveId at 0 and lets the slave through
                // regardless of the filter; that 0 is then what its modules are matched against.
                bool isValidModuleId = int.TryParse(slaveModelView.NodeId, out slaveId);
                if (DeviceFilter.SlaveMatchFilter(systemName, slaveId) || !isValidModuleId)
                {
                    // Configuration is compared with ==, so the row whose model has the previously
                    // selected configuration becomes selected again.
                    if(LastSelectedSlave!=null && LastSelectedSlave.ModelObject.Configuration == slaveModelView.ModelObject.Configuration)
                    {
                        SelectedSlave = slaveModelView;
                    }

                    //add gateway only if no slave or no module filter is active
                    if (!DeviceFilter.IsModuleFilterActive)
                    {
                        Slaves.Add(slaveModelView);
                    }
                    
                    // The modules of a passing slave are still listed when an active module filter
                    // hides the gateway row itself.
                    foreach (VPEcSlaveVm module in slave.Modules)
                    {
                        if (DeviceFilter.ModuleMatchFilter(systemName, slaveId, module.Slot))
                        {
                            VPEcSlaveModelView moduleModelView = new VPEcSlaveModelView(module)
                            {
                                ModelViewOwner = this,
                                Number = ++incomeNumber,
                                AddressManager = AddressManager,
                                EtherCatModel = OwnerModel
                            };
                            if (LastSelectedSlave != null && LastSelectedSlave.ModelObject.Configuration == moduleModelView.ModelObject.Configuration)
                            {
                                SelectedSlave = moduleModelView;
                            }
                            Slaves.Add(moduleModelView);
                        }
                    }
                }
            }
            // A list with exactly one row selects it, even when no earlier selection matched.
            if (Slaves.Count == 1)
            {
                SelectedSlave = Slaves[0];
            }

            // The byte counts and access flags are read live from the address manager and dialog,
            // so they are refreshed after every rebuild.
            RaisePropertyChanged("ProcessInputBytesAssigned");
            RaisePropertyChanged("ProcessOututBytesAssigned");
            RaisePropertyChanged("CanConfigureProcessImage");
            RaisePropertyChanged("IsExpertModeEnabled");
        }

        #endregion

        /// <summary>
        /// Rebuilds the rows with the same filtering and numbering as CreateSlaveView, but leaves
        /// SelectedSlave and LastSelectedSlave as they are; sender is not read.
        /// </summary>
        public void OnAddressChanged(object sender)
        {
           
            int incomeNumber = 0;
            Slaves.Clear();
            DeviceFilter = DeviceFilter ?? new VPDeviceFilter();
            string systemName = OwnerModel.EthercatDevice.Name;

            foreach (VPEcSlaveVm slave in AddressManager.EcSlaves)
            {
                VPEcSlaveModelView slaveModelView = new VPEcSlaveModelView(slave)
                {
                    ModelViewOwner = this,
                    Number = ++incomeNumber,
                    AddressManager = AddressManager,
                    EtherCatModel = OwnerModel
                };

                int slaveId;
                bool isValidModuleId = int.TryParse(slaveModelView.NodeId, out slaveId);
                if (DeviceFilter.SlaveMatchFilter(systemName, slaveId) || !isValidModuleId)
                {
                    //add gateway only if no slave or no module filter is active
                    if (!DeviceFilter.IsModuleFilterActive)
                    {
                        Slaves.Add(slaveModelView);
                    }

                    foreach (VPEcSlaveVm module in slave.Modules)
                    {
                        if (DeviceFilter.ModuleMatchFilter(systemName, slaveId, module.Slot))
                        {
                            VPEcSlaveModelView moduleModelView = new VPEcSlaveModelView(module)
                            {
                                ModelViewOwner = this,
                                Number = ++incomeNumber,
                                AddressManager = AddressManager,
                                EtherCatModel = OwnerModel
                            };
                            Slaves.Add(moduleModelView);
                        }
                    }
                }
            }
            
            RaisePropertyChanged("ProcessInputBytesAssigned");
            RaisePropertyChanged("ProcessOututBytesAssigned");
            RaisePropertyChanged("CanConfigureProcessImage");
            RaisePropertyChanged("IsExpertModeEnabled");

            
        }
        
        public void UpdateFilterAndContent()
        {
            // Remembered here, but in the last branch Init clears the selection before
            // CreateSlaveView records it again.
            LastSelectedSlave = SelectedSlave;
            // A selected slave node takes precedence over a selected slot node. With neither
            // selected, the filter is dropped and the full list is rebuilt.
            if (OwnerModel.EcMainDialogViewModel.SelectedSlaveTreeNode != null)
            {
                ApplySlaveFilter(OwnerModel.EcMainDialogViewModel);
            }
            else if (OwnerModel.EcMainDialogViewModel.SelectedMdpSlotTreeNode != null)
            {
                ApplyModuleFilter(OwnerModel.EcMainDialogViewModel);
            }
            else
            {
                DeviceFilter = null;
                Init();
            }
            
        }
        
        private void ApplyModuleFilter(MainDialogViewModel sourceViewModel)
        {
		    	// First throws InvalidOperationException when no device slave's MDP modules
		    	// contain the selected slot's module entry.
		    	EcSlave sourceSlave = OwnerModel.EthercatDevice.Slaves.First(s => s.MdpData.Modules.Any(
		            m => m.ModuleEntries.Contains(sourceViewModel.SelectedMdpSlotTreeNode.SlotVm.ModuleEntry)));
		         
		   
		           // The filter narrows the list to one slave address and one slot number, both
		           // cast to int.
		           DeviceFilter = new VPDeviceFilter()
		                          {
		                              MasterSystemName = OwnerModel.EthercatDevice.Name,
		                              SlaveNodeId = (int)sourceSlave.Address,
		                              ModuleSlot = (int)sourceViewModel.SelectedMdpSlotTreeNode.SlotVm.Nr
		                          };
		            CreateSlaveView();
        }
        
        private void ApplySlaveFilter(MainDialogViewModel sourceViewModel)
        {
            EcSlave sourceSlave = sourceViewModel.SelectedSlaveTreeNode.Slave;
            DeviceFilter = new VPDeviceFilter()
            {
                MasterSystemName = OwnerModel.EthercatDevice.Name,
                SlaveNodeId = (int)sourceSlave.Address
            };
            CreateSlaveView();
        }

        private void OnRecalulateAddresses(object parameter)
        {
            // Nothing changes unless the user answers Yes.
            MessageBoxResult resultQuestion = MessageBox.Show(LangMan[29027].Text,
                LangMan[29026].Text, MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (resultQuestion != MessageBoxResult.Yes)
                return;

            try
            {

                // The delete-all flag is set and announced through the mediator before
                // CalcAddress, so the calculation and the listeners run with it set.
                AddressManager.DeleteAllAddressFlag = true;
                OwnerModel.ViewMediator.Invoke(EVPEventType.EtherCatMasterDeleteAddressFlagChanged,true);
                AddressManager.CalcAddress();
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(LangMan[4201].Text,ex.Message),
                    LangMan[29120].Text, MessageBoxButton.YesNo,MessageBoxImage.Question);
            }
            finally
            {
                AddressManager.DeleteAllAddressFlag = false;
                OwnerModel.ViewMediator.Invoke(EVPEventType.EtherCatMasterDeleteAddressFlagChanged,false);
                OwnerModel.ViewMediator.Invoke(EVPEventType.EtherCatMasterAddressesUpdated, null);
                CreateSlaveView();

                RaisePropertyChanged("Slaves");
            }
        }

    }
}
