/*
 * Builds the data behind a dialog where the user picks what to attach to an output port of an
 * existing slave: either ESI catalogue devices, grouped as vendor → group → device, or, on a
 * backplane port, modules from the slave's MDP data. The caller sets Slave, Mode and optionally
 * SlotVm, then calls Init. Init fills the eligible ports, loads the vendor dropdown, picks a
 * starting vendor and calls ReloadDevices. Later changes to port, vendor, search text or the
 * hidden-slave flag rebuild the Devices tree. The single selected device drives the OK command and
 * the two getters at the end. The last chosen vendor index is kept in ViewModelSettings between
 * dialog instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using EcCore;
using static EcCore.EcSlaveCfgMdp;
using EcEniEngine;
using EcViewModel.DialogService;
using EcViewModel.ItemVM;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using EcViewResources;
using SlavePort = EcCore.EcSlave.SlavePort;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// The dialog to select a slave for new configurations or a new EN
    /// </summary>
    public class SlaveSelectDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Local copy of an ESI manager vendor row. It lets the dialog also hold a synthetic entry,
        /// such as the "[ALL VENDORS]" item that ReloadVendors creates with Id UInt32.MaxValue.
        /// </summary>
        public class Vendor
        {
            public UInt32 Id { get; set; }
            public string Name { get; set; }
            public byte[] ImageData { get; set; }
            /// <summary>
            /// Copies id, name and the image array reference; the byte array itself is shared with
            /// the ESI row, not cloned.
            /// </summary>
            public static Vendor Create(EcEsiManager.Vendor v)
            {
                return new Vendor
                {
                    Id = v.Id,
                    Name = v.Name,
                    ImageData = v.ImageData
                };
            }
        }

        /// <summary>
        /// Pairs one slave port with the display text that GetPortName builds for it in the port
        /// list.
        /// </summary>
        public class OutputPort
        {
            public string Name { get; set; }
            public SlavePort Port { get; set; }
        }

        /// <summary>
        /// Middle level of the tree, between a vendor node and its device leaves. The parameterless
        /// constructor serves ReloadDevicesFromMdp, which fills the properties through an object
        /// initializer.
        /// </summary>
        public class SlaveSelectDialogGroup
        {
            public SlaveSelectDialogGroup()
            {
                
            }

            /// <summary>
            /// Keeps only the devices whose vendor id and group id both match, so the full search
            /// result array can be passed in and devices of other vendors or groups are ignored.
            /// </summary>
            public SlaveSelectDialogGroup(EcEsiManager.DeviceGroup deviceGroup, Vendor vendor, IEnumerable<EcEsiManager.Device> devices)
            {
                Name = deviceGroup.Name;
                // Takes the first image that converts to non-null, trying the group image, then
                // the vendor image, then the default configuration icon.
                Icon = EcUtility.ArrayToImage(deviceGroup.ImageData) ?? EcUtility.ArrayToImage(vendor.ImageData) ?? ViewModelSettings.ConfigDeviceIcon;
                Devices =
                    (from device in devices.Cast<EcEsiManager.Device>()
                        where device.VendorId == vendor.Id && device.GroupId == deviceGroup.Id
                        select new SlaveSelectDialogDevice
                        {
                            // The ESI row is kept so ReloadDevices can reselect by vendor, product
                            // code and revision, and GetSelectedEsiSlaves can look up the ENI
                            // slave.
                            DeviceRow = device,
                            RevisionNo = device.RevisionNo,
                            Name = device.Name,
                            Description = device.Description,
                            Icon = EcUtility.ArrayToImage(device.ImageData) ?? EcUtility.ArrayToImage(deviceGroup.ImageData) ?? EcUtility.ArrayToImage(vendor.ImageData) ?? ViewModelSettings.ConfigDeviceIcon,
                            PortPhysics = device.Physics
                        }).ToList();
            }

            public string Name { get; set; }
            public BitmapImage Icon { get; set; }
            public List<SlaveSelectDialogDevice> Devices { get; set; }
        }

        /// <summary>
        /// Top level of the tree, also used as the items of the vendor dropdown. In that dropdown
        /// use Groups is null.
        /// </summary>
        public class SlaveSelectDialogVendor
        { 
            /// <summary>
            /// Prevents adding any devices in group Safety to a vendor "EtherCAT Technology Group"
            /// </summary>
            private static bool IsSafetyGroup(EcEsiManager.Device deviceRow, EcEsiManager.DeviceGroup groupRow)
            {
                // True only when the device carries the VendorIdBeckhoff constant from EcEniSlave
                // and its group id is exactly "Safety". The constructor drops such device/group
                // pairs.
                return deviceRow.VendorId == EcEniSlave.VendorIdBeckhoff && groupRow.Id.Equals("Safety");
            }

            public SlaveSelectDialogVendor()
            {
                
            }

            /// <summary>
            /// With devices null, which is how ReloadVendors calls it, only id, name and icon are
            /// set and Groups stays null. With a device array, the constructor also builds the
            /// groups that hold this vendor's devices.
            /// </summary>
            public SlaveSelectDialogVendor(EcEsiManager esiManager, Vendor vendor, EcEsiManager.Device[] devices = null)
            {
                VendorId = vendor.Id;
                Name = vendor.Name;
                // Falls back to the default configuration icon when the vendor image does not
                // convert.
                Icon = EcUtility.ArrayToImage(vendor.ImageData) ?? ViewModelSettings.ConfigDeviceIcon;

                if (devices == null)
                {
                    return;
                }

                // When the ESI manager returns no groups for the vendor, Groups stays null.
                // ReloadDevices checks Groups for null before iterating.
                EcEsiManager.DeviceGroup[] groups = esiManager.GetDeviceGroupsOfVendor(VendorId);
                if (groups == null)
                {
                    return;
                }

                // Joins each device to its group on group id and keeps devices of this vendor
                // outside the excluded Safety case. Distinct then keeps each group once, so a
                // group matched by three devices yields one node. Only groups with at least one
                // qualifying device appear, and each group node filters the device array again
                // itself.
                Groups =
                    (from device in devices.Cast<EcEsiManager.Device>()
                        join @group in groups.Cast<EcEsiManager.DeviceGroup>()
                            on device.GroupId equals @group.Id
                        where device.VendorId == vendor.Id && !IsSafetyGroup(device, @group)
                        select @group).Distinct().Select(
                            groupGrp => new SlaveSelectDialogGroup(groupGrp, vendor, devices)
                                ).ToList();
            }

            public UInt32 VendorId { get; set; }
            public string Name { get; set; }
            public BitmapImage Icon { get; set; }

            /// <summary>
            /// Null until the constructor receives devices, or until ReloadDevicesFromMdp assigns
            /// module groups.
            /// </summary>
            public List<SlaveSelectDialogGroup> Groups { get; set; }
        }

        /// <summary>
        /// Leaf of the tree. In the shown code a catalogue device sets DeviceRow and leaves
        /// ModuleEntry null. An MDP module sets ModuleEntry, leaves DeviceRow null and gives
        /// RevisionNo null and PortPhysics "".
        /// </summary>
        public class SlaveSelectDialogDevice
        {
            public EcEsiManager.Device DeviceRow { get; set; }
            public ModuleEntry ModuleEntry { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public UInt32? RevisionNo { get; set; }
            public BitmapImage Icon { get; set; }
            public string PortPhysics { get; set; }
        }

        /// <summary>
        /// Init, FillOutputPorts and the text properties branch on this. EMdp limits ports to the
        /// backplane port and vendors to the slave's own vendor. EEeprom and ESlave share
        /// SlaveSelectMode, but only ESlave shows the slave count.
        /// </summary>
        public enum EMode
        {
            ESlave, EMdp, EEeprom
        }

        private string _searchItem = "";
        private ICommand _okCommand;
        private ICommand _cancelCommand;

        private readonly EcEsiManager _esiManager;
        private SlaveSelectDialogVendor _selectedVendor;
        /// <summary>
        /// Items of the vendor dropdown, exposed as Vendors. They are separate from _devices, the
        /// vendor nodes of the device tree.
        /// </summary>
        private IList<SlaveSelectDialogVendor> _allVendors;
        private IList<object> _selectedDevices;
        private SlaveSelectDialogDevice _selectedDevice;
        /// <summary>
        /// Must be set before Init. When non-null, only backplane-type ports are offered and
        /// AcceptModule checks modules against this slot. When null, backplane-type ports are
        /// skipped and AcceptModule rejects every module.
        /// </summary>
        public EcSlaveCfgMdp.Slot SlotVm { get; set; }

        private IList<SlaveSelectDialogVendor> _devices;
        private bool _expandAll;
        private bool _showHiddenSlaves;
        private bool _numberOfAddedSlavesEnabled;
        private int _numberOfAddedSlaves;
        private ObservableCollection<OutputPort> _outputPorts;
        private OutputPort _selectedOutputPort;
        private EMode _selectionMode;
        
        /// <summary>
        /// NumberOfAddedSlaves starts at 1 and DialogResult at ECancel, so closing the dialog any
        /// way other than OK reports cancel.
        /// </summary>
        public SlaveSelectDialogViewModel(EcEsiManager esiManager)
        {
            _esiManager = esiManager;
            NumberOfAddedSlaves = 1;
            _showHiddenSlaves = false;
            DialogResult = DialogResult.ECancel;
        }

        /// <summary>
        /// Returns false when Slave is unset, when no vendors load or when no output port
        /// qualifies. It must run after Slave, Mode and SlotVm are set, since port filtering and
        /// vendor loading read them.
        /// </summary>
        public bool Init()
        {
            if (Slave == null)
            {
                return false;
            }

            FillOutputPorts();

            if (Mode == EMode.EMdp)
            {
                // MDP mode limits the vendor list to the slave's own vendor, with no "[ALL
                // VENDORS]" entry, and preselects the backplane port.
                _allVendors = ReloadVendors(Slave.VendorId);

                _selectedOutputPort = OutputPorts.FirstOrDefault(port => port.Port.Name == SlavePort.PortName.EPortBackplane);

                _expandAll = true;
            }
            else
            {
                // Reads OutputPortVendorId from the master group properties of the device's EMI. A
                // value of 0 means no limit: ReloadVendors(null) then puts the "[ALL VENDORS]"
                // entry first. Any other value restricts the list to that vendor.
                UInt32 outputVendorId =
                    Slave.Device.Emi.MasterGrp["OutputPortVendorId"].GetAsUint32(EcEmiProperty.EObject.EValue);

                _allVendors = ReloadVendors(outputVendorId != 0 ? (uint?)outputVendorId : null);
                _selectedOutputPort = OutputPorts.FirstOrDefault();
            }
            // Fields are written directly here, bypassing the setters, so no change notifications
            // or reloads run until ReloadDevices at the end.
            if (Vendors == null || Vendors.Count == 0 || _selectedOutputPort == null)
            {
                return false;
            }

            // For a non-backplane port that the slave lists as an EBUS-type port, the remembered
            // vendor index is reused. An index of 0, -1 or out of range falls back to Vendors[0].
            // For example, a saved 5 with only 3 vendors gives Vendors[0].
            if (_selectedOutputPort.Port.Name != SlavePort.PortName.EPortBackplane && 
                Slave.Ports.FirstOrDefault(p => p.Name == _selectedOutputPort.Port.Name && p.Type == SlavePort.PortType.EEbus) != null)
            {
                // The same index check appears again below as the fallback when no vendor matches.
                _selectedVendor = ViewModelSettings.LastSelectedVendorOfSlaveSelectDialog > 0 && ViewModelSettings.LastSelectedVendorOfSlaveSelectDialog < Vendors.Count ? 
                                    Vendors[ViewModelSettings.LastSelectedVendorOfSlaveSelectDialog] : 
                                    Vendors[0];
            }
            else if (Slave.IsRootSlave)
            {
                _selectedVendor = Vendors.FirstOrDefault(vendor => vendor.VendorId == EcEniSlave.VendorIdBeckhoff);
            }
            else
            {
                _selectedVendor = Vendors.FirstOrDefault(vendor => vendor.VendorId == Slave.VendorId);
            }

            // Covers the case where the vendor sought above is not in the list, for example when
            // OutputPortVendorId restricted it to another vendor.
            if (_selectedVendor == null)
            {
                _selectedVendor = ViewModelSettings.LastSelectedVendorOfSlaveSelectDialog > 0 && ViewModelSettings.LastSelectedVendorOfSlaveSelectDialog < Vendors.Count ? 
                                    Vendors[ViewModelSettings.LastSelectedVendorOfSlaveSelectDialog] : 
                                    Vendors[0];
            }

            // ReloadDevices dereferences SelectedOutputPort, so it may only run after the null
            // check above.
            ReloadDevices();
            return true;
        }

        public ICommand OkCommand
        {
            // Created once on first access. OK is enabled only while exactly one device is
            // selected, because SelectedDevices leaves SelectedDevice null for zero or several
            // items.
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Ok(), param => CanOk)); }
        }

        public ICommand CancelCommand
        {
            // CanClose is inherited from ViewModelBase and governs whether Cancel can run.
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Cancel(), param => CanClose)); }
        }

        private bool CanOk
        {
            get { return SelectedDevice != null; }
        }

        public string Title
        {
            get
            {
                // Reads Slave without a null check, so the title requires Slave to be set. A root
                // slave shows its device name; any other slave shows its display name.
                string slaveTitle = !Slave.IsRootSlave ? Slave.DisplayName : Slave.Device.Name;
                if (Mode == EMode.EEeprom)
                {
                    return LangMan[537].Text;
                }
                if (Mode == EMode.EMdp)
                {
                    // The mode-specific text templates take the slave title as their {0} argument.
                    return string.Format(LangMan[533].Text, slaveTitle);
                }
                if (Mode == EMode.ESlave)
                {
                    return string.Format(LangMan[532].Text, slaveTitle);
                }

                return "";
            }
        }
        
        public BitmapImage TitleIcon
        {
            get
            {
                return EcViewResources.EcIconManager.Instance["append.png"];
            }
        }

        public string UserTextHead
        {
            get
            {
                if (Mode == EMode.EMdp)
                {
                    return LangMan[535].Text;
                }
                return LangMan[501].Text;
            }
        }

        public string UserText
        {
            get
            {
                if (Mode == EMode.EEeprom)
                {
                    return LangMan[504].Text;
                }
                if (Mode == EMode.EMdp)
                {
                    return LangMan[536].Text;
                }

                return LangMan[502].Text;
            }
        }

        public bool EepromMode
        {
            get
            {
                return Mode == EMode.EEeprom;
            }
        }

        public bool SlaveSelectMode
        {
            get
            {
                return Mode == EMode.ESlave || Mode == EMode.EEeprom;
            }
        }

        public bool ShowNumberOfSlave
        {
            get
            {
                return Mode == EMode.ESlave;
            }
        }

        /// <summary>
        /// Raises change notifications for each text and visibility property derived from the mode,
        /// so the bound view refreshes them together. Setting the mode after Init does not refill
        /// the ports or vendors.
        /// </summary>
        public EMode Mode 
        { 
            get { return _selectionMode; } 
            set
            {
                if (_selectionMode != value)
                {
                    _selectionMode = value;
                    OnPropertyChanged("Mode");
                    OnPropertyChanged("TitleIcon");
                    OnPropertyChanged("Title");
                    OnPropertyChanged("UserTextHead");
                    OnPropertyChanged("UserText");
                    OnPropertyChanged("SlaveSelectMode");
                    OnPropertyChanged("ShowNumberOfSlave");
                }
            }
        }

        public EcSlave Slave { get; set; }

        /// <summary>
        /// Assigned on every reload, with no equality check, so the tree view is notified each
        /// time.
        /// </summary>
        public IList<SlaveSelectDialogVendor> Devices
        {
            get { return _devices; }
            set
            {
                _devices = value;
                OnPropertyChanged("Devices");

                // Expand and collapse all if there is only one vendor to force a redraw
                if (_devices.Count <= 1)
                {
                    ExpandAll = false;
                    ExpandAll = true;
                }
            }
        }

        public IList<SlaveSelectDialogVendor> Vendors 
        { 
            get { return _allVendors; }
            set
            {
                if (_allVendors != value)
                {
                    _allVendors = value;
                    OnPropertyChanged("Vendors");
                }
            }
        }

        /// <summary>
        /// Stores the new vendor's index in ViewModelSettings for the next dialog. IndexOf returns
        /// -1 for a vendor not in Vendors, which Init later treats as "use Vendors[0]". The tree is
        /// rebuilt before the property change is raised.
        /// </summary>
        public SlaveSelectDialogVendor SelectedVendor
        {
            get { return _selectedVendor; }
            set
            {
                if (_selectedVendor != value)
                {
                    _selectedVendor = value;
                    ViewModelSettings.LastSelectedVendorOfSlaveSelectDialog = Vendors.IndexOf(SelectedVendor);
                    ReloadDevices();
                    OnPropertyChanged("SelectedVendor");
                }
            }
        }

        /// <summary>
        /// Builds the port list from scratch, keeping only output ports that fit the context.
        /// Backplane-type ports are kept only with a slot, and only backplane-type ports with a
        /// slot. In MDP mode only the backplane port is kept. For a sub device, ports already
        /// connected to another sub device in the process image are skipped.
        /// </summary>
        private void FillOutputPorts()
        {
            var outputPorts = new ObservableCollection<OutputPort>();
            foreach (SlavePort port in Slave.Ports)
            {
                if (!port.IsOutput)
                {
                    continue;
                } 
                if (SlotVm == null && port.Type == SlavePort.PortType.EBackplane)
                {
                    continue;
                }
                if (SlotVm != null && port.Type != SlavePort.PortType.EBackplane)
                {
                    continue;
                }
                if (Mode == EMode.EMdp && port.Name != SlavePort.PortName.EPortBackplane)
                {
                    continue;
                }
                if (Slave.IsMainSubDevice || Slave.IsSubDevice)
                {
                    var eniSlave = Slave.Device.ProcessImage.GetSlave(Slave);
                    // The ENI port name and the slave port name are different enum types, so they
                    // are compared as their integer values.
                    if (eniSlave != null && eniSlave.Ports.Any(p => (int)p.Name == (int)port.Name && p.ConnectedSlave != null && p.ConnectedSlave.IsSubDevice))
                    {
                        continue;
                    }
                }

                OutputPort outputPort = new OutputPort
                {
                    Name = GetPortName(port), 
                    Port = port
                };
                outputPorts.Add(outputPort);
            }

            // The whole collection is replaced rather than edited, so the setter raises a single
            // change notification.
            OutputPorts = outputPorts;
        }

        /// <summary>
        /// Combines a localized port name and port type as "name, type", or "name label, type" when
        /// the slave has a label for that port. Names or types outside the known values stay
        /// "Unknown". For example, port A of EBUS type with no label gives the port-A text, a comma
        /// and the EBUS text. An unused port returns the name alone.
        /// </summary>
        private string GetPortName(SlavePort port)
        {
            string name = "Unknown";

            if (port.Name == SlavePort.PortName.EPortA)
            {
                name = LangMan[2021].Text;
            }
            else if (port.Name == SlavePort.PortName.EPortB)
            {
                name = LangMan[2022].Text;
            }
            else if (port.Name == SlavePort.PortName.EPortC)
            {
                name = LangMan[2023].Text;
            }
            else if (port.Name == SlavePort.PortName.EPortD)
            {
                name = LangMan[2024].Text;
            }
            else if (port.Name == SlavePort.PortName.EPortBackplane)
            {
                name = LangMan[2025].Text;
            }

            string type = "Unknown";

            if (port.Type == SlavePort.PortType.EEbus)
            {
                type = LangMan[2030].Text;
            }
            else if (port.Type == SlavePort.PortType.EEthernet)
            {
                type = LangMan[2031].Text;
            }
            else if (port.Type == SlavePort.PortType.EBackplane)
            {
                type = LangMan[2032].Text;
            }
            else if (port.Type == SlavePort.PortType.EHotConnect)
            {
                type = LangMan[2033].Text;
            }

            if (port.Type == SlavePort.PortType.EUnused)
            {
                return name;
            }

            string portLabel = CfgSlaveGeneralViewModel.GetPortLabelOfSlave(Slave, port.Name);
            if (string.IsNullOrEmpty(portLabel))
            {
                return string.Format("{0}, {1}", name, type);
            }

            return string.Format("{0} {1}, {2}", name, portLabel, type);
        }

        public ObservableCollection<OutputPort> OutputPorts 
        { 
            get { return _outputPorts; }
            set
            {
                if (_outputPorts != value)
                {
                    _outputPorts = value;
                    OnPropertyChanged("OutputPorts");
                }
            }
        }

        /// <summary>
        /// Switching to the backplane port restricts vendors to the slave's own vendor. Switching
        /// away from it restores the full list with its "[ALL VENDORS]" entry. Between two
        /// non-backplane ports the list is kept.
        /// </summary>
        public OutputPort SelectedOutputPort 
        { 
            get { return _selectedOutputPort; }
            set
            {
                if (_selectedOutputPort != value)
                {
                    OutputPort previous = _selectedOutputPort;
                    _selectedOutputPort = value;
                    OnPropertyChanged("SelectedOutputPort");

                    if (_selectedOutputPort != null && _selectedOutputPort.Port.Name == SlavePort.PortName.EPortBackplane)
                    {
                        Vendors = ReloadVendors(Slave.VendorId);
                    }
                    
                    if (previous != null && previous.Port.Name == SlavePort.PortName.EPortBackplane)
                    {
                        Vendors = ReloadVendors();
                    }

                    // Writes the field rather than SelectedVendor, so the remembered index in
                    // ViewModelSettings is not overwritten and no extra reload runs before the one
                    // below.
                    _selectedVendor = Vendors.FirstOrDefault();
                    OnPropertyChanged("SelectedVendor");

                    if (_selectedOutputPort != null)
                    {
						// Passes reselect so that a device matching the previous choice is
						// selected again after the tree is rebuilt.
						ReloadDevices(true);
                    }
                }
            }
        }
		
        public bool ExpandAll
        {
            get { return _expandAll; }
            set
            {
                if (_expandAll != value)
                {
                    _expandAll = value;
                    OnPropertyChanged("ExpandAll");
                }
            }
        }

        /// <summary>
        /// Receives the view's multi-selection. Only a list with exactly one item yields a
        /// SelectedDevice; an empty, null or multi-item list clears it, which disables OK.
        /// </summary>
        public IList<object> SelectedDevices
        {
            get { return _selectedDevices; }
            set
            {
                if (_selectedDevices != value)
                {
                    _selectedDevices = value;
                    OnPropertyChanged("SelectedDevices");
                    if (SelectedDevices != null && SelectedDevices.Count == 1)
                    {
                        SelectedDevice = SelectedDevices[0] as SlaveSelectDialogDevice;
                    }
                    else
                    {
                        SelectedDevice = null;
                    }
					
                }
            }
        }

        /// <summary>
        /// Updates whether several slaves may be added before raising the change, so bindings see
        /// both values consistently.
        /// </summary>
        public SlaveSelectDialogDevice SelectedDevice
        {
            get { return _selectedDevice; }
            set 
            { 
                if (_selectedDevice != value)
                {
                    _selectedDevice = value;
                    CheckNumberOfAddedSlavesEnabled();
                    OnPropertyChanged("SelectedDevice");
                }
            }
        }

        /// <summary>
        /// Each change rebuilds the tree using the new text as the search filter.
        /// </summary>
        public string SearchItem
        {
            get { return _searchItem; }
            set
            {
                if (_searchItem != value)
                {
                    _searchItem = value;
                    ReloadDevices();
                }
            }
        }

        /// <summary>
        /// A cleared selection leaves the enabled flag and count unchanged. A device that cannot be
        /// added several times on this slave resets the count to 1, so GetSelectedEsiSlaves then
        /// looks up a single slave.
        /// </summary>
        private void CheckNumberOfAddedSlavesEnabled()
        {
            if (_selectedDevice == null)
            {
                return;
            }

            if (Slave.EniSlave.IsPossibleToAddMultipleDevices(_selectedDevice.DeviceRow, _selectedDevice.PortPhysics))
            {
                NumberOfAddedSlavesEnabled = true;
            }
            else
            {
                NumberOfAddedSlavesEnabled = false;
                NumberOfAddedSlaves = 1;
            }
        }

        public bool NumberOfAddedSlavesEnabled
        {
            get { return _numberOfAddedSlavesEnabled; }
            set
            {
                if (_numberOfAddedSlavesEnabled != value)
                {
                    _numberOfAddedSlavesEnabled = value;
                    OnPropertyChanged("NumberOfAddedSlavesEnabled");
                }
            }
        }

        public int NumberOfAddedSlaves
        {
            get { return _numberOfAddedSlaves; }
            set
            {
                if (_numberOfAddedSlaves != value)
                {
                    _numberOfAddedSlaves = value;
                    OnPropertyChanged("NumberOfAddedSlaves");
                }
            }
        }
        
        public DialogResult DialogResult { get; set; }

        /// <summary>
        /// Toggling rebuilds the tree with reselect, so the current device stays selected if it is
        /// still listed.
        /// </summary>
        public bool ShowHiddenSlaves 
        { 
            get
            {
                return _showHiddenSlaves;
            }
            set
            {
                if (_showHiddenSlaves != value)
                {
                    _showHiddenSlaves = value;
                    ReloadDevices(true);
                    OnPropertyChanged("ShowHiddenSlaves");
                }
            }
        }

        private void Cancel()
        {
            OnRequestClose();
        }

        /// <summary>
        /// DialogResult is set before the close request, so a caller reading it after the dialog
        /// closes sees EOk.
        /// </summary>
        private void Ok()
        {
            DialogResult = DialogResult.EOk;
            OnRequestClose();
        }

        /// <summary>
        /// Reload all Vendors and put them into the dropdown menu in the select dialog.
        /// </summary>
        private IList<SlaveSelectDialogVendor> ReloadVendors(uint? vendorId = null)
        {
            // When vendorId is null, a synthetic "[ALL VENDORS]" entry with Id UInt32.MaxValue
            // goes first; ReloadDevicesFromMdp skips that entry. The id is then passed on to
            // GetAllVendors. Vendor nodes are built without devices, so their Groups stay null.
            var vendors = new List<Vendor>();
            if (vendorId == null)
            {
                vendors.Add(new Vendor
                {
                    Id = UInt32.MaxValue,
                    Name = "[ALL VENDORS]",
                    ImageData = EcUtility.ArrayFromImage(EcIconManager.Instance["globe.png"])
                });
            }

            var allVendors = _esiManager.GetAllVendors(vendorId);
            vendors.AddRange(allVendors.Select(Vendor.Create));

            return vendors.Select(vendor => new SlaveSelectDialogVendor(_esiManager, vendor)).ToList();
        }

        /// <summary>
        /// Returns null, meaning no filter, when the port or slave is missing or the port is the
        /// backplane port. The input filter is always the selected port's physics. The output
        /// filter applies only when a slave is already connected to that port. For example, a free
        /// port B gives an input filter and a null output filter.
        /// </summary>
        public EcEniSlave.SlavePort.PortType[] GetPhysicsFilter(bool forInput)
        {
            if (SelectedOutputPort == null || Slave == null)
            {
                return null;
            }
            if (SelectedOutputPort.Port.Name != SlavePort.PortName.EPortBackplane)
            {
                if (forInput)
                {
                    return new EcEniSlave.SlavePort.PortType[] { Slave.GetPortPhysics(SelectedOutputPort.Port.Name) };
                }
                if (Slave.Ports.FirstOrDefault(p => p.Name == SelectedOutputPort.Port.Name && Slave.GetConnectedSlave(p.Name) != null) != null)
                {
                    return new EcEniSlave.SlavePort.PortType[] { Slave.GetPortPhysics(SelectedOutputPort.Port.Name) };
                }
            }
            return null;
        }

        /// <summary>
        /// Queries the ESI manager with the selected vendor id, the hidden flag, both physics
        /// filters and the search text. The selected id may be UInt32.MaxValue from the all-vendors
        /// entry. If either query returns null, Devices keeps its previous tree.
        /// </summary>
        private void ReloadDevicesFromDataSet(SlaveSelectDialogVendor selectedVendor)
        {
            var allVendors = _esiManager.GetAllVendors();
            if (allVendors == null)
            {
                return;
            }

            var allDevices = _esiManager.GetDevicesBySearchCriterion(
                selectedVendor.VendorId, ShowHiddenSlaves, 
                GetPhysicsFilter(true),
                GetPhysicsFilter(false),
                SearchItem);

            if (allDevices == null)
            {
                return;
            }

            // Joins the found devices to their vendors, orders by vendor name and groups by
            // vendor. Each vendor node receives the whole result array and keeps only its own
            // devices.
            Devices =
                (from device in allDevices.Cast<EcEsiManager.Device>()
                    join vendor in allVendors.Cast<EcEsiManager.Vendor>()
                        on device.VendorId equals vendor.Id
                        orderby vendor.Name
                        group device by vendor).Select(
                        vendorGrp => new SlaveSelectDialogVendor(_esiManager, SlaveSelectDialogViewModel.Vendor.Create(vendorGrp.Key), allDevices)
                    ).ToList();

            // When the search leaves exactly one vendor with one group holding one device, that
            // device is selected automatically. The assignment goes through SelectedDevices so
            // SelectedDevice and the multiple-add flag update with it.
            if (Devices != null && Devices.Count == 1 &&
               Devices[0].Groups != null && Devices[0].Groups.Count == 1 &&
               Devices[0].Groups[0].Devices != null && Devices[0].Groups[0].Devices.Count == 1)
            {
                IList<object> allDeviceIfOnlyOne = new List<object>();
                allDeviceIfOnlyOne.Add(Devices[0].Groups[0].Devices[0]);
                SelectedDevices = allDeviceIfOnlyOne;
            }
        }

        /// <summary>
        /// Without a slot, no module is allowed; otherwise the slave's MDP data decides for this
        /// slot.
        /// </summary>
        private bool AcceptModule(ModuleEntry moduleEntry)
        {
            if (SlotVm == null)
            {
                return false;
            }

            return Slave.MdpData.IsModuleAllowed(SlotVm, moduleEntry);
        }

        /// <summary>
        /// Takes its groups from the slave's MDP modules rather than the ESI catalogue. They are
        /// attached to the selected vendor node, or to the first real vendor when "[ALL VENDORS]"
        /// is selected. That node's Groups is overwritten in place, and the same node is also in
        /// Vendors.
        /// </summary>
        private void ReloadDevicesFromMdp()
        {
            ReadOnlyCollection<Module> moduleGroups = Slave.MdpData.Modules;
            
            var vendor = SelectedVendor;
            if (vendor != null && vendor.VendorId == UInt32.MaxValue)
            {
                vendor = Vendors.FirstOrDefault(v => v.VendorId != UInt32.MaxValue);
            }
            if (vendor == null)
            {
                return;
            }

            // The query is deferred, so AcceptModule and the search run only when ToList evaluates
            // it below. The search keeps a module whose name or description contains SearchItem,
            // ignoring case.
            var moduleGroupsFiltered = 
                from Module moduleGroup in moduleGroups
                select new SlaveSelectDialogGroup
                {
                    Name = moduleGroup.Name,
                    Icon =  EcUtility.ArrayToImage(moduleGroup.ImageData) ?? ViewModelSettings.ConfigDeviceIcon,
                    Devices = (from module in moduleGroup.ModuleEntries 
                                where AcceptModule(module) && 
                                    (_esiManager.Contains(module.Name, SearchItem, StringComparison.OrdinalIgnoreCase) ||
                                    _esiManager.Contains(module.Description, SearchItem, StringComparison.OrdinalIgnoreCase)) // return the result of full text search
                                select new SlaveSelectDialogDevice
                                {
                                    ModuleEntry = module,
                                    RevisionNo = null,
                                    Name = module.Name,
                                    Description = module.Description,
                                    Icon = EcUtility.ArrayToImage(module.ImageData) ?? ViewModelSettings.ConfigDeviceIcon,
                                    PortPhysics = ""
                                }).ToList()
                };

            // remove empty module groups
            vendor.Groups = moduleGroupsFiltered.Where(moduleGroup => moduleGroup.Devices.Count > 0).ToList();

            Devices = new List<SlaveSelectDialogVendor>() { vendor };
        }

        /// <summary>
        /// A backplane port takes the MDP path, which neither clears nor restores the selection.
        /// Any other port rebuilds from the ESI data, falling back to Vendors[0] when no vendor is
        /// selected.
        /// </summary>
        public void ReloadDevices(bool reselect = false)
        {
            if (SelectedOutputPort.Port.Name == SlavePort.PortName.EPortBackplane)
            {
                ReloadDevicesFromMdp();
                return;
            }

            // Captured first, because the rebuild replaces every device object, so the old
            // reference can no longer be selected directly.
            SlaveSelectDialogDevice lastSelected = SelectedDevice;
            ReloadDevicesFromDataSet(SelectedVendor ?? Vendors[0]);
            SelectedDevice = null;

            // Matches on vendor id, product code and revision because the new objects are
            // different instances. The first match wins, and groups with null Groups are skipped.
            if (lastSelected != null && reselect)
            {
                foreach (var vendor in Devices)
                {
                    if (vendor.Groups != null)
                    {
                        foreach (var group in vendor.Groups)
                        {
                            foreach (var device in group.Devices)
                            {
                                if (device.DeviceRow.VendorId == lastSelected.DeviceRow.VendorId &&
                                    device.DeviceRow.ProductCode == lastSelected.DeviceRow.ProductCode &&
                                    device.DeviceRow.RevisionNo == lastSelected.DeviceRow.RevisionNo)
                                {
                                    SelectedDevice = device;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list when nothing is selected or when a module, which has no DeviceRow,
        /// is selected. Otherwise it looks up the ENI slave once per requested count. With
        /// NumberOfAddedSlaves at 3, there are three lookups with the same key and up to three
        /// entries; a null lookup adds nothing.
        /// </summary>
        public List<EcEniSlave> GetSelectedEsiSlaves()
        {
            var result = new List<EcEniSlave>();

            if (SelectedDevice == null || SelectedOutputPort == null || SelectedDevice.DeviceRow == null)
            {
                return result;
            }

            // possibly more devices than just one are added
            for (int i = 0; i < NumberOfAddedSlaves; i++)
            {
                var junction = Slave.Device.EniFile.FindEsiSlave(SelectedDevice.DeviceRow.VendorId,
                    SelectedDevice.DeviceRow.ProductCode, SelectedDevice.DeviceRow.RevisionNo, false);
                if (junction != null)
                {
                    result.Add(junction);
                }
            }

            return result;
        }

        /// <summary>
        /// Holds at most one entry, and is empty whenever a catalogue device rather than an MDP
        /// module is selected.
        /// </summary>
        public List<ModuleEntry> GetSelectedModules()
        {
            var result = new List<ModuleEntry>();
            if (SelectedDevice != null && SelectedOutputPort != null && SelectedDevice.ModuleEntry != null)
            {
                result.Add(SelectedDevice.ModuleEntry);
            }
            return result;
        }
    }
}
