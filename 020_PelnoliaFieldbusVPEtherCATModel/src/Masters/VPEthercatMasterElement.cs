using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Resources;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockCreators;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockParsers;
using Pelnolia.Fieldbus.VPEtherCAT.Slaves;
using Pelnolia.Fieldbus.VPProfinet.Model;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Masters
{
    /// <summary>
    /// EtherCat Master, can be appended als Master to CPU on MPI-Interface
    /// This Module contains the module definitions
    /// </summary>
    public class VPEthercatMasterElement : VPElementCp, IVPTreeItemExtension, IVPDeviceEthernetInterface,
                                           IVPS7NetworkPropertiesHolder, IVPCommandExecuter, IVPClearModellOnExit,
                                           IVPS7SEthercatMasterElement
    {
        /// <summary>
        /// Plain string, not IPAddress: it is stored and saved as typed, and only parsed when read
        /// through IVPDeviceEthernetInterface.IpAddress.
        /// </summary>
        private string _ipAddress;
        private IPAddress _subnetMask;
        private IPAddress _ipAddressRouter;
        private List<IObserver<string>> _oberserver = new List<IObserver<string>>();

        /// <summary>
        /// When the owner also holds a Profinet master with Ethernet, the address, mask and router
        /// properties read from and write to that master instead of the local fields, so both
        /// modules always show one address set.
        /// </summary>
        private IVPDeviceEthernetInterface _profinetFieldbusMasterWithEtnernetCp;
        private IVPCommands _commands;

        /// <summary>
        /// Register the ethercat module creators to the VP framework
        /// and add the ethercat module to master module
        /// </summary>
        public static bool RegisterCreator()
        {
            // Registers the builders for the system data blocks 7000 to 7004; each has a matching
            // reader registered below, so a block written for this master can also be read back.
            S7System.S7Configuration.SystemDataBlocks.BlockCreators.VPCreatorFactory.RegisterCreator(VPCreatorSdb7000.Instance);
            S7System.S7Configuration.SystemDataBlocks.BlockCreators.VPCreatorFactory.RegisterCreator(VPCreatorSdb7001.Instance);
            S7System.S7Configuration.SystemDataBlocks.BlockCreators.VPCreatorFactory.RegisterCreator(VPCreatorSdb7002.Instance);
            S7System.S7Configuration.SystemDataBlocks.BlockCreators.VPCreatorFactory.RegisterCreator(VPCreatorSdb7003.Instance);
            S7System.S7Configuration.SystemDataBlocks.BlockCreators.VPCreatorFactory.RegisterCreator(VPCreatorSdb7004.Instance);

            S7System.S7Configuration.SystemDataBlocks.BlockParsers.VPParserFactory.RegisterParser(VPParserSdb7000.Instance);
            S7System.S7Configuration.SystemDataBlocks.BlockParsers.VPParserFactory.RegisterParser(VPParserSdb7001.Instance);
            S7System.S7Configuration.SystemDataBlocks.BlockParsers.VPParserFactory.RegisterParser(VPParserSdb7002.Instance);
            S7System.S7Configuration.SystemDataBlocks.BlockParsers.VPParserFactory.RegisterParser(VPParserSdb7003.Instance);
            S7System.S7Configuration.SystemDataBlocks.BlockParsers.VPParserFactory.RegisterParser(VPParserSdb7004.Instance);

            // Slave, coupler, option module, ESI and drive creators are registered here as well,
            // so the slave types exist once the master type is available.
            VPEthercatSlaveElement.RegisterCreator();
            VPEthercatSlioCoupler.RegisterCreator();
            VPEthercatSlaveDriveOptionModule.RegisterCreator();
            VPEthercatEsiModule.RegisterCreator();
            VPEthercatSlaveExternalCouplerComponent.RegisterCreator();
            VPEthercatEsiDevice.RegisterCreator();

            Drives.VPEthercatDriveDevice.RegisterCreator();
            Drives.VPEthercatDriveAxis.RegisterCreator();

            // The master creator goes last and its result is the return value; a false result says
            // only that the master creator was rejected, while the registrations before it have
            // already been made.
            VPEthercatMasterElementCreator creator = new VPEthercatMasterElementCreator();
            return VPElementFactory.Instance.RegisterCreator(creator);
        }

        /// <summary>
        /// Ethercat configuration
        /// </summary>
        public IVPEthercatConfiguration EthercatConfiguration
        {
            get { return S7SEthercatConfiguration; }
        }

        /// <summary>
        /// S7 subsystem configuration that holder all subnet data 
        /// </summary>
        public IVPS7SEthercatConfiguration S7SEthercatConfiguration { get; private set; }

        /// <summary>
        /// False, the ethercatModule for the project exists. True, only a container for the ethercat configuration
        /// </summary>
        public bool IsVirtual
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates if the ethercat module has ethernet
        /// </summary>
        public bool HasEthernet
        {
            get { return true; }
        }

        /// <summary>
        /// Number of Slaves that could be added
        /// </summary>
        public int NumberOfAppendableSlaves
        {
            // The slave limit comes from the MasterGrp entry "MaxSlaveCount" minus the slaves
            // already present, e.g. 512 - 3 = 509. Int32.Parse throws if the entry holds no
            // integer.
            get
            {
                // allow appending to virtual ethercat master (no ecWrapper)
                if (EthercatConfiguration.EthercatModelInstance.EcEmiProperties != null)
                {
                    return
                        Int32.Parse(EthercatConfiguration.EthercatModelInstance.EcEmiProperties.MasterGrp["MaxSlaveCount"].
                                                         Value) - EthercatConfiguration.EthercatSlaves.Count;
                }
                // Without EMI properties the master is handled as virtual and the fixed limit is
                // 128, not reduced by the existing slaves.
                return 128;
            }
        }

        /// <summary>
        /// Network configuration of ethercat module
        /// </summary>
        public IVPFieldbusConfiguration FieldbusConfiguration
        {
            get { return S7SEthercatConfiguration; }
            set { S7SEthercatConfiguration = value as IVPS7SEthercatConfiguration; }
        }

        /// <summary>
        /// Caption that will be shown in the tree
        /// </summary>
        public string TreeCaption
        {
            get { return EthercatConfiguration != null ? EthercatConfiguration.NameOfBussystem : ToString(); }
        }

        /// <summary>
        /// Interface Name that will be shown in the tree
        /// </summary>
        public string NameOfBussystem
        {
            get { return EthercatConfiguration == null ? "EtherCAT Master System" : EthercatConfiguration.NameOfBussystem; }
            set
            {
                if (EthercatConfiguration != null)
                {
                    EthercatConfiguration.NameOfBussystem = value;
                    OnPropertyChanged("NameOfBussystem");
                }
            }
        }

        /// <summary>
        /// List of all ItemUIs that should be displayed on the tree
        /// </summary>
        public IEnumerable<object> TreeItems
        {
            get
            {
                // ReSharper disable once SuspiciousTypeConversion.Global
                IVPCommandExecuter extender = ItemUI.ItemUIOwner as IVPCommandExecuter;
                if (extender != null)
                {
                    foreach (IVPCommand item in extender.Commands)
                    {
                        if (item.UiPlacement.IsTree)
                            yield return item;
                    }
                }
                

                if (EthercatConfiguration != null)
                {
                    foreach (IVPItemUIOwner slave in S7SEthercatConfiguration.Slaves)
                    {
                        // Slaves that are null, have no ItemUI, or are not flagged for the tree
                        // are skipped rather than yielded as null.
                        if (slave != null && slave.ItemUI != null && slave.ItemUI.IsItemTree)
                        {
                            yield return slave.ItemUI.ItemTree;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// List of all ItemUIs that should be displayed on the tree
        /// </summary>
        public IEnumerable<VPObject> TreeBusinessItems
        {
            get
            {
                if (EthercatConfiguration != null)
                {
                    // The foreach casts each slave to VPDevice; a slave of any other type throws
                    // InvalidCastException here.
                    foreach (VPDevice slaveDevice in S7SEthercatConfiguration.Slaves)
                    {
                        if (slaveDevice is IVPItemUIOwner && ((IVPItemUIOwner)slaveDevice).ItemUI != null && ((IVPItemUIOwner)slaveDevice).ItemUI.IsItemTree)
                            yield return slaveDevice;
                    }
                }
            }
        }

        /// <summary>
        /// Name of interface whit device name that will be shown on the device view
        /// </summary>
        public string InterfaceCaption
        {
            get
            {
                // "EC" is used only when there is no fieldbus configuration; with a designation
                // the result looks like "-X1: EtherCAT Master System".
                string cap = "EC";
                if (FieldbusConfiguration != null)
                {
                    cap = FieldbusConfiguration.Subnet.NameOfBussystem;
                }
                return string.IsNullOrEmpty(OnBoardValues.InterfaceDesignation) ? cap : "-" + OnBoardValues.InterfaceDesignation + ": " + cap;
            }
            // The caption is always derived, so assigned values are dropped.
            set { }
        }

        /// <summary>
        /// The set type of the communication channel
        /// </summary>
        public VPOnlineManagerPortType PortType { get; set; }

        /// <summary>
        /// The protocol type of the communication channel
        /// </summary>
        public EVPProtocolTypes ProtocolType { get; set; }

        /// <summary>
        /// Show if there are ip or other addresses to show on the tree
        /// </summary>
        public string AddressInfo
        {
            get { return IpAddressAsString; }
        }

        /// <summary>
        /// Ip address of Ethernet connection
        /// </summary>
        IPAddress IVPDeviceEthernetInterface.IpAddress
        {
            // IPAddress.Parse throws on a null or malformed string, so the stored string must hold
            // a valid address before this is read.
            get { return IPAddress.Parse(IpAddressAsString); }
            set { IpAddressAsString = value.ToString(); }
        }
        /// <summary>
        /// Ip address of Ethernet connection
        /// </summary>
        public string IpAddressAsString
        {
            get
            {
                // Delegated: the value lives in the Profinet master, and no change notification is
                // raised here.
                if (_profinetFieldbusMasterWithEtnernetCp != null)
                    return _profinetFieldbusMasterWithEtnernetCp.IpAddressAsString;

                return _ipAddress;
            }
            set
            {
                if (_profinetFieldbusMasterWithEtnernetCp != null)
                {
                    // Compared first so the Profinet master raises its own notification only for a
                    // real change.
                    if (_profinetFieldbusMasterWithEtnernetCp.IpAddressAsString != value)
                        _profinetFieldbusMasterWithEtnernetCp.IpAddressAsString = value;
                    return;
                }

                if (_ipAddress != value)
                {
                    _ipAddress = value;
                    // Notifies "IpAddress", not "IpAddressAsString"; bindings to this member
                    // listen under that name.
                    OnPropertyChanged("IpAddress");
                }
            }
        }

        /// <summary>
        /// Subnet mask of Ethernet connection
        /// </summary>
        public IPAddress SubnetMask
        {
            get
            {
                if (_profinetFieldbusMasterWithEtnernetCp != null)
                    return _profinetFieldbusMasterWithEtnernetCp.SubnetMask;

                return _subnetMask;
            }
            set
            {
                if (_profinetFieldbusMasterWithEtnernetCp != null)
                {
                    // Reference comparison of IPAddress instances; an equal address in a new
                    // instance is still written through.
                    if (_profinetFieldbusMasterWithEtnernetCp.SubnetMask != value)
                        _profinetFieldbusMasterWithEtnernetCp.SubnetMask = value;
                    return;
                }

                // Equals compares by value and handles null, so an equal mask raises no
                // notification.
                if (!Equals(_subnetMask, value))
                {
                    _subnetMask = value;
                    OnPropertyChanged("SubnetMask");
                }
            }
        }

        /// <summary>
        /// True: the device is able to modify the address
        /// </summary>
        public bool IsIpAddressChangeable { get; set; }

        /// <summary>
        /// Activation state of DHCP
        /// </summary>
        public bool IsDhcpActivated { get; set; }

        /// <summary>
        /// ID einer Klasse mit dem ein DHCP Server einen speziellen Host anhand der von ihm
        /// angeforderten DHCP-Optionen eindeutig identifizieren kann muss aber VendorClass nicht supporten
        /// </summary>
        public string DhcpClientId { get; set; }

        /// <summary>
        /// Slot Nr. of the Device
        /// </summary>
        public byte SlotNumber { get; set; }

        /// <summary>
        /// True: if the bus station uses a router to connect with the pg
        /// </summary>
        public bool UseRouter { get; set; }

        /// <summary>
        /// Avdress of the Router
        /// </summary>
        public IPAddress RouterAddress { get; set; } = IPAddress.Any;

        /// <summary>
        /// Router Ip address of Ethernet connection
        /// </summary>
        public IPAddress IpAddressRouter
        {
            get
            {
                return _ipAddressRouter;
            }
            set
            {
                if (Equals(_ipAddressRouter, value)) return;
                _ipAddressRouter = value;
                // Raises "IpAddress" rather than "IpAddressRouter"; listeners that refresh on the
                // address name also see router changes.
                OnPropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// User for connection
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Password for connection
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Current PduSize
        /// </summary>
        public EVPPduSize PduSize { get; set; }

        /// <summary>
        /// All possible PduSizes. Handled by the PLC.
        /// </summary>
        public IEnumerable<EVPPduSize> AllowedPduSizes
        {
            get { return this.ValidPduSizes(); }
        }

        /// <summary>
        /// Subnet id hight value
        /// </summary>
        public int S7SubnetIdHiWord
        {
            // -1 marks that no configuration exists; the setter has no such guard and throws when
            // the configuration is null.
            get { return S7SEthercatConfiguration?.Subnet.S7SubnetIdHiWord ?? -1; }
            set { S7SEthercatConfiguration.Subnet.S7SubnetIdHiWord = value; }
        }

        /// <summary>
        /// Subnet id low value
        /// </summary>
        public int S7SubnetIdLoWord
        {
            get { return S7SEthercatConfiguration?.Subnet.S7SubnetIdLoWord ?? -1; }
            set { S7SEthercatConfiguration.Subnet.S7SubnetIdLoWord = value; }
        }

        /// <summary>
        /// Number of Module in Project
        /// </summary>
        public int NumberOfBussystem
        {
            // 100 is returned when there is no configuration; the setter throws in that case.
            get { return EthercatConfiguration?.NumberOfBussystem ?? 100; }
            set { EthercatConfiguration.NumberOfBussystem = value; }
        }

        /// <summary>
        /// Path of Ftp whit accord name
        /// </summary>
        public string FtpRootPath { get; set; }

        /// <summary>
        /// Router address that will be shown on dialog
        /// </summary>
        public string RouterAddressAsString
        {
            get
            {
                // Delegated read; throws if the Profinet master has no router address set.
                if (_profinetFieldbusMasterWithEtnernetCp != null)
                    return _profinetFieldbusMasterWithEtnernetCp.IpAddressRouter.ToString();

                return IpAddressRouter?.ToString() ?? string.Empty;
            }
            set
            {
                IPAddress ipAdr;
                // Text that does not parse is ignored and the previous value stays, so a dialog
                // entry in progress never clears the address.
                if (!VPIpAddress.TryParse(value, out ipAdr)) return;

                if (_profinetFieldbusMasterWithEtnernetCp != null)
                {
                    _profinetFieldbusMasterWithEtnernetCp.IpAddressRouter = ipAdr;
                    // The Profinet master stores the value, so the notification is raised here for
                    // this element's binding.
                    OnPropertyChanged("IpAddressRouter");
                    return;
                }

                IpAddressRouter = ipAdr;
            }
        }

        /// <summary>
        /// Subnetmask that will be shown on dialog
        /// </summary>
        public string SubNetMaskAsString
        {
            get { return SubnetMask?.ToString() ?? string.Empty; }
            set
            {
                IPAddress ipAdr;
                // As with the router, unparsable text keeps the previous mask.
                if (VPIpAddress.TryParse(value, out ipAdr))
                {
                    SubnetMask = ipAdr;
                }
            }
        }


        /// <summary>
        /// Standard constructor
        /// </summary>
        protected VPEthercatMasterElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            ItemUI = new VPItemUI(this)
                     {
                         IsItemTree = true,
                         ImageSource = "/Pelnolia.Icons;component/Basic/EcConfiguration_16.png",
                         ExpandedImageSource = "/Pelnolia.Icons;component/Basic/EcConfiguration_16.png",
                     };
            // Created in the constructor so EthercatConfiguration is non-null for every member
            // used before Init.
            S7SEthercatConfiguration = new VPS7SEthercatConfiguration(this);
            PduSize = EVPPduSize.NotApplicable;
        }

        #region Protected Methods

        /// <summary>
        /// Unregister master 
        /// </summary>
        protected override void OnDispose()
        {
            // Commands are unregistered first so no command can reach the element while it is
            // being torn down.
            VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);

            ItemUI?.OnDispose();

            // A stand-alone configuration keeps its model instance; otherwise the instance is
            // killed together with this element.
            if (!EthercatConfiguration.IsStandAlone)
            {
                OnExit();
            }

            base.OnDispose();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Init the ethercat master element
        /// </summary>
        public override void Init()
        {
            // Must run before the address defaults below so they are written to the Profinet
            // master when one exists. SingleOrDefault throws if more than one Profinet master with
            // Ethernet is present.
            _profinetFieldbusMasterWithEtnernetCp = (IVPDeviceEthernetInterface)ItemOwner.SubItems.OfType<IVPProfinetMasterElement>().SingleOrDefault(e => e.HasEthernet);

            base.Init();
            VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this, null);

            // Defaults are set first and then replaced in Load by any saved values, so a new
            // element always has a complete address set.
            IpAddressAsString = "192.168.0.1";
            RouterAddressAsString = "192.168.0.1";
            SubNetMaskAsString = "255.255.255.0";

            if (ItemOwner is ICmpCpu)
            {
                VPComponentCpu cpu = ItemOwner as VPComponentCpu;
                // CPUs whose order info starts with "317" get an address area of 4095 for inputs
                // and outputs; other CPUs keep the base values.
                if (cpu != null && cpu.ModulOrderInfo.StartsWith("317"))
                {
                    MaxInputAddressArea = 4095;
                    MaxOutputAddressArea = 4095;
                }
            }
            // Load runs after the defaults; a saved entry without an IP address leaves all three
            // defaults in place.
            Load();
        }

        /// <summary>
        /// Name for a created slave
        /// </summary>
        public string GetSlaveDefaultName()
        {
            string defaultSlaveName;
            int number = 1;
            // Numbers count up from 1 with three digits, e.g. EC_Slave_001, EC_Slave_002; the
            // first name no slave device uses is returned, so gaps are filled.
            do
            {
                defaultSlaveName = string.Format("EC_Slave_{0:000}", number++);
            } while (EthercatConfiguration.EthercatSlaves.Any(slave => slave.OwnerDevice.Name == defaultSlaveName));

            return defaultSlaveName;
        }

        /// <summary>
        /// Returnes main command of this device
        /// </summary>
        public IVPCommand MainCommand
        {
            get { return Commands.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand); }
        }

        /// <summary>
        /// Inidcates whether the command can be executed or not.
        /// </summary>
        /// <param name="command">Command to execute</param>
        /// <param name="parameter">Command parameter</param>
        /// <returns>Returns true if command is ready to be executed, otherwise false.</returns>
        public override bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">Command to execute.</param>
        /// <param name="parameter">Command parameter.</param>
        public override void ExecuteCommand(IVPCommand command, object parameter)
        {
            if (command == null)
                return;
            // "afterAddDevice" is handled by the base class only; every other command is passed on
            // to the event manager.
            if (command.Identifier.Name == "afterAddDevice")
                base.ExecuteCommand(command, parameter);
            else
            {
                // The two configuration commands differ only in the expert mode flag that is set
                // before the dialog opens.
                if (command != null && command.Parameter == "fieldbusConfiguration" &&
                    EthercatConfiguration.EthercatModelInstance != null)
                    EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsExpertModeOn = false;
                if (command != null && command.Parameter == "fieldbusConfigurationExpert" &&
                    EthercatConfiguration.EthercatModelInstance != null)
                    EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.IsExpertModeOn = true;
                if (VPBindingManager.Instance.ModelViewManager.EventManager != null)
                    VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(this, command);
            }
        }

        /// <summary>Exit Ethercat
        /// </summary>
        public void OnExit()
        {
            // Ends the model instance of this configuration in the shared manager.
            VPEthercatModelManager.Instance.KillInstance(EthercatConfiguration.EthercatModelInstance);
        }

        #region load/save
        
        /// <summary>
        /// Init properties, ports types, protocol types etc.
        /// </summary>
        private void Load()
        {
            // Without a communication connector, PortType and ProtocolType keep their previous
            // values.
            if (VPBindingManager.Instance.CommunicationConnector != null)
            {
                PortType = VPBindingManager.Instance.CommunicationConnector.PortTypes.FirstOrDefault(it => it.Type == EVPPortTypes.ETHERNET);
                ProtocolType = EVPProtocolTypes.S7ON_TCP;
            }
            if ((ItemData?.Configurations.Data.Count ?? 0) > 0)
            {
                // The router and mask are read only when an IP address was saved; empty or invalid
                // entries are skipped by the string setters.
                if (!string.IsNullOrEmpty(ItemData.Configurations.GetValue("ipAddress", "value")))
                {
                    IpAddressAsString = ItemData.Configurations.GetValue("ipAddress", "value");
                    RouterAddressAsString = ItemData.Configurations.GetValue("routerAddress", "value");
                    SubNetMaskAsString = ItemData.Configurations.GetValue("subNetMask", "value");
                }
            }
        }

        /// <summary>
        /// Save module information
        /// </summary>
        public override bool Exchange()
        {
            // The configuration is saved only once initialized, so an uninitialized one never
            // overwrites saved data.
            base.Exchange();

            if (EthercatConfiguration != null && EthercatConfiguration.IsInitialize)
                S7SEthercatConfiguration.Save();

            // Written as strings and read back by Load under the same keys "ipAddress",
            // "routerAddress" and "subNetMask".
            ItemData.Configurations.SetValue("ipAddress", "value", IpAddressAsString);
            ItemData.Configurations.SetValue("routerAddress", "value", RouterAddressAsString);
            ItemData.Configurations.SetValue("subNetMask", "value", SubNetMaskAsString);

            return true;
        }

        #endregion

        #region Reporting Methods

        /// <summary>
        /// Prepare the item for report format.
        /// </summary>
        /// <param name="clonedReportData">Cloned item data guid project data for reporting.</param>
        /// <returns>Ruturns false if the item is not relevant for export for e.g. its a component placeholder, otherwise true.</returns>
        public override bool PrepareReportData(IVPItemDataObject clonedReportData)
        {
            // If the cloned data does not contain the project, the item counts as relevant and
            // true is returned without preparing the configuration.
            if (clonedReportData.FindObjectDataById(OwnerProject.ItemData.DataGuid) == null)
                return true;
            return FieldbusConfiguration.PrepareReportData(clonedReportData);
        }

        #endregion

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Every subscribed observer gets the raw property name, including the shared
            // "IpAddress" name used for router changes.
            _oberserver.ForEach(o => { o.OnNext(propertyName);});
        }

        /// <summary>
        /// Subscribe an observer to the ethercat master
        /// </summary>
        /// <param name="observer"></param>
        /// <returns></returns>
        public IDisposable Subscribe(IObserver<string> observer)
        {
            // An observer is added only once; subscribing it again returns a new unsubscriber for
            // the same entry.
            if (!_oberserver.Contains(observer))
            {
                _oberserver.Add(observer);
            }
            return new VPSystemObserverUnsubscriber<string>(_oberserver, observer);
        }

        #region IVPSubnetInterface Members

        /// <summary>
        /// Name of the owner subnet interface
        /// </summary>
        public string SubnetInterfaceName
        {
            get { return "EtherCAT"; }
        }

        /// <summary>
        /// Name of the interface owner device
        /// </summary>
        public string OwnerDeviceName
        {
            get { return InterfaceOwnerDevice.Name; }
        }
        /// <summary>
        /// Device that owns the ethercat master
        /// </summary>
        public IVPDevice InterfaceOwnerDevice
        {
            get
            {
                // The interface owner is two levels up: the owner of the CPU that holds this
                // master. The cast throws if that item is not a device.
                return (IVPDevice)ItemOwner.ItemOwner;
            }
        }

        public IVPDevice OwnerDevice => InterfaceOwnerDevice;
        #endregion

        #region IVPEthernetIpController Members
        /// <summary>
        /// Ip address of controller
        /// </summary>
        public IPAddress IpAddress { get; set; } = IPAddress.Any;
        #endregion

        #endregion

        #region Inner Type: VPEthercatMasterElementCreator

        class VPEthercatMasterElementCreator : VPElementFactoryCreator
        {
            #region Override Properties

            public override string CreatorGroup
            {
                get { return "ETHERCAT"; }
            }

            #endregion


            #region Override Methods

            public override VPElement Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {

                if (data == null)
                    return null;

                // Only data with all four markers creates the master; anything else returns null
                // so the factory can try other creators.
                if (data.ItemClass.Value == "element"
                    && data.ItemBaseType.Value == "cpElement"
                    && data.ItemCategory.Value == "masterElement"
                    && data.ItemGroup.Value == "EtherCAT")
                {
                    return new VPEthercatMasterElement(owner, data, ownerProject);
                }

                return null;
            }
            #endregion
        }

        #endregion
    }
}
