/*
 * Models a PROFINET IO controller interface that sits in the project's device tree and holds the
 * settings for its subnet. RegisterCreator registers factory creators for this element and its
 * related device, module, port, drive and system data block types. The nested creator builds an
 * instance only from item data whose class, base type, category and group match. Each instance
 * owns a VPProfinetConfiguration that holds its slave stations and subnet. Many properties
 * delegate to that configuration and fall back to local fields or fixed values when it is null.
 * Init sets defaults and then calls Load, which replaces them with stored item data, and Exchange
 * writes the same keys back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Pelnolia.Fieldbus.Base;
using Pelnolia.Fieldbus.Base.Contracts.Controller;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.Base.Subnet;
using Pelnolia.Fieldbus.Base.Subnet.Ethernet;
using Pelnolia.Fieldbus.VPGsdmlParser;
using Pelnolia.Fieldbus.VPProfinet.Languages;
using Pelnolia.Fieldbus.VPProfinet.Model.IDevice;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.Drives;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.PnViaPgOp;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockCreators;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockComparers;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockParsers;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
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
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.EventArguments;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Observer;
using Pelnolia.VPSystem.VPTypes.Validation;
using System.Collections;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
  // @cond ignore

  /// <summary>
  ///   Implementation of a PROFINET master device
  /// </summary>
  public class VPProfinetMasterElement : VPElementCp, IVPProfinetMasterElement, IVPTreeItemExtension, IVPTreeItemSingleExtension
  {
    #region Construction

    /// <summary>
    /// Registers creators for the dependent element types, four system data block creators and four
    /// parsers, and two comparers. It also installs the PROFINET block manager. It returns whatever
    /// the element factory reports for registering this element's own creator.
    /// </summary>
    public static bool RegisterCreator()
    {
      VPPnViaPgOpMasterElement.RegisterCreator();
      VPProfinetGsdmlDevice.RegisterCreator();
      VPProfinetGsdmlComponent.RegisterCreator();
      VPProfinetSlioCoupler.RegisterCreator();
      VPProfinetIdeviceComponent.RegisterCreator();
      VPComponentCpPnPgOp.RegisterCreator();
      VPProfinetSlioModule.RegisterCreator();
      VPProfinetGsdmlModule.RegisterCreator();
      VPProfinetIdeviceElementIo.RegisterCreator();
      VPProfinetGsdmlElementIo.RegisterCreator();
      VPProfinetIdeviceSlaveElement.RegisterCreator();
      VPProfinetSlaveElement.RegisterCreator();
      VPProfinetControllerSlaveElement.RegisterCreator();
      VPProfinetPortElement.RegisterCreator();
      VPProfinetDriveDevice.RegisterCreator();
      VPProfinetDriveOptionModule.RegisterCreator();
      VPProfinetDriveTelegram.RegisterCreator();
      VPSwitchProfinetIdeviceOperationModeElement.RegisterCreator();

      VPCreatorFactory.RegisterCreator(VPCreatorSdb2002.Instance);
      VPCreatorFactory.RegisterCreator(VPCreatorSdb2003.Instance);
      VPCreatorFactory.RegisterCreator(VPCreatorSdb2004.Instance);
      VPCreatorFactory.RegisterCreator(VPCreatorSdb2005.Instance);

      VPParserFactory.RegisterParser(VPParserSdb2002.Instance);
      VPParserFactory.RegisterParser(VPParserSdb2003.Instance);
      VPParserFactory.RegisterParser(VPParserSdb2004.Instance);
      VPParserFactory.RegisterParser(VPParserSdb2005.Instance);
				
      VPComparerFactory.RegisterComparer(VPComparerSdb2002.Instance);
      VPComparerFactory.RegisterComparer(VPComparerSdb2003.Instance);

      // A static assignment, so calling this method again installs the same singleton again.
      VPSdbManager.ProfinetSdbManager = VPProfinetSdbManager.Instance;

			return VPElementFactory.Instance.RegisterCreator(new VPProfinetMasterElementCreator());
    }

    #region Private members

    /// <summary>
    /// Observers that SignalSubscribers notifies. Subscribe adds to this list and skips duplicates,
    /// and OnDispose empties it.
    /// </summary>
    private readonly List<IObserver<Tuple<object, EVPObjectAction, EventArgs>>> _registeredObserver = new List<IObserver<Tuple<object, EVPObjectAction, EventArgs>>>();

    /// <summary>
    /// Can be null. The FieldbusConfiguration setter stores null for any value that is not a
    /// VPProfinetConfiguration, and the parameterless constructor never sets it, which is why most
    /// members check it before use.
    /// </summary>
    internal VPProfinetConfiguration ProfinetConfiguration { get; set; }

    #endregion // Private members

    /// <summary>
    /// The owner, item data and project are passed to the base element. The configuration created
    /// here receives this element as its owner.
    /// </summary>
    protected VPProfinetMasterElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
    {
      // Created before anything reads it, so the delegating properties resolve against this
      // element's configuration instead of their local fallbacks.
      ProfinetConfiguration = new VPProfinetConfiguration(this);

      ItemUI = new VPItemUI(this)
      {
        IsItemTree           = true,
        ImageSource          = "/Pelnolia.Icons;component/Basic/PnConfiguration_16.png",
        ExpandedImageSource  = "/Pelnolia.Icons;component/Basic/PnConfiguration_16.png",
      };
      // Replaces the initializer's value: virtual masters, whose category is
      // "virtualMasterElement", are kept out of the item tree.
      ItemUI.IsItemTree      = !IsVirtual;

      SlotNumber             = 2; // PROFINET CPU AND SLIO 2. 0 and 1 are occupied by MCPM (0) and DPM (1)
      PduSize                = EVPPduSize.PduSize960;
      // Balanced by UnregisterCommands in OnDispose.
      VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this);
    }

    // Constructor for VBE
    internal VPProfinetMasterElement() : base(null, null, null)
    {
      // This constructor creates no configuration, UI or command registration. The null fallbacks
      // apply afterwards, for example NameOfBussystem returns "@pn-io" and both subnet id words
      // return -1.
      SlotNumber         = 2;
      PduSize            = EVPPduSize.PduSize960;
    }

    #endregion

    protected override void OnDispose()
    {
      // Undoes the command registration from the main constructor before the observer list is
      // emptied and base disposal runs.
      VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);
      _registeredObserver.Clear();
      base.OnDispose();
    }

    /// <summary>
    /// The order matters. Defaults are set first, Load may overwrite the network settings, and the
    /// order-number and virtual-Ethernet rules run last so they see the loaded state.
    /// </summary>
    public override void Init()
    {
      base.Init();

      // Default values if no database data read
      NetworkId          = 100;
      // Stored in a local field, but the getter returns this value only when neither a positive
      // configuration address nor on-board values exist.
      DiagnosticAddress  = 2044;
      InterfaceName      = "pn-io";
      IpAddress          = IPAddress.Parse("192.168.0.1");
      RouterAddress      = IPAddress.Parse("192.168.0.1");
      SubnetMask         = IPAddress.Parse("255.255.255.0");
      IoCycle            = 1000;
      // The list of allowed cycles starts with one entry, equal to the default IoCycle.
      IoCycles           = new List<ushort>(new ushort[] { 1000 });
      SupportedMultiFramePhases = true;

      // Load keeps these defaults when the item data has no configuration entries or no ipAddress
      // value.
      Load();

      // The flag controls whether the componentStatus command can run; see CanExecuteCommand.
      HasDiagnosticInformation = !IsVirtuellCpElement;

      if (ItemOwner is IVPComponent component) //NOTE: TIA-23322
      {
        // we need to check the module order information, due to the fact that the db681 file does not contain all
        // known orderNumbers.
        // 
        // see XML pelnolia_def_mod.iso.m2.cpu_id.proc.xml
        //
        if (component.ModulOrderInfo == "315-4PN33" || component.ModulOrderInfo == "315-4PN12" || component.ModulOrderInfo == "317-4PN12")
        {
          // Only components whose order info exactly matches one of the three strings above lose
          // multi-frame phase support. All others keep the true value assigned a few lines
          // earlier.
          SupportedMultiFramePhases = false;
        }
      }

      // HasEthernet is set by Load from the virtual element's hasEthernet definition. The rename
      // goes through NameOfBussystem into the configuration.
      if (IsVirtual && HasEthernet && (ProfinetConfiguration != null))
      {
        // see MASI-20326
        //
        NameOfBussystem = "Ethernet";
      }
    }

    /// <summary>
    /// Factory creator in the "PROFINET" group. It returns null for every item data object it does
    /// not build.
    /// </summary>
    private sealed class VPProfinetMasterElementCreator : VPElementFactoryCreator
    {
      public override String CreatorGroup
      {
        get { return "PROFINET"; }
      }

      public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
      {
        if (data == null)
          return null;

        // All comparisons upper-case both sides, so "CPELEMENT" and "cpElement" match.
        if (data.ItemClass.Value.ToUpper() != "element".ToUpper() || data.ItemBaseType.Value.ToUpper() != "cpElement".ToUpper())
          return null;

        // Both physical and virtual master categories produce this same class. IsVirtual tells
        // them apart later.
        if (data.ItemCategory.Value.ToUpper() != "masterElement".ToUpper() && data.ItemCategory.Value.ToUpper() != "virtualMasterElement".ToUpper())
          return null;

        // CreatorGroup is already upper case, so a group value of "Profinet" passes this check.
        if (data.ItemGroup.Value.ToUpper() != CreatorGroup)
          return null;

        return new VPProfinetMasterElement(ownerDevice, data, ownerProject);
      }
    }

    /// <summary>
    /// Switches synchronous mode on and replaces any existing simple IRT configuration with a new,
    /// empty one.
    /// </summary>
    public void ActivateSimpleIrt()
    {
      IsOb61SynchronModeActive = true;
      SimpleIrtConfiguration   = new VPProfinetSimpleIrtConfiguration();
    }

    public override void SendMessageToAllSubItems(UInt32 messageId)
    {
      // This message id is consumed here and deletes the subnet. Sub items never receive it, and
      // every other id goes to the base implementation.
      if (7u == messageId)
      {
        // MASI-7848
        // Workaround für SubnetEthernet. In den Subnet Settings muss noch ein Zähler hochgezählt werden
        VPSubnetToolbox.SubnetFactoryManagerInstance.DeleteSubnet(FieldbusConfiguration.Subnet);
        return;
      }

      base.SendMessageToAllSubItems(messageId);
    }
    
    public override void Close()
    {
      // MASI-7848
      // Workaround für SubnetEthernet. In den Subnet Settings muss noch ein Zähler hochgezählt werden
      VPSubnetToolbox.SubnetFactoryManagerInstance.DeleteSubnet(FieldbusConfiguration.Subnet);
      
      // The base close runs only after the subnet deletion above.
      base.Close();
    }

    #region Description of device

    #region Properties

    public bool IsOb61SynchronModeActive { get; set; }

    /// <summary>
    /// Simpel Irt configurations
    /// </summary>
    public IVPProfinetSimpleIrtConfiguration SimpleIrtConfiguration { get; set; }

    /// <summary>
    /// Precedence: a configuration address greater than zero wins, then the on-board
    /// VBusInputAdress, then the local field. For example, a configuration address of 0 with
    /// on-board values present returns the on-board value. Both sources are cast down to ushort.
    /// </summary>
    public ushort DiagnosticAddress
    {
      get
      {
        if (FieldbusConfiguration != null && FieldbusConfiguration.DiagnosticAddress > 0)
          return (ushort) FieldbusConfiguration. DiagnosticAddress;

        if (OnBoardValues != null)
          return (ushort) OnBoardValues.VBusInputAdress;

        return _diagnosticAddress;
      }
      set
      {
        _diagnosticAddress = value;
        UpdateObservers(EVPObjectAction.NotifyModified);
      }
    }

    private ushort _diagnosticAddress;

    /// <summary>
    /// The getter exposes the concrete configuration through the interface. The setter keeps the
    /// value only if it is a VPProfinetConfiguration.
    /// </summary>
    public IVPFieldbusConfiguration FieldbusConfiguration
    {
      get { return ProfinetConfiguration; }
      set { ProfinetConfiguration = value as VPProfinetConfiguration; }
    }

    /// <summary>
    /// Load sets this to true for every element with item data. For virtual elements it then
    /// replaces the value with the hasEthernet definition.
    /// </summary>
    public virtual bool HasEthernet { get; protected set; }

    /// <summary>
    /// Caption for the interface
    /// </summary>
    public virtual String InterfaceCaption
    {
      get
      {
        // With no interface designation, the caption is the plain interface name. Otherwise it is
        // composed from the designation and TreeCaption: designation "X2" with tree caption
        // "PN-IO" gives "-X2: PN-IO".
        if (String.IsNullOrEmpty(OnBoardValues.InterfaceDesignation))
          return InterfaceName;

        return "-" + OnBoardValues.InterfaceDesignation + ": " + TreeCaption;
      }
      // Assigned values are discarded; the caption is always computed.
      set
      {
      }
    }

    public VPOnlineManagerPortType PortType { get; set; }

    public EVPProtocolTypes ProtocolType { get; set; }

    private string _interfaceName;

    /// <summary>
    /// Sub network interface name
    /// </summary>
    public string InterfaceName
    {
      get { return _interfaceName; }
      set
      {
        // Assigning the current value does nothing. Any other value notifies observers, with
        // string.Empty sent as the old value rather than the previous name.
        if (_interfaceName == value)
          return;

        _interfaceName = value;

        SignalSubscribers("InterfaceName", value, string.Empty);
      }
    }

    public string AddressInfo
    {
      // Text form of IpAddress for display.
      get { return IpAddress.ToString(); }
    }

    #endregion Properties

    #region IVPSubnetInterface members

    public string SubnetInterfaceName
    {
      get { return InterfaceName; }
    }

    public IVPDevice InterfaceOwnerDevice
    {
      // Takes the owner of this element's owner and uses an explicit cast, which throws
      // InvalidCastException if that object is not an IVPDevice.
      get { return (IVPDevice)ItemOwner.ItemOwner; }
    }

    public IVPDevice OwnerDevice => InterfaceOwnerDevice;

    #endregion // IVPSubnetInterface members

    #region IVPEthernetIpControllerInterface Member

    // Not appropriate
    IPAddress IVPDeviceEthernetInterface.IpAddress
    {
      // Explicit implementation over the same IpAddress as the public property. Unlike a direct
      // assignment to the public property, setting through this interface raises property-changed
      // and notifies observers.
      get { return IpAddress; }
      set
      {
        IpAddress = value;

        OnPropertyChanged("IpAddress");
        UpdateObservers(EVPObjectAction.NotifyModified);
      }
    }

    /// <summary>
    ///   For a PN M/F-system, this flag is always true.
    ///   For the other flavors this flag is determined through the catalog.
    /// </summary>
    public bool SupportedMultiFramePhases { get; set; }
    #endregion IVPEthernetIpControllerInterface Member

    #region IVPProfinetPnController Members

    /// <summary>
    /// Read from the "ioCycle" configuration entry by Load and written back by Exchange.
    /// </summary>
    public ushort IoCycle { get; set; }

    public List<UInt16> IoCycles { get; set; }

    public IVPEthernetIpSubnet ConnectedIpSubnet
    {
      get { return ProfinetConfiguration.ConnectedIpSubnet; }
    }

    private ushort _networkId;

    public ushort NetworkId
    {
      // With a configuration, the subnet's NumberOfBussystem is returned, cast to ushort. The
      // stored field, such as the 100 set in Init, is used only when there is no configuration.
      get
      {
        if (FieldbusConfiguration != null)
          return (ushort)FieldbusConfiguration.Subnet.NumberOfBussystem;

        return _networkId;
      }
      set
      {
        _networkId = value;
      }
    }

    private List<IVPPnDevice> _devices;

    /// <summary>
    /// List of all slaves connected to the controller
    /// </summary>
    public List<IVPPnDevice> Devices
    {
      // Builds a new list on each read from the configuration's slave stations, keeping only
      // IVPPnDevice entries. Changes to the returned list do not reach the configuration, and the
      // setter's value is visible only without a configuration.
      get
      {
        if (ProfinetConfiguration == null)
          return _devices;

        return ProfinetConfiguration.SlaveStations.OfType<IVPPnDevice>().ToList();
      }
      set
      {
        _devices = value;
      }
    }

    #endregion // IVPProfinetPnController Members

    #region IVPEthernetIpControllerInterface Member
    /// <summary>
    /// Get and set ip address for controller
    /// </summary>
    public virtual IPAddress IpAddress { get; set; }

    /// <summary>
    /// Get and set ip address for controller as string
    /// </summary>
    public String IpAddressAsString
    {
      get { return IpAddress.ToString(); }
      // IPAddress.Parse throws FormatException for text that is not a valid address, and IpAddress
      // stays unchanged.
      set { IpAddress = IPAddress.Parse(value); }
    }

    /// <summary>
    /// Get and set ip address for controller
    /// </summary>
    public virtual IPAddress SubnetMask { get; set; }

    public bool IsIpAddressChangeable
    {
      // Addresses are editable only while DHCP is off.
      get { return !IsDhcpActivated; }
    }

    /// <summary>
    /// True if DHCP is activated.
    /// </summary>
    public bool IsDhcpActivated { get; set; }

    /// <summary>
    /// The DHCP-Client-Id is used by the DHCP-Client device to identify himself in the DHCP request.
    /// Because there could be more the one DHCP-Client-Ids the user can choose one.
    /// </summary>
    public string DhcpClientId { get; set; }

    #endregion // IVPEthernetIpControllerInterface Member

    public byte SlotNumber { get; set; }

    #region IVPEthernetIpInterface Member
    
    public bool UseRouter { get; set; }
    
    #endregion // IVPEthernetIpInterface Member

    #region IVPDeviceEthernetInterface Members

    // Not appropriate
    IPAddress IVPEthernetIpInterface.IpAddress
    {
      // Same behavior as the other explicit IpAddress: it assigns the shared property, then raises
      // property-changed and notifies observers.
      get { return IpAddress; }
      set
      {
        IpAddress = value;

        OnPropertyChanged("IpAddress");
        UpdateObservers(EVPObjectAction.NotifyModified);
      }
    }

    #endregion // IVPDeviceEthernetInterface Members

    #region IVPDeviceCommunicationInterface

    // Not appropriate
    public IPAddress IpAddressRouter
    {
      // Another name for RouterAddress; both read and write the same value.
      get { return RouterAddress; }
      set { RouterAddress = value; }
    }

    //Member of IVPDeviceCommunicationInterface
    public String User { get; set; }

    //Member of IVPDeviceCommunicationInterface
    public String Password { get; set; }

    public EVPPduSize PduSize { get; set; }

    public IEnumerable<EVPPduSize> AllowedPduSizes
    {
      // Computed on each read by the ValidPduSizes extension for this element.
      get { return this.ValidPduSizes(); }
    }

    public string FtpRootPath { get; set; }

    #endregion // IVPDeviceCommunicationInterface

    #region IVPS7NetworkPropertiesHolder implementation

    public virtual string NameOfBussystem
    {
      // Delegates to the configuration. Without one, reads return "@pn-io" and writes are dropped.
      get
      {
        if (ProfinetConfiguration == null)
          return "@pn-io";

        return ProfinetConfiguration.NameOfBussystem;
      }
      set
      {
        if (ProfinetConfiguration != null)
          ProfinetConfiguration.NameOfBussystem = value;
      }
    }

    public int NumberOfBussystem
    {
      get
      {
        // Without a configuration, the bus system number reads as 0 and writes are ignored.
        return ProfinetConfiguration?.NumberOfBussystem ?? 0;
      }
      set
      {
        if (ProfinetConfiguration != null)
          ProfinetConfiguration.NumberOfBussystem = value;
      }
    }

    public int S7SubnetIdHiWord
    {
      get
      {
        // -1 marks a missing configuration for both subnet id words; writes are ignored in that
        // case.
        return ProfinetConfiguration != null ? ProfinetConfiguration.S7SubnetIdHiWord : -1;
      }
      set
      {
        if (ProfinetConfiguration != null)
          ProfinetConfiguration.S7SubnetIdHiWord = value;
      }
    }

    public int S7SubnetIdLoWord
    {
      get
      {
        return ProfinetConfiguration != null ? ProfinetConfiguration.S7SubnetIdLoWord : -1;
      }
      set
      {
        if (ProfinetConfiguration != null)
          ProfinetConfiguration.S7SubnetIdLoWord = value;
      }
    }

    #endregion IVPS7NetworkPropertiesHolder implementation

    #region Tree elements

    public virtual string TreeCaption
    {
      get
      {
        // The tree shows the bus system name, or the object's ToString result when there is no
        // configuration.
        if (ProfinetConfiguration != null)
          return ProfinetConfiguration.NameOfBussystem;

        return this.ToString();
      }
    }

    /// <summary>
    /// Yields items in this order: tree-placed commands of the UI owner first, then the visible
    /// tree nodes of the slave devices.
    /// </summary>
    IEnumerable<Object> IVPTreeItemExtension.TreeItems
    {
      get
      {
        // execute commands
        if (ItemUI.ItemUIOwner is IVPCommandExecuter executeCommandProvider)
        {
          foreach (IVPCommand command in executeCommandProvider.Commands)
            if (command.UiPlacement.IsTree)
              yield return command;
        }

        if (ProfinetConfiguration != null)
        {
          foreach (VPDevice slave in ProfinetConfiguration.Slaves)
          {
            // The station that owns this interface can be listed among the slaves. It is skipped
            // so the station does not appear under its own controller.
            if (slave == InterfaceOwnerDevice)
              continue;

            IVPItemUIOwner slaveUiOwner = slave;
            // A slave appears only when it has UI, is flagged as a tree item and its tree node is
            // visible.
            if (slaveUiOwner?.ItemUI != null && slaveUiOwner.ItemUI.IsItemTree && slaveUiOwner.ItemUI.ItemTree.IsVisible)
              yield return slaveUiOwner.ItemUI.ItemTree;
          }
        }
      }
    }

    /// <summary>
    /// Unlike TreeItems, this yields the slave devices themselves, applies no visibility check and
    /// does not skip the owner device.
    /// </summary>
    IEnumerable<VPObject> IVPTreeItemExtension.TreeBusinessItems
    {
      get
      {
        if (ProfinetConfiguration != null)
        {
          foreach (VPDevice slave in ProfinetConfiguration.Slaves)
          {
            IVPItemUIOwner slaveUiOwner = slave;
            if (slaveUiOwner?.ItemUI != null && slaveUiOwner.ItemUI.IsItemTree)
              yield return slave;
          }
        }
      }
    }

    /// <summary>
    /// Yields the slaves' tree nodes with no command entries, no visibility filter and no owner
    /// skip.
    /// </summary>
    IEnumerable<object> IVPTreeItemSingleExtension.TreeItemsSingle
    {
      get
      {
        if (ProfinetConfiguration != null)
        {
          foreach (IVPItemUIOwner slave in ProfinetConfiguration.Slaves)
          {
            if (slave?.ItemUI != null && slave.ItemUI.IsItemTree)
              yield return slave.ItemUI.ItemTree;
          }
        }
      }
    }

    #endregion // Tree elements

    /// <summary>
    /// Number of Devices which could be added to the controller
    /// </summary>
    public virtual int NumberOfAppendableSlaves
    {
      get
      {
        // The count is the CPU's MaxPnIoDevices minus the connected devices, where SLIO-CPU and
        // micro-CPU slave elements do not count. Example: a maximum of 128 and three devices, one
        // of them a SLIO-CPU slave, gives 126. An owner that is not a VPComponentCpu yields 128.
        var cpu          = ItemOwner as VPComponentCpu;
        if (cpu != null)
          return (int) (cpu.TechnicalParameters.MaxPnIoDevices - Devices.Count(d=>!(d is VPProfinetSlaveElementSlioCpu)&&!(d is VPProfinetSlaveElementMicroCpu)));

        return 128; // Fallback
      }
    }

    #region IVPPnController Member

    /// <summary>
    /// Determines if virtual controller
    /// </summary>
    public virtual bool IsVirtual
    {
      get
      {
        // With no item data, as after the parameterless constructor, the element counts as
        // non-virtual.
        if (null == ItemData)
          return false;

        return ItemData.ItemCategory.Value.ToUpper() == "virtualMasterElement".ToUpper();
      }
    }

    public IPAddress RouterAddress { get; set; }

    /// <summary>
    /// Return a default name for a new slave
    /// </summary>
    public string GetSlaveDefaultName()
    {
        // Tries names from 1 upward with three-digit padding until one is not used by any slave
        // station. Example: if PN_Device_001 and PN_Device_002 exist, the result is PN_Device_003.
        // Past 999 the number simply gets four digits.
        int count = 1;
        var newSlaveName = String.Format("PN_Device_{0:000}", count++);
        while (ProfinetConfiguration.SlaveStations.Any(item => item.DeviceName == newSlaveName))
        {
          newSlaveName = String.Format("PN_Device_{0:000}", count++);
        }

        return newSlaveName;
    }

    #endregion // IVPPnController Member

    /// <summary>
    /// Name of the device owning the interface
    /// </summary>
    public String OwnerDeviceName
    {
      get { return InterfaceOwnerDevice.Name; }
    }

    /// <summary>
    /// Determines whether master has diagnostic information (i.e. is this an OBxx driven module or not).
    /// Relevant for diagnostic functionality.
    /// </summary>
    public bool HasDiagnosticInformation { get; private set; }

    #region IVPProfinetMasterElement implementation

    public virtual void Load()
    {
      if (VPBindingManager.Instance.CommunicationConnector != null)
      {
        // PortType becomes the first Ethernet port type, or null if the connector offers none. The
        // protocol is set only when a communication connector exists.
        PortType = VPBindingManager.Instance.CommunicationConnector.PortTypes.FirstOrDefault(it => it.Type == EVPPortTypes.Ethernet);
        ProtocolType = EVPProtocolTypes.PN_IO;
      }
      
      if (ItemData != null)
      {
        HasEthernet = true;
        
        if(IsVirtual)
        {
          HasEthernet             = ItemData.Definitions.GetValue<int>("hasEthernet", "value") != 0;
        }
        
        // Stored network settings are applied only when configuration entries exist and ipAddress
        // is non-empty; otherwise the Init defaults stay.
        if (ItemData.Configurations.Data.Count > 0 &&
            !String.IsNullOrEmpty(ItemData.Configurations.GetValue("ipAddress", "value")))
        {
          InterfaceName           = ItemData.Configurations.GetValue("interfaceName", "value");

          // An empty stored interface name falls back to "pn-io".
          if (String.IsNullOrEmpty(InterfaceName))
            InterfaceName = "pn-io";

          if (!String.IsNullOrEmpty(ItemData.Configurations.GetValue("ioCycle", "value")))
          {
            // Applied only when present. ushort.Parse throws for text that is not a number from 0
            // to 65535.
            IoCycle            = ushort.Parse(ItemData.Configurations.GetValue("ioCycle", "value"));
          }
          // IPAddress.Parse throws on malformed or missing text, so a stored IP address needs
          // valid router and mask entries as well.
          IpAddress               = IPAddress.Parse(ItemData.Configurations.GetValue( "ipAddress", "value")); ;
          RouterAddress           = IPAddress.Parse(ItemData.Configurations.GetValue( "routerAddress", "value")); ;
          SubnetMask              = IPAddress.Parse(ItemData.Configurations.GetValue( "subNetMask", "value")); ;
        }
      }
    }

    public override bool Exchange()
    {
      // The base exchange runs first, then the configuration saves its own data, then the five
      // network values are written under the keys Load reads. The method always returns true.
      base.Exchange();

      // save subslots
      //
      ProfinetConfiguration?.Save();

      // save network interface 
      //
      ItemData.Configurations.SetValue("interfaceName", "value", InterfaceName);
      ItemData.Configurations.SetValue("ioCycle", "value", IoCycle);
      ItemData.Configurations.SetValue("ipAddress", "value", IpAddress.ToString());
      ItemData.Configurations.SetValue("routerAddress", "value", RouterAddress.ToString());
      ItemData.Configurations.SetValue("subNetMask", "value", SubnetMask.ToString());

      return true;
    }

    #endregion IVPProfinetMasterElement implementation

    #region IVPSubnetInterfaceConnector

    /// <summary>
    ///   1. Check whether the interface owner device is connected to an S7 subnetwork.
    ///   2. Setup the S7 network type for the subnetwork.
    ///      a) first attach the communication interfaces
    ///      b) afterwards attach the stations
    /// </summary>
    /// <param name="clonedReportData">The report data.
    ///   If the report data is set, we do not use the data from the parent business objects since the user may have changed the configuration.
    /// </param>
    public override bool PrepareReportData(IVPItemDataObject clonedReportData)
    {
      // If the cloned report data does not contain this project's object, preparation is skipped
      // and the method reports success. Otherwise the configuration prepares the data.
      if (clonedReportData.FindObjectDataById(OwnerProject.ItemData.DataGuid) == null)
      {
        return true;
      }
      
      return FieldbusConfiguration.PrepareReportData(clonedReportData);

    }

    #endregion

    #region IVPCommandExecuter implementation

    public override bool CanExecuteCommand(IVPCommand command, object parameter)
    {
      switch (command.Identifier.Name)
      {
        case "componentStatus":
          // Other commands are decided by the base class.
          return HasDiagnosticInformation; // only diagnosable masters support the component status
        default:
          return base.CanExecuteCommand(command, parameter);
      }
    }

    #endregion // IVPCommandExecuter implementation

    #region DeviceName handling

    /// <summary>
    /// Returns null when the name is acceptable, otherwise a localized message. Checks run in
    /// order: empty name, name already in use in the configuration, then the syntax rule, whose
    /// result 0 means valid.
    /// </summary>
    public String ValidateDnsDeviceName(String dnsDeviceName)
    {
      if (String.IsNullOrEmpty(dnsDeviceName))
      {
        return VPProfinetLanguageManager.Instance.GetText(62400001);
      }
      if (!ProfinetConfiguration.IsDnsNameFree(dnsDeviceName, null))
      {
        return VPProfinetLanguageManager.Instance.GetText(62400002);
      }
      var message = VPProfinetNameValidation.ValidateDnsDeviceName(dnsDeviceName);
      return message != 0 ? VPProfinetLanguageManager.Instance.GetText(message) : null;
    }

    /// <summary>
    /// Builds "base-NNN" with the lowest free number, counted from 001, among the slaves' DNS
    /// names. Example: base "abc-123" with "abc-123-001" taken gives "abc-123-002". An old name
    /// that starts with the base is returned instead.
    /// </summary>
    public String GetDeviceNetworkName(IVPCatalogItem newDeviceCatalogItem, String oldName)
    {
      var dataObject     = newDeviceCatalogItem.DataObject.SubObjects.FirstOrDefault();
      // The base is the lower-cased order number from the first sub-object's definitions. It gets
      // a "pelnolia" prefix when the vendor is exactly "pelnolia".
      var deviceNameBase = dataObject?.Definitions.GetValue("orderNo", "value").ToLower();

      if (dataObject?.Definitions.GetValue("vendor", "value" ) == "pelnolia")
      {
        deviceNameBase = "pelnolia" + deviceNameBase;
      }

      // When the first sub-object yields no order number, the catalog item's own order number,
      // lower-cased, is used.
      if (String.IsNullOrEmpty(deviceNameBase))
      {
        deviceNameBase = newDeviceCatalogItem.OrderNumber.ToLower();
      }

      // An old name is kept only if it already starts with the current base; a null old name stays
      // null.
      if (oldName?.StartsWith(deviceNameBase) == false)
      {
        oldName = null;
      }
      
      // Slaves without a DNS name are left out of the collision check.
      var slaveNames = FieldbusConfiguration.Slaves.Select(item => item.DnsName).Where(item=>item != null).ToList();

      var id = 1;
      var newDeviceName = String.Format("{0}-{1:000}", deviceNameBase, id);
      while (slaveNames.Contains(newDeviceName))
      {
        id++;
        newDeviceName = String.Format("{0}-{1:000}", deviceNameBase, id);
      }

      return oldName ?? newDeviceName;
    }

    #endregion // DeviceName handling

    #region IObservable implementation

    public IDisposable Subscribe(IObserver<Tuple<object, EVPObjectAction, EventArgs>> observer)
    {
      // Subscribing the same observer twice keeps one entry. The returned unsubscriber is given
      // both the list and the observer.
      if (!_registeredObserver.Contains(observer))
        _registeredObserver.Add(observer);

      return new VPSystemObserverUnsubscriber<Tuple<object, EVPObjectAction, EventArgs>>(_registeredObserver, observer);
    }

    private void SignalSubscribers(string propertyName, object newValue, object oldValue)
    {
      // Each observer receives a PropertyChanged tuple with this element as sender and the
      // property name, new value and old value in the event arguments.
      foreach (var observer in _registeredObserver)
      {
        observer.OnNext(new Tuple<object, EVPObjectAction, EventArgs>(this, EVPObjectAction.PropertyChanged, new VPPropertyValueChangedEventArgs<object>(newValue, oldValue, this, propertyName)));
      }
    }

    #endregion // IObservable implementation

    #endregion // Description of device
  }

  // @endcond
}
