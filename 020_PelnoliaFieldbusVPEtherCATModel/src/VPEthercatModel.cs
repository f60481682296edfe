namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Linq;
    using EcCore;
    using EcResources.Language;
    using EcViewModel;
    using EcViewModel.TreeVM;
    using global::EcView;
    using Pelnolia.Fieldbus.EtherCAT.EtherCATManager;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
    using Pelnolia.VPSystem.VPException;
    using Pelnolia.VPSystem.VPFunctions;
    using Pelnolia.VPSystem.VPManagement;
    using Pelnolia.VPSystem.VPManagement.OutputManagement;
    using Pelnolia.VPSystem.VPObjects.Bus;
    using Pelnolia.VPSystem.VPObjects.VPComponents;
    using Pelnolia.VPSystem.VPObjects.VPElements;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
    using VPSystem.VPManagement.Language;


    /// <summary>
    ///     Represents a single running instance of an EtherCAT application including the UI, the configuration,
    ///     the memory areas etc.
    /// </summary>
    public class VPEthercatModel
    {
        /// <summary>
        /// Backing field for EcMainDialogViewModel; each assignment through the property subscribes
        /// this model to the new view model's PropertyChanged.
        /// </summary>
        private MainDialogViewModel _ecMainDialogModel;
        /// <summary>
        /// Device tree node whose PropertyChanged this model currently listens to, so the handler
        /// can be removed when the selection moves.
        /// </summary>
        private DeviceViewModel _selectedDeviceVm;
        private SlaveViewModel _selectedSlaveVm;

        /// <summary>
        /// Gets the instance number.
        /// </summary>
        /// <value>
        /// The instance number.
        /// </value>
        public int InstanceNumber { get; set; }

        /// <summary>
        ///     Gets the ether CATMainDialogModel.
        /// </summary>
        public EcAppInstance EcMainDialogModel
        {
            // Reads through EcMainDialogViewModel, so this throws until that view model has been
            // assigned.
            get { return EcMainDialogViewModel.AppInstance; }
        }

        /// <summary>
        ///     Gets or sets the EthernetMainDialogViewModel.
        /// </summary>
        public MainDialogViewModel EcMainDialogViewModel
        {
            get { return _ecMainDialogModel; }
            set
            {
                _ecMainDialogModel = value;
                // Every assignment adds another subscription and never removes the one on the
                // previous view model, so assigning the same view model twice makes the handler
                // run twice per change.
                RegisterEventHandling();
            }
        }


        /// <summary>
        ///     Gets or sets the ether CATMainDialog.
        /// </summary>
        public MainDialog EcMainDialogView { get; set; }


        /// <summary>
        ///     Gets or sets the EtherCAT device.
        /// </summary>
        public EcDevice EthercatDevice { get; set; }

        /// <summary>
        ///     Gets or sets the EmiModel.
        /// </summary>
        public EcEmi EcEmiProperties { get; set; }

        /// <summary>
        ///     Gets or sets the EcMasterElement.
        /// </summary>
        public IVPEthercatMasterElement EcMasterElement { get; set; }

        /// <summary>
        ///     Gets or sets the EcBusconfiguration.
        /// </summary>
        public IVPEthercatConfiguration EcBusconfiguration { get; set; }

        /// <summary>
        ///     Gets or sets the EthercatModelView.
        /// </summary>
        public IVPEthercatModelView EthercatModelView { get; set; }

        /// <summary>
        ///     Gets or sets the HardwareVariablesView.
        /// </summary>
        public IVPEthercatModelView HardwareVariablesView { get; set; }

        /// <summary>
        ///     Gets or sets the ViewMediator.
        /// </summary>
        public IVPEthercatHandler<object> ViewMediator { get; set; }

        /// <summary>
        ///     Gets or sets the OutputController.
        /// </summary>
        public IVPOutputController OutputController { get; set; }

        /// <summary>
        ///     Gets or sets a bool value indicating whether arguments are canceled or not.
        /// </summary>
        public bool CancelArgument { get; set; }

        /// <summary>
        ///     Gets or sets the DeviceParameterView.
        /// </summary>
        public System.Windows.Controls.UserControl DeviceParameterView { get; set; }

        /// <summary>
        ///     Gets or sets a bool value indicating whether process image is placed at global process image of CPU the
        ///     project configuration will be anlyzed and address ranges which should not overlap will be forced placed
        ///     at global process image of target plc. In that case, it is not necessary to run calculate address in studio
        /// </summary>
        public static bool ForceEnableProcessImageConfiguration { get; set; }

        /// <summary>
        /// Registration for the loaded event handling.
        /// The registration can be used by receiving components like the MetaEditor to be informed about the loaded state of the EtherCAT model.
        /// </summary>
        /// <param name="onLoaded">on loaded related event handler.</param>
        public void RegisterLoadedEventHandling(RoutedEventHandler onLoaded) 
        {
            // EcMainDialogView is only created when a WPF Application exists, so calling this
            // before the dialog is built, or without an Application, throws on null.
            this.EcMainDialogView.Loaded += onLoaded;
        }

        /// <summary>
        /// Gets the dialog content.
        /// </summary>
        /// <returns>Instance of EtherCAT MainDialog</returns>
        public object GetDialogContent()
        {
            return EcMainDialogView;
        }

        internal void OnMasterChanged(object sender, EventArgs e)
        {
            // Runs only when the first device has changed; the first device of the configuration
            // is always taken as this model's EtherCAT device.
            if (this.EcMainDialogViewModel.IoDevicesVm != null &&
                EcMainDialogViewModel.AppInstance.Configuration.Devices.Count > 0 &&
                this.EthercatDevice != EcMainDialogViewModel.AppInstance.Configuration.Devices[0])
            {
                this.EthercatDevice = EcMainDialogViewModel.AppInstance.Configuration.Devices[0];
                // Removing before adding keeps exactly one subscription even if this device was
                // already hooked up earlier.
                this.EthercatDevice.GenericNotificationEvent -= this.EcBusconfiguration.EcDeviceGenericNotificationEvent;
                this.EthercatDevice.GenericNotificationEvent += this.EcBusconfiguration.EcDeviceGenericNotificationEvent;

                // The wait cursor is reset after the try/catch rather than in a finally, so the
                // reset is only skipped when something outside the catch throws.
                this.ViewMediator.Invoke(EVPEventType.ShowWaitCursor, true);
                try
                {
                    if (this.EcBusconfiguration.IsStandAlone)
                    {
                        this.EcEmiProperties = this.EthercatDevice.Emi;
                        // Stand-alone masters get a 2048 address area per direction by default; an
                        // EMI whose description contains "317" gets 4096 instead.
                        this.EcMasterElement.MaxInputAddressArea = 2048;
                        this.EcMasterElement.MaxOutputAddressArea = 2048;

                        if (this.EcEmiProperties.Description.Contains("317"))
                        {
                            this.EcMasterElement.MaxInputAddressArea = 4096;
                            this.EcMasterElement.MaxOutputAddressArea = 4096;
                        }
                    }
                    else
                    {
                        ((IVPS7SEthercatConfiguration)this.EcBusconfiguration).SynchronizeModells();
                    }


                    // Addresses are recalculated after the limits or model sync above, so they are
                    // placed inside the new area sizes.
                    this.EcBusconfiguration.AdressManager.CalcAddress();
                }
                catch (Exception ex)
                {
                    EcLanguageManager langElements = EcLanguageManager.Instance;
                    // The dialog offers Yes/No, but the result is not read, so either answer only
                    // closes it.
                    MessageBox.Show(string.Format(langElements[4201].Text, ex.Message), langElements[29120].Text, MessageBoxButton.YesNo, MessageBoxImage.Question);
                }

                this.ViewMediator.Invoke(EVPEventType.ShowWaitCursor, false);
            }
        }

        /// <summary>
        ///     Changed the log handling event.
        /// </summary>
        /// <param name="sender"> The sender.</param>
        /// <param name="e"> The PropertyChangedEventArgs instance containing the event data.</param>
        internal void LogChange(object sender, PropertyChangedEventArgs e)
        {
            VPDebugProvider.WriteLine("EcMaster LOGENTRIES!");
        }


        private void RegisterEventHandling()
        {
            if (_ecMainDialogModel != null)
            {
                _ecMainDialogModel.PropertyChanged += OnChangeMainDialogModelViewProperties;
            }
        }


        private void OnChangeMainDialogModelViewProperties(object sender, PropertyChangedEventArgs e)
        {
            VPDebugProvider.WriteLine($"EcMainDialogModel geändert! [{e.PropertyName}]");
            // The reference check skips reselecting the same node, which would otherwise
            // unsubscribe and resubscribe it for no change.
            if (e.PropertyName == "SelectedDeviceTreeNode" && _ecMainDialogModel.SelectedDeviceTreeNode != _selectedDeviceVm)
            {
                // undo subscription for last selected node
                if (_selectedDeviceVm != null)
                {
                    _selectedDeviceVm.PropertyChanged -= OnChangeSelectedDeviceModel;
                }

                // subscribe current node to property changes
                _selectedDeviceVm = _ecMainDialogModel.SelectedDeviceTreeNode;
                // A null SelectedDeviceTreeNode leaves no node subscribed.
                if (_selectedDeviceVm != null)
                {
                    _selectedDeviceVm.PropertyChanged += OnChangeSelectedDeviceModel;
                }
            }

            if (e.PropertyName == "SelectedSlaveTreeNode" && _ecMainDialogModel.SelectedSlaveTreeNode != _selectedSlaveVm)
            {
                // undo subscription for last selected node
                if (_selectedSlaveVm != null)
                {
                    _selectedSlaveVm.PropertyChanged -= OnChangeSelectedSlaveModel;
                }

                // subscribe current node to property changes
                _selectedSlaveVm = _ecMainDialogModel.SelectedSlaveTreeNode;
                // As with the device node, a null SelectedSlaveTreeNode leaves no node subscribed.
                if (_selectedSlaveVm != null)
                {
                    _selectedSlaveVm.PropertyChanged += OnChangeSelectedSlaveModel;
                }
            }
        }


        private void OnChangeSelectedDeviceModel(object sender, PropertyChangedEventArgs e)
        {
            VPDebugProvider.WriteLine($"EcSelectedDeviceModel geändert! [{e.PropertyName}]");
            if (e.PropertyName == "DeviceName")
            {
                if (EcBusconfiguration != null)
                {
                    // Keeps the bus system name in the project equal to the device name edited in
                    // the dialog.
                    EcBusconfiguration.NameOfBussystem = _selectedDeviceVm.DeviceName;
                }
            }
            
        }


        private void OnChangeSelectedSlaveModel(object sender, PropertyChangedEventArgs e)
        {
            VPDebugProvider.WriteLine($"EcSelectedSlaveModel geändert! [{e.PropertyName}]");
            
            if (e.PropertyName == "SlaveName")
            {
                if (EcBusconfiguration != null)
                {
                    // Only the S7 configuration can look up the slave component; other configuration
                    // types yield no component here.
                    var s7Configuration = this.EcBusconfiguration as IVPS7SEthercatConfiguration;
                    var component = s7Configuration?.FindSlavesComponent(_selectedSlaveVm.Slave);
                    if (component != null)
                    {
                        // A local bus slave carries its own name; for any other slave the name is
                        // written to the VPDevice that owns the component.
                        if (component is IVPEthercatSlaveLocalBusComponent)
                        {
                            component.ItemData.Configurations.Name = this._selectedSlaveVm.DisplayName;
                        }
                        else
                        {
                            var device = component.ItemOwner as VPDevice;
                            if(device != null)
                            {
                                device.ItemData.Configurations.Name = this._selectedSlaveVm.DisplayName;
                            }
                        }
                    }
                }
            }
            
        }
    }
}
