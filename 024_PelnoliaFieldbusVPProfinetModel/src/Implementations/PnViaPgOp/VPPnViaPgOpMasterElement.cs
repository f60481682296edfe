/*
 * Models a PROFINET-via-PG/OP Ethernet interface element: it holds the interface's IP settings,
 * subnet identity, connection flags and the HMI devices connected to it. Load reads these values
 * from the item's configuration and definition store. Init runs base initialization, then Load,
 * may rebuild the subnet, and reconnects HMI devices by matching stored GUIDs. Exchange writes
 * everything back and pairs each connected device with a GUID. Changes to the address, mask or
 * device list mark the item as changed, and address changes also flag the CPU's system data block
 * 2002 and the owner's HMI project for recompilation. A nested creator, registered through
 * RegisterCreator, builds instances from matching item data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.Base.Subnet;
using Pelnolia.Fieldbus.VPProfinet.Languages;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Events;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.PnViaPgOp
{
    /// <summary>
    /// Bus master element class
    /// </summary>
    public class VPPnViaPgOpMasterElement : VPProfinetMasterElement, IVPElementCpEthernet, IVPPnViaPgOpMasterElement
    {
        #region - - - - - - Private Fields - - - - - -

        /// <summary>
        /// Backing list for ConnectedDevices. The constructor subscribes to its CollectionChanged
        /// event, and the ConnectedDevices setter moves that subscription to each replacement list.
        /// </summary>
        private ObservableCollection<IVPDevice> ConnectedDevicesIntern { get; set; } = new ObservableCollection<IVPDevice>();

        /// <summary>
        /// Backing fields for IpAddress and SubnetMask. They stay null until Load or a setter
        /// assigns a value.
        /// </summary>
        private IPAddress _ipAddressCp;
        private IPAddress _subNetMaskCp;

        /// <summary>
        /// Configuration keys shared by Load and Exchange, so both must use the same names.
        /// </summary>
        private string IsDhcpActiveConfigurationName = "isDhcpActive";
        private string DhcpClientIdConfigurationName = "dhcpClientId";

        #endregion

        #region - - - - - - Events - - - - - -
        /// <summary>
        /// IP address changed event
        /// </summary>
        public event VPIPChangedDelegate IPChanged;
        #endregion

        #region - - - - - - Ctor - - - - - -

        /// <summary>
        /// Constructor of VPPnViaPgOpMasterElement
        /// </summary>
        /// <param name="owner">Owner of the object</param>
        /// <param name="data">Data element</param>
        /// <param name="ownerProject">project owner</param>
        public VPPnViaPgOpMasterElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // Set before Load runs. With IsOnBoard true, Load reads the interface designation and
            // subslot from this element's own definitions instead of from the owner's
            // configuration.
            IsOnBoard = true;
            // Any add, remove or replace in the device list then marks the item as changed (see
            // ConnectedDevicesCollectionChanged).
            ConnectedDevicesIntern.CollectionChanged += ConnectedDevicesCollectionChanged;
        }

        #endregion

        #region - - - - - - Static Methods  - - - - - -

        /// <summary>
        /// Registration method for this type
        /// </summary>
        /// <returns>Returns true if an instance of the VPProfinetMasterElementCreator could be registered into the VPElementFactory, otherwise false.</returns>
        public static bool RegisterCreator()
        {
            // Once the nested creator is in the factory, the factory can build this type from
            // matching item data.
            return VPElementFactory.Instance.RegisterCreator(new VPProfinetMasterElementCreator());
        }

        #endregion

        #region - - - - - - IVPPnViaPgOpMasterElement Members - - - - - -

        /// <summary>
        /// Number of appendable slaves
        /// </summary>
        public override int NumberOfAppendableSlaves
        {
            get
            {
                // Only devices that are not SLIO CPU or Micro CPU slaves use up the limit. For
                // example, with a limit of 8 and three devices, one of them a SLIO CPU, the result
                // is 8 - 2 = 6.
                return _numberOfAppendableSlaves - Devices.Count(d => (d is VPProfinetSlaveElementSlioCpu || d is VPProfinetSlaveElementMicroCpu) == false);
            }
        }

        /// <summary>
        /// Interface caption
        /// </summary>
        public override string InterfaceCaption
        {
            get
            {
                // With designation "X2" and tree caption "pn-io", the result is "-X2: pn-io".
                // Without a designation, the localized text for id 62400005 is used, with the
                // given fallback.
                if (!string.IsNullOrEmpty(InterfaceDesignation))
                {
                    return "-" + InterfaceDesignation + ": " + TreeCaption;
                }
                return VPProfinetLanguageManager.Instance.GetText(62400005, "@Profinet Via PgOp Ethernet");
            }
            // The caption is always derived, so assignments are ignored.
            set
            {
                //Do nothing
            }
        }

        /// <summary>
        /// Name of the profinet subnet Connection
        /// </summary>
        public override string NameOfBussystem
        {
            // Falls back to "@pn-io" when no PROFINET configuration exists.
            get { return ProfinetConfiguration == null ? "@pn-io" : ProfinetConfiguration.NameOfBussystem; }
            set
            {
                // Without a configuration, the setter neither stores the value nor raises
                // notifications.
                if (ProfinetConfiguration != null)
                {
                    ProfinetConfiguration.NameOfBussystem = value;
                    OnPropertyChanged("NameOfBussystem");
                    //Update treecaption
                    OnPropertyChanged("TreeCaption");
                    ItemUI.ItemTree.TreeCaption = NameOfBussystem;
                }
            }
        }


        /// <inheritdoc />
        public override string TreeCaption
        {
            get { return NameOfBussystem; }
        }

        /// <inheritdoc />
        public override IPAddress SubnetMask
        {
            get { return _subNetMaskCp; }
            set
            {
                var oldValue = _subNetMaskCp;
                // new IPAddress(0) is 0.0.0.0. Such a value is dropped silently and the previous
                // mask is kept.
                if (Equals(value, new IPAddress(0)))
                {
                    return; // Only valid IP addresses
                }
                _subNetMaskCp = value;
                // The notification is raised even when the value did not change. Change tracking
                // below only runs on a real change.
                OnPropertyChanged("SubnetMask");

                if (Equals(oldValue, _subNetMaskCp))
                {
                    return;
                }
                // Marks the item as changed, then flags SDB 2002 and the HMI project for
                // recompilation.
                this.SetObjectAsChanged();
                SetCompileRequired();
            }
        }

        /// <inheritdoc />
        public override IPAddress IpAddress
        {
            get { return _ipAddressCp; }
            set
            {
                var oldValue = _ipAddressCp;
                if (Equals(value, new IPAddress(0)))
                {
                    return; // Only valid IP addresses
                }
                _ipAddressCp = value;
                OnPropertyChanged("IpAddress");
                OnPropertyChanged("IpAddressAsString");
                OnPropertyChanged("AddressInfo");
                // When the value is unchanged, only the notifications above are raised.
                if (Equals(oldValue, _ipAddressCp))
                {
                    return;
                }

                // Listeners and observers hear about the new address before the item is marked
                // changed and flagged for compilation.
                OnIpChanged(oldValue, _ipAddressCp);
                this.SetObjectAsChanged();
                SetCompileRequired();
            }
        }

        /// <summary>
        /// Gets or sets the subnet mask as string.(for xml load/save only)
        /// </summary>
        public string SubnetMaskAsString
        {
            get { return SubnetMask.ToString(); }
            set
            {
                SubnetMask = IPAddress.Parse(value);
                OnPropertyChanged("SubnetMaskAsString");
            }
        }

        /// <summary>
        /// Gets or sets the use ip protocoll.(for xml load/save only)
        /// </summary>
        public bool UseIpProtocoll { get; set; }

        private bool _isActiv;

        /// <summary>
        /// Gets or sets the is activ.
        /// </summary>
        public bool IsActiv
        {
            get { return _isActiv; }
            set
            {
                var oldValue = _isActiv;
                _isActiv = value;
                // Unlike the address setters, a real change here only marks the item as changed
                // and does not request compilation.
                OnPropertyChanged("IsActiv");

                if (_isActiv == oldValue)
                {
                    return;
                }
                this.SetObjectAsChanged();
            }
        }

        private string _interfaceDesignation = string.Empty;
        /// <summary>
        /// Default limit. Load replaces it when the definition "numberOfAppendableSlaves" parses as
        /// an int.
        /// </summary>
        private int _numberOfAppendableSlaves = 8;

        /// <summary>
        /// Gets the interface name
        /// </summary>
        public override string InterfaceDesignation
        {
            get
            {
                return _interfaceDesignation;
            }
        }

        /// <summary>
        /// Gets or sets a flag that indicates whether PG/OP is only allowed on this Network
        /// </summary>
        public bool ForPgOpOnly { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates whether on this Network a PG/OP is connected
        /// </summary>
        public bool NetWithPgOp { get; set; }

        /// <summary>
        /// The index is formatted as a plain decimal, for example "connectionId_2". The
        /// connectionId_ key is stored on the HMI device and the connectedDevice_ key on this
        /// element, under the same index.
        /// </summary>
        private readonly string _connectionIdFormatString = "connectionId_{0:d}";
        private readonly string _connectionDeviceFormatString = "connectedDevice_{0:d}";

        /// <summary>
        /// Gets a collection of all intern connected devices of the ethernet element! (only Hmi devices).
        /// </summary>
        public ICollection<IVPDevice> ConnectedDevices
        {
            get
            {
                return ConnectedDevicesIntern;
            }
            set
            {
                // The old list is unsubscribed so that its later changes no longer mark this item.
                ConnectedDevicesIntern.CollectionChanged -= ConnectedDevicesCollectionChanged;
                // The items are copied into a new list, so later changes to the passed collection
                // are not tracked. Building the new list raises no CollectionChanged, so a
                // replacement alone does not mark the item as changed.
                ConnectedDevicesIntern = new ObservableCollection<IVPDevice>(value);
                ConnectedDevicesIntern.CollectionChanged += ConnectedDevicesCollectionChanged;
            }
        }
        /// <inheritdoc />
        public ICmpFieldbusMaster OwnerBusComponent
        {
            get
            {
                // Throws InvalidCastException if the owner is not a fieldbus master component.
                return (ICmpFieldbusMaster)ItemOwner;
            }
        }
        /// <summary>
        /// Mark the S7DataBlock(SDB2002) cpu and HMI device as needed to compile
        /// </summary>
        public void SetCompileRequired()
        {
            // Only when the grand-owner is not an HMI device: walks grand-owner, then first CPU
            // component, then its S7 hardware configuration, then the system data block with type
            // identifier 2002. A missing link anywhere yields null and skips the flag.
            if ((ItemOwner.ItemOwner is IVPHmiDevice) == false)
            {
                var owner = ItemOwner.ItemOwner as IVPDevice;
                var cpu = owner?.CpuComponents.FirstOrDefault();
                var s7Project = cpu?.S7HardwareConfigurationProject as VPS7HardwareConfiguration;
                var sdb = s7Project?.SystemDataBlocks.FirstOrDefault(item => item.TypeIdentifier == 2002);
                if (sdb != null)
                {
                    sdb.IsCompileRequired = true;
                }
            }
            // Runs independently of the branch above: an HMI project among the direct owner's
            // sub-items is also flagged.
            var hmi = ItemOwner.SubItems.OfType<IVPHmiProject>().FirstOrDefault();
            if (hmi != null)
            {
                hmi.IsCompileRequired = true;
            }
        }

        /// <summary>
        /// Test add item method. Only HMI devices can be added.
        /// </summary>
        /// <param name="data">Data for adding</param>
        /// <returns>true: Item would be added, false: Item would not be added</returns>
        public override bool TestAddItem(IVPItemDataObject data)
        {
            // The comparison is case-sensitive, unlike the checks in the nested creator.
            return data.ItemCategory.Value == "hmiDevice";
        }

        private void OnIpChanged(IPAddress oldValueIp, IPAddress newValueIp)
        {
            // On the first assignment the old address is null and is passed on as a null string.
            var oldValueAsString = oldValueIp != null ? oldValueIp.ToString() : null;
            IPChanged?.Invoke(this, new VPEthernetIpChangedArgs(oldValueAsString, newValueIp.ToString()));
            // Observers are told about the change after the IPChanged event has fired.
            UpdateObservers(EVPObjectAction.ChangeIpAddress);
        }
        #endregion

        #region - - - - - - Load/Init/Send/Close/Exchange - - - - - -
        /// <summary>
        /// Loading configuration and/or user settings
        /// </summary>
        public override void Load()
        {
            // Port and protocol type are only set when a communication connector is available;
            // otherwise they keep their current values.
            if (VPBindingManager.Instance.CommunicationConnector != null)
            {
                PortType = VPBindingManager.Instance.CommunicationConnector.PortTypes.FirstOrDefault(it => it.Type == EVPPortTypes.Ethernet);
                ProtocolType = EVPProtocolTypes.Tcp;
            }
            string tmpValue;

            // Each key is optional: a missing or empty value leaves the current property
            // untouched. Malformed values make the Parse calls below throw.
            tmpValue = ItemData.Configurations.GetValue("subNetName", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                // Goes through the NameOfBussystem setter, so it only takes effect when a PROFINET
                // configuration exists, and it also refreshes the tree caption.
                NameOfBussystem = tmpValue;
            }

            tmpValue = ItemData.Configurations.GetValue("ipAddressCp", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                // Goes through the IpAddress setter, so loading a different address raises
                // IPChanged, marks the item as changed and requests compilation.
                IpAddress = IPAddress.Parse(tmpValue);
            }

            tmpValue = ItemData.Configurations.GetValue("subnetMaskCp", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                SubnetMask = IPAddress.Parse(tmpValue);
            }

            tmpValue = ItemData.Configurations.GetValue("ipAddressRouter", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                IpAddressRouter = IPAddress.Parse(tmpValue);
            }

            tmpValue = ItemData.Configurations.GetValue("subNetHiWord", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                // ushort.Parse throws on values outside 0 to 65535. Init later compares both words
                // against 0x4000 and 0xBBCC.
                S7SubnetIdHiWord = ushort.Parse(tmpValue);
            }

            tmpValue = ItemData.Configurations.GetValue("subNetLoWord", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                S7SubnetIdLoWord = ushort.Parse(tmpValue);
            }

            tmpValue = ItemData.Configurations.GetValue("useIpProtocoll", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                UseIpProtocoll = bool.Parse(tmpValue);
            }

            tmpValue = ItemData.Configurations.GetValue("useRouter", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                UseRouter = bool.Parse(tmpValue);
            }

            tmpValue = ItemData.Configurations.GetValue("forPgOpOnly", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                ForPgOpOnly = bool.Parse(tmpValue);
            }

            tmpValue = ItemData.Configurations.GetValue("netWithPgOp", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                NetWithPgOp = bool.Parse(tmpValue);
            }

            // Default value of PduSize is 960
            PduSize = EVPPduSize.PduSize960;

            tmpValue = ItemData.Configurations.GetValue("pduSize", "value");
            if (!string.IsNullOrEmpty(tmpValue))
            {
                ushort intValue;
                if (ushort.TryParse(tmpValue, out intValue) && Enum.IsDefined(typeof(EVPPduSize), intValue))
                {
                    PduSize = (EVPPduSize)intValue;
                }
            }
            // TryParse leaves IsDhcpActivated untouched when the key is missing or not a valid
            // bool.
            if (bool.TryParse(ItemData.Configurations.GetValue(IsDhcpActiveConfigurationName, "value"), out var isDhcpActive))
            {
                IsDhcpActivated = isDhcpActive;
            }

            // A missing client id becomes an empty string.
            DhcpClientId = ItemData.Configurations.GetValue(DhcpClientIdConfigurationName, "value") ?? string.Empty;

            // Any nonzero definition value means the element has Ethernet.
            HasEthernet = ItemData.Definitions.GetValue<int>("hasEthernet", "value") != 0;

            // is active?
            tmpValue = ItemData.Configurations.GetValue("isActive", "value");
            // Unlike most keys above, a missing value resets the flag to false instead of keeping
            // it.
            IsActiv = !string.IsNullOrEmpty(tmpValue) && bool.Parse(tmpValue);

            // User and Password
            tmpValue = ItemData.Configurations.GetValue("user", "value");
            User = !string.IsNullOrEmpty(tmpValue)
                ? tmpValue
                : string.Empty;

            tmpValue = ItemData.Configurations.GetValue("password", "value");
            Password = !string.IsNullOrEmpty(tmpValue)
                ? tmpValue
                : string.Empty;

            // Interface name onBoard/ Add onSubModul
            if (IsOnBoard)
            {
                _interfaceDesignation = ItemData.Definitions.GetValue("interfaceDesignation", "value");
                uint tmpSlotNumber;
                if (uint.TryParse(ItemData.Definitions.GetValue("interfaceSubSlotNumber", "value"), out tmpSlotNumber))
                {
                    InterfaceSubSlotNumber = tmpSlotNumber;
                }
            }
            else
            {
                _interfaceDesignation = ItemOwner.ItemData.Configurations.GetValue("interfaceDesignation", "value");
                uint tmpSlotNumber;
                if (uint.TryParse(ItemOwner.ItemData.Configurations.GetValue("interfaceSubSlotNumber", "value"), out tmpSlotNumber))
                {
                    InterfaceSubSlotNumber = tmpSlotNumber;
                }
            }

            int slaveCount;
            if (int.TryParse(ItemData.Definitions.GetValue("numberOfAppendableSlaves", "value"), out slaveCount))
            {
                _numberOfAppendableSlaves = slaveCount;
            }

            InterfaceName = ItemData.Configurations.GetValue("interfaceName", "value");
            // Defaults to "pn-io" when no interface name is stored.
            if (string.IsNullOrEmpty(InterfaceName))
            {
                InterfaceName = "pn-io";
            }

            if (!string.IsNullOrEmpty(ItemData.Configurations.GetValue("ioCycle", "value")))
            {
                // The same key is read twice. ushort.Parse throws on values outside 0 to 65535.
                IoCycle = ushort.Parse(ItemData.Configurations.GetValue("ioCycle", "value"));
            }
        }

        /// <summary>
        /// Method which make the prepare for the function of the item. Called after all "Load" methods
        /// </summary>
        public override void Init()
        {
            // Base initialization runs first, then Load applies the stored values on top of it.
            base.Init();
            Load();
            var owner = (IVPBusComponent)ItemOwner;
            // For a stored subnet id of 0x4000/0xBBCC on an owner that is not an HMI device, the
            // existing subnet is deleted and a new Ethernet IP subnet is created for this element.
            if (S7SubnetIdHiWord == 0x4000 && S7SubnetIdLoWord == 0xBBCC && owner.BusComponentType != EVPBusComponentType.HmiDevice)
            {
                // The bus name is captured before the old subnet is deleted and is passed to the
                // new subnet's Initialize together with 0xBBCC.
                var busSystemName = NameOfBussystem;
                VPSubnetToolbox.SubnetFactoryManagerInstance.DeleteSubnet(ProfinetConfiguration.Subnet);
                ProfinetConfiguration.Subnet = VPSubnetToolbox.SubnetFactoryManagerInstance.CreateEthernetIpSubnet(this);
                ProfinetConfiguration.Subnet.Initialize(0xBBCC, busSystemName);
            }
            int count;
            // A missing or non-numeric count means no connected devices are restored.
            if (!int.TryParse(ItemData.Configurations.GetValue("countConnectedDevices", "value"), out count))
            {
                return;
            }

            for (var countVar = 0; countVar < count; countVar++)
            {
                var configData = ItemData.Configurations.GetValue(string.Format(_connectionDeviceFormatString, countVar), "value");

                // An empty entry stops the whole restore. Devices matched for earlier indexes stay
                // in the list.
                if (string.IsNullOrEmpty(configData))
                {
                    //data is corrupt
                    return;
                }
                // For index i, every project device is searched for a connectionId_i value whose
                // GUID equals this element's connectedDevice_i value, mirroring the pairing that
                // Exchange writes. Guid.Parse throws on malformed text.
                foreach (var device in OwnerProject?.Devices.Select(device => new { device, testGuid = device.ItemData.Configurations.GetValue(string.Format(_connectionIdFormatString, countVar), "value") })
                                               .Where(b => !string.IsNullOrEmpty(b.testGuid))
                                               .Where(b => Guid.Parse(configData).CompareTo(Guid.Parse(b.testGuid)) == 0)
                                               .Select(b => b.device as IVPHmiDevice))
                {
                    // Each add raises CollectionChanged, which marks the item as changed. A match
                    // that is not an HMI device is added as null.
                    ConnectedDevices.Add(device);
                    // The HMI's PLC connection is pointed at this element's grand-owner as a CPU
                    // device, or null if the grand-owner is not one.
                    device?.HmiPlcConnection.SetConnectedDeviceFromDataBase(ItemOwner.ItemOwner as IVPCpuDevice);
                }
            }
        }

        /// <summary>
        /// Send message to the device
        /// </summary>
        /// <param name="messageId">the message id, determinate what has to be send to the device</param>
        public override void SendMessageToAllSubItems(uint messageId)
        {
            switch (messageId)
            {
                // Message 7 deletes the fieldbus subnet here and is not forwarded to the base
                // class.
                case 7:
                    VPSubnetToolbox.SubnetFactoryManagerInstance.DeleteSubnet(FieldbusConfiguration.Subnet);
                    break;
                default:
                    {
                        base.SendMessageToAllSubItems(messageId);
                        break;
                    }
            }
        }

        /// <summary>
        /// Closing procedure. Cancel all opened connections etc.
        /// </summary>
        public override void Close()
        {
            // The subnet is deleted before the base closing procedure runs.
            VPSubnetToolbox.SubnetFactoryManagerInstance.DeleteSubnet(FieldbusConfiguration.Subnet);
            base.Close();
        }

        /// <summary>
        /// Saving method, saving all necessary configuration and user settings.
        /// </summary>
        /// <returns>True if saving was successful, false otherwise</returns>
        public override bool Exchange()
        {
            // The base values are written first. Its result is ignored, and this method always
            // returns true.
            base.Exchange();
            ItemData.Configurations.SetValue("subNetName", "value", NameOfBussystem);
            ItemData.Configurations.SetValue("ipAddressCp", "value", IpAddress.ToString());
            ItemData.Configurations.SetValue("subnetMaskCp", "value", SubnetMask.ToString());
            ItemData.Configurations.SetValue("ipAddressRouter", "value", IpAddressRouter.ToString());
            ItemData.Configurations.SetValue(IsDhcpActiveConfigurationName, "value", IsDhcpActivated.ToString());
            ItemData.Configurations.SetValue(DhcpClientIdConfigurationName, "value", DhcpClientId);
            ItemData.Configurations.SetValue("subNetHiWord", "value", S7SubnetIdHiWord);
            ItemData.Configurations.SetValue("subNetLoWord", "value", S7SubnetIdLoWord);
            ItemData.Configurations.SetValue("useIpProtocoll", "value", UseIpProtocoll);
            ItemData.Configurations.SetValue("useRouter", "value", UseRouter);
            ItemData.Configurations.SetValue("forPgOpOnly", "value", ForPgOpOnly);
            ItemData.Configurations.SetValue("netWithPgOp", "value", NetWithPgOp);
            ItemData.Configurations.SetValue("pduSize", "value", PduSize);
            ItemData.Configurations.SetValue("isActive", "value", IsActiv);
            ItemData.Configurations.SetValue("user", "value", User);
            ItemData.Configurations.SetValue("password", "value", Password);
            var count = 0;

            // Written with the invariant culture so that Init's int.TryParse reads it back
            // reliably.
            ItemData.Configurations.SetValue("countConnectedDevices", "value", ConnectedDevices.Count.ToString(CultureInfo.InvariantCulture));
            foreach (var device in ConnectedDevices)
            {
                // Reuses the device's GUID under its index key, or creates and stores a new one.
                // For example, the second device (index 1) without an id gets a new GUID in its
                // connectionId_1, and this element stores the same GUID as connectedDevice_1.
                // Because the key depends on list position, reordering the list changes which key
                // a device uses.
                var configData = device.ItemData.Configurations.GetValue(string.Format(_connectionIdFormatString, count), "value");
                if (string.IsNullOrEmpty(configData))
                {
                    configData = Guid.NewGuid().ToString();
                    device.ItemData.Configurations.SetValue(string.Format(_connectionIdFormatString, count), "value", configData);
                }
                ItemData.Configurations.SetValue(string.Format(_connectionDeviceFormatString, count), "value", configData);
                count++;
            }

            return true;
        }

        private void ConnectedDevicesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the device list sets the item data status to Changed and marks the
            // object as changed.
            ItemData.Status = EVPItemStatus.Changed;
            this.SetObjectAsChanged();
        }
        #endregion

        #region - - - - - - Creator - - - - - -

        /// <summary>
        /// Factory creator for the PROFINET via PG/OP master element
        /// </summary>
        private sealed class VPProfinetMasterElementCreator : VPElementFactoryCreator
        {
            /// <summary>
            /// Creates the element if the data describes a PROFINET via PG/OP master element
            /// </summary>
            /// <param name="ownerDevice">Owner of the element</param>
            /// <param name="data">Data element</param>
            /// <param name="ownerProject">project owner</param>
            /// <returns>The created element or null</returns>
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                // Null data is not handled by this creator.
                if (data == null)
                {
                    return null;
                }

                // Checks are case-insensitive because both sides are upper-cased. Only item class
                // "element" with base type "cpElement" qualifies.
                var isCpElement = data.ItemClass.Value.ToUpper() == "element".ToUpper()
                                  && data.ItemBaseType.Value.ToUpper() == "cpElement".ToUpper();
                if (!isCpElement)
                {
                    return null;
                }

                var category = data.ItemCategory.Value.ToUpper();
                // Both master and virtual master categories qualify, but only in group
                // "PROFINETPGOP". Any other data yields null.
                var isMaster = category == "masterElement".ToUpper() || category == "virtualMasterElement".ToUpper();
                if (isMaster && data.ItemGroup.Value.ToUpper() == "PROFINETPGOP")
                {
                    return new VPPnViaPgOpMasterElement(ownerDevice, data, ownerProject);
                }

                return null;
            }
        }

        #endregion
    }
}
