namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.Linq;
   using System.Net;
   using Pelnolia.Fieldbus.Base.Contracts.Elements;
   using Pelnolia.Fieldbus.Base.Contracts.Subnet;
   using Pelnolia.Fieldbus.Base.Elements;
   using Pelnolia.Fieldbus.Base.Subnet;
   using Pelnolia.Fieldbus.Base.Subnet.Ethernet;
   using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
   using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
   using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.Drives;
   using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External;
   using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks;
   using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003;
   using Pelnolia.Fieldbus.VPProfinet.Model.IDevice;
   using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
   using Pelnolia.S7System.S7Configuration.Implementations;
   using Pelnolia.VPSystem.VPManagement.Logging;
   using Pelnolia.VPSystem.VPObjects;
   using Pelnolia.VPSystem.VPObjects.Bus;
   using Pelnolia.VPSystem.VPObjects.VPComponents;
   using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
   using Pelnolia.VPSystem.VPObjects.VPData;
   using Pelnolia.VPSystem.VPObjects.VPElements;
   using Pelnolia.VPSystem.VPObjects.VPFactories;
   using Pelnolia.VPSystem.VPObjects.VPModuls;
   using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
   using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
   using Pelnolia.VPSystem.VPTypes.Enumeration;
   using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
   using Pelnolia.VPSystem.VPTypes.Extension;
   using VPProfinetNameValidation = Pelnolia.VPSystem.VPTypes.Validation.VPProfinetNameValidation;

   /// <summary>
   /// The VPProfinetSlaveElement base class.
   /// </summary>
   internal abstract class VPProfinetSlaveElement : VPFieldbusSlaveElement, IVPProfinetSlaveElement, IObserver<Tuple<object, EVPObjectAction, EventArgs>>
   {
      #region Private fields

      /// <summary>
      /// The _parameter configuration.
      /// </summary>
      private VPS7ParameterConfiguration _parameterConfiguration;

      /// <summary>
      /// The _pn address slave.
      /// </summary>
      private ushort _pnAddressSlave;

      /// <summary>
      /// The _ports.
      /// </summary>
      private List<IVPElementPort> _ports;

      /// <summary>
      /// The _ip device name.
      /// </summary>
      private string _dnsDeviceName;

      /// <summary>
      /// The _id device ip.
      /// </summary>
      private string _deviceIpAddress;

      /// <summary>
      /// The accesspoint item.
      /// </summary>
      private VPDeviceAccessPointItem _accessPointItem;

      #endregion

      #region Public methods

      /// <summary>
      /// The register creator.
      /// </summary>
      /// <returns>
      /// The <see cref="bool"/>.
      /// </returns>
      public static bool RegisterCreator()
      {
         return VPElementFactory.Instance.RegisterCreator(new VPProfinetSlaveElementCreator());
      }

      #endregion

      #region Public properties



      /// <summary>
      /// Gets or sets identification to find the VendorId and the Gsdml description file for this slave.
      /// </summary>
      public IVPExternalDeviceDefinitionFile ExternalDeviceDefinitionFile
      {
         get
         {
            return GsdmlFile;
         }
      }

      /// <summary>
      /// Gets or sets the parameter groups that are defined in the Gsdml file.
      /// 
      /// </summary>
      public Collection<Collection<IVPExternalParameterDefinition>> ParameterGroups { get; set; }

      /// <summary>
      /// Gets or sets the hex paramer.
      /// </summary>
      public byte[] HexParamer { get; set; }

      /// <summary>
      /// Gets or sets the ext user prm data ref angaben.
      /// </summary>
      public Collection<IVPExternalParameterReferenceEntry> ExtUserPrmDataRefAngaben { get; set; }

      /// <summary>
      /// Gets or sets the GsdmlFile.
      /// </summary>
      public VPGsdmlFile GsdmlFile { get; set; }

      /// <summary>
      /// Gets or sets the access point item.
      /// </summary>
      public VPDeviceAccessPointItem AccessPointItem
      {
         get { return _accessPointItem; }
         set
         {
            _accessPointItem = value;

            // The setter always stores the value first. The MRP collection is rebuilt only when
            // the access point declares system-defined submodules.
            if (_accessPointItem?.SystemDefinedSubmoduleItems == null)
            {
               return;
            }

            // Only the first interface submodule with media redundancy is used. A new Guid is
            // created on every assignment, so reassigning replaces any earlier MRP properties.
            if (_accessPointItem.SystemDefinedSubmoduleItems.OfType<VPInterfaceSubmoduleItem>().Any(p => p.MediaRedundancy != null))
            {
               var mediaRedundancy = _accessPointItem.SystemDefinedSubmoduleItems.OfType<VPInterfaceSubmoduleItem>().FirstOrDefault(p => p.MediaRedundancy != null)?.MediaRedundancy;
               MrpPropertiesCollection = new VPMrpPropertiesCollection(Guid.NewGuid(), mediaRedundancy);
            }
         }
      }

      /// <summary>
      /// Gets the elements where are defined in the SubItems collection. Each Ethernet PROFINET port is defined at a slave in an own element and 
      /// at every interface the port element is extracted and returned.
      /// </summary>
      public virtual IEnumerable<IVPElementPort> Ports
      {
         get
         {
            var itemOwnerComponent = this.ItemOwner as VPComponent;
            // When the owning component has elements, the ports are read from them live. Otherwise
            // the _ports field is returned, and it stays null because nothing in this class
            // assigns it.
            if (itemOwnerComponent != null && itemOwnerComponent.Elements.Any())
            {
               return itemOwnerComponent.Elements.OfType<IVPElementPort>().ToList();
            }

            return _ports;
         }
      }

      /// <summary>
      /// Gets or sets identification to find the device in the Gsdml file definition. Use VendorId as prefix for the GsdmlFile.
      /// </summary>
      public ushort VendorId { get; set; }

      /// <summary>
      /// Gets or sets identification to find the device in the Gsdml file definition. Use DeviceId as suffix for GsdmlFile. 
      /// </summary>
      public ushort DeviceId { get; set; }

      /// <summary>
      /// Gets or sets the device guid of the device forms the Gsdml file as hex byte array.
      /// </summary>
      public byte[] DeviceGuid { get; set; }

      /// <summary>
      /// Gets or sets the device name.
      /// </summary>
      public virtual string DeviceName { get; set; }

      /// <summary>
      /// Gets the owner device name.
      /// </summary>
      public virtual string OwnerDeviceName
      {
         get
         {
            return DeviceName;
         }
      }

      /// <summary>
      /// Gets or sets the dns device name according with the rules of IETF RFC 3492 and IDNA specification.
      /// </summary>
      public virtual string DnsDeviceName
      {
         get
         {
            return this._dnsDeviceName;
         }

         set
         {
            // An equal value returns early, so neither the owner device nor listeners are notified
            // again.
            if (this._dnsDeviceName == value)
            {
               return;
            }

            this._dnsDeviceName = value;

            var ownerDevice = this.ItemOwner?.ItemOwner as VPDevice;

            // SLIO CPU elements keep their own DNS name and do not copy it to the owner device.
            if (ownerDevice != null && this is IVPProfinetSlaveElementSlioCpu == false)
            {
               ownerDevice.DnsName = this._dnsDeviceName;
            }

            this.OnPropertyChanged(nameof(this.DnsDeviceName));
         }
      }

      public override string Address { get { return DnsDeviceName; } set { DnsDeviceName = value; } }

      /// <summary>
      /// Gets or sets the device type. The device type is given with the GSD file. It is a string that 
      /// defines the slave device type e.g. the slave device name in human readable language.
      /// </summary>
      public virtual string DeviceType { get; set; }

      /// <summary>
      /// Gets or sets the device ip address.
      /// </summary>
      public virtual string DeviceIpAddress
      {
         get
         {
            return this._deviceIpAddress;
         }

         set
         {
            // Unlike DnsDeviceName, this setter notifies on every assignment, even when the value
            // is unchanged.
            this._deviceIpAddress = value;

            this.OnPropertyChanged(nameof(DeviceIpAddress));

            UpdateObservers(EVPObjectAction.UpdateData);
         }
      }

      /// <summary>
      /// Gets or sets the hardware release.
      /// </summary>
      public string HardwareRelease { get; set; }

      /// <summary>
      /// Gets or sets the software release.
      /// </summary>
      public string SoftwareRelease { get; set; }

      /// <summary>
      /// Gets or sets the order number.
      /// </summary>
      public string OrderNumber { get; set; }

      /// <summary>
      /// Gets or sets the configured diagnostic address.
      /// </summary>
      public virtual ushort DiagnosticAddress { get; set; }

      /// <summary>
      /// Gets or sets the configured watchdog factor.
      /// </summary>
      public ushort WatchdogFactor { get; set; }

      /// <summary>
      /// Gets or sets the configured ReductionRatio.
      /// </summary>
      public ushort ReductionRatio { get; set; }

      /// <summary>
      /// Gets or sets the supported reduction ratios.
      /// </summary>
      public List<uint> ReductionRatios { get; set; }

      /// <summary>
      /// Gets or sets the supported cycle times.
      /// </summary>
      public List<uint> SupportedCycleTimes { get; set; }

      /// <summary>
      /// Gets or sets the minimal cycle time factor.
      /// </summary>
      public uint MinCycleTimeFactor { get; set; }

      /// <summary>
      /// Gets or sets the io cycle modus.
      /// </summary>
      public EVPPnDeviceIoCycleModi IoCycleModus { get; set; }

      /// <summary>
      /// Gets the sub modules of the device.
      /// </summary>
      public List<IVPPnDeviceSubmodule> SubModules
      {
         get
         {
            // This throws if ItemOwner is null. The submodules are ordered by ChildSlot on every
            // read.
            return
               this.ItemOwner.SubItems.OfType<IVPPnDeviceSubmodule>().OrderBy(m => m.ChildSlot).ToList();
         }
      }

      /// <summary>
      /// Gets the modules at the first slot of the device.
      /// </summary>
      public List<IVPPnDeviceModule> Modules { get; set; }

      /// <summary>
      /// Gets or sets the parameter offset (current length of the user parameters with the Base Module)
      /// </summary>
      public int ParameterOffset { get; set; }

      /// <summary>
      /// Gets or sets the parameter extended offset (temporary length of the user parameters with sub components)
      /// </summary>
      public List<int> ParameterExtensionOffsets { get; set; }

      /// <summary>
      /// Gets the data of the SDB 2003 IOData list from S7.
      /// </summary>
      public List<IVPSdb2003IoDataCrSetting> IoDataCrSettings { get; set; }

      /// <summary>
      /// Gets the data of the SDB 2003 ModuleInformation list from S7.
      /// </summary>
      public List<IVPSdb2003ModuleInformation> ModuleInformations { get; set; }

      /// <summary>
      /// Gets or sets the parameter configuration class for the S7 parameter configuration.
      /// </summary>
      public IElemParameterConfiguration ParameterConfiguration
      {
         get
         {
            return _parameterConfiguration;
         }

         set
         {
            // Values that are not VPS7ParameterConfiguration, null included, are ignored, and the
            // previous configuration is kept.
            var parameterConfiguration = value as VPS7ParameterConfiguration;

            if (parameterConfiguration != null)
            {
               _parameterConfiguration = parameterConfiguration;
            }
         }
      }

      /// <summary>
      /// Gets the slave id. For this element the slave number is the same as device number.
      /// </summary>
      public virtual ushort DeviceNumber
      {
         get
         {
            return _pnAddressSlave;
         }

         set
         {
            _pnAddressSlave = value;
            this.OnPropertyChanged(nameof(this.DeviceNumber));
            // The owner device is notified as well, because its "IdInfo" depends on the device
            // number.
            this.OwnerDevice?.OnPropertyChanged("IdInfo");
         }
      }

      /// <summary>
      /// Gets or sets the slot number where is the slave interface 
      /// configured.
      /// </summary>
      public byte SlotNumber { get; set; }

      public override int SlaveId { get { return this.DeviceNumber; } }

      /// <summary>
      /// Gets the count of process cell output bytes that are define at the slot where the slave is appended to.
      /// </summary>
      public int CountOfOutputBytes
      {
         get { return (this.ItemOwner as VPBusComponent)?.ByteSizeOutput ?? 0; }
      }

      /// <summary>
      /// Gets the count of process cell input bytes that are define at the slot where the slave is appended to.
      /// </summary>
      public int CountOfInputBytes
      {
         get { return (this.ItemOwner as VPBusComponent)?.ByteSizeInput ?? 0; }
      }

      /// <summary>
      /// Gets the input start address where the Input elements of the slave are located in the process image.
      /// If the module is not valid -1 is returned.
      /// </summary>
      public int InputStartAddress
      {
         get
         {
            if (this.ItemOwner is VPBusComponent busComponent)
            {
               return busComponent.InputStartAddress;
            }

            return -1;
         }
      }

      /// <summary>
      /// Gets the output start address where the Output elements of the slave are located in the process image
      /// If the module is not valid -1 is returned.
      /// </summary>
      public int OutputStartAddress
      {
         get
         {
            if (this.ItemOwner is VPBusComponent busComponent)
            {
               return busComponent.OutputStartAddress;
            }

            return -1;
         }
      }

      /// <summary>
      /// Gets or sets the calculated frame phase.
      /// </summary>
      public ushort CalculatedFramePhase { get; set; }

      /// <summary>
      /// Gets or sets the propertie values for MRP configuation.
      /// </summary>
      public VPMrpPropertiesCollection MrpPropertiesCollection { get; set; }

      public override bool HasModules
      {
         get
         {
            // Modules is set in the constructor before Initialize runs, so this only fails if a
            // caller later sets it to null.
            return this.Modules.Any();
         }
      }

      #endregion

      #region Constructors and Destructors

      /// <summary>
      /// Initializes a new instance of the <see cref="VPProfinetSlaveElement"/> class.
      /// </summary>
      /// <param name="owner">
      /// The owner.
      /// </param>
      /// <param name="data">
      /// The data.
      /// </param>
      /// <param name="ownerProject">
      /// The owner project.
      /// </param>
      protected VPProfinetSlaveElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
         : base(owner, data, ownerProject)
      {
         this.SlotNumber = 0;

         // These defaults stay in effect unless Load finds a saved I/O cycle mode.
         this.WatchdogFactor = 3;
            this.ReductionRatio = 2;

         this.Modules = new List<IVPPnDeviceModule>();

         // Initialize runs from the base constructor chain, before any derived constructor body.
         // Overrides must not rely on derived fields that are not yet set.
         this.Initialize();
      }

      #endregion

      #region Public Methods and Operators

      /// <summary>
      /// The init.
      /// </summary>
      public virtual void Initialize()
      {
         // Components are appended only while no modules exist, so calling this again does not
         // create duplicates.
         if (this.Modules.Count == 0 && this.OwnerDevice != null)
         {
            /* Append Interface Elements */
            foreach (var component in this.OwnerDevice.Components)
            {
               if (component is VPBusComponent comp)
               {
                  this.AppendComponent(comp);
               }
            }
         }
      }
      #endregion

      #region Methods
      /// <summary>
      /// Initializes the port configuration alias names and connection numbering.
      /// </summary>
      protected void InitPortConfiguration()
      {
         var owner = this.ItemOwner as IVPComponent;
         if (owner == null)
         {
            return;
         }

         var itemOwnerElements = owner.Elements.OfType<IVPProfinetPortElement>().ToList();

         /* Initialize the GSDML port submodules for the PNIO port elements */
         var portSubmodules = this.AccessPointItem.SubSlotItems.Where(subslotItem => subslotItem.SubSlotConfigurationItem != null).ToList();

         int portIndex = 0;
         foreach (var itemOwnerElement in itemOwnerElements)
         {
            if (this is IVPProfinetSlaveElementSlioCpu)
            {
               itemOwnerElement.SlotCaption = string.Empty;
               // The format gives captions such as "dev1 Port 0", with the port index counted from
               // 0.
               itemOwnerElement.PortCaption = string.Format("{0} Port {1:d}", this.DnsDeviceName, portIndex);
               itemOwnerElement.IsVirtualPort = true;
            }
            else
            {
               // Port elements beyond the number of GSDML port subslots keep their existing
               // captions.
               if (portSubmodules.Count() > portIndex)
               {
                  var subslotItem = portSubmodules[portIndex];

                  itemOwnerElement.SlotCaption = subslotItem.Name;
                  itemOwnerElement.PortCaption = subslotItem.SubSlotConfigurationItem.Name;
               }
            }

            portIndex++;
         }
      }

      /// <summary>
      /// The init parameter configuration.
      /// </summary>
      protected void InitParameterConfiguration()
      {
         /* Add default parameter groups */
         if (this.ParameterGroups == null)
         {
            this.ParameterGroups = new Collection<Collection<IVPExternalParameterDefinition>>();
         }

         /* Initialize the GSDML parameter definitions and the parameter groups */
         foreach (var tuple in this.AccessPointItem.DefaultSubModuleItems)
         {
            foreach (VPParameterRecordDataItem paramItem in tuple.Item2.ParameterRecordDataItems)
            {
               if (paramItem.DefaultParameterStream != null)
               {
                  // HexParamer is overwritten for each record, so it ends up holding the stream of
                  // the last record that has one.
                  this.HexParamer = paramItem.DefaultParameterStream;

                  var tmpGroup = new Collection<IVPExternalParameterDefinition>();
                  paramItem.Parameters.ForEach(r => tmpGroup.Add(r));

                  this.ParameterGroups.Add(tmpGroup);
               }
            }
         }
      }
      #endregion

      #region Etc.

      /// <summary>
      /// The init.
      /// </summary>
      public override void Init()
      {
         // The saved settings are loaded before the parameter configuration is built. The device
         // subscription is made last, so notifications only arrive after the element is set up.
         this.Load();

         this._parameterConfiguration = new VPS7ParameterConfiguration((IVPExternalDevice)this);
         this._parameterConfiguration.Init();
         this._parameterConfiguration.Load();
         // The subscription is disposed in Close. Without it, module append, remove and swap
         // notifications are no longer received.
         this.DeviceObserver = this.OwnerDevice?.Subscribe(this);
      }

      /// <summary>
      /// The append component.
      /// </summary>
      /// <param name="component">
      /// The component.
      /// </param>
      public virtual void AppendComponent(object component)
      {
         var newCmp = component as VPComponent;
         if (newCmp == null)
         {
            return;
         }

         // Slot 0 is skipped, so only components in slot 1 and above become device modules.
         if (newCmp.SlotNumber == 0)
         {
            return;
         }

         // Without a GSDML file no module can be resolved, so the component stays unmapped.
         if (this.GsdmlFile == null)
         {
            return;
         }

         VPModuleItem newModuleItem = null;

         if (string.IsNullOrEmpty(newCmp.ModulOrderInfo) == false ||
             string.IsNullOrEmpty(newCmp.ModulShortInfo) == false)
         {
            // The component's order info only has to contain the GSDML order number, so a short
            // GSDML order number can match several longer component order numbers.
            List<VPModuleItem> gsdModuleItems =
               this.GsdmlFile.Modules.Where(
                  moduleItem => newCmp.ModulOrderInfo != null && newCmp.ModulOrderInfo.Contains(moduleItem.ModulInfo.OrderNumber)).ToList();

            if (gsdModuleItems.Any() == false)
            {
               // This name search is a fallback and runs only when no order number matched.
               gsdModuleItems = this.GsdmlFile.Modules.Where(moduleItem => moduleItem.ModulInfo.Name == newCmp.ModulShortInfo).ToList();
            }

            if (1 < gsdModuleItems.Count)
            {
               // Several module definitions match the order or short info. An explicit module id
               // in the component definitions wins, then a numeric product code, then the GSDML
               // module reference, and last an exact order number plus caption match.
               string profinetModuleIdAsString = newCmp.ItemData.Definitions.GetValue("profinetModuleId", "value");

               if (string.IsNullOrEmpty(profinetModuleIdAsString))
               {
                  /* Get name and product code from component definitions */

                  string profineProductCodeAsString = newCmp.ItemData.Definitions.GetValue("productCode", "value");
                  if (!string.IsNullOrEmpty(profineProductCodeAsString))
                  {
                     newModuleItem =
                        gsdModuleItems.FirstOrDefault(
                           moduleItem => moduleItem.ModuleIdentNumberAsValue == Convert.ToUInt32(profineProductCodeAsString));
                  }
                  else
                  {
                     if (component is IVPProfinetGsdmlModule externalGsdmlModule)
                     {
                        newModuleItem =
                           gsdModuleItems.FirstOrDefault(moduleItem => moduleItem.ModuleId == externalGsdmlModule.GsdmlModuleRef.ModuleReference.ModuleId);
                     }
                     else
                     {
                        /* 3rd try the search with short order number */
                        newModuleItem =
                           gsdModuleItems.FirstOrDefault(
                              moduleItem =>
                              moduleItem.ModulInfo.OrderNumber == newCmp.ModulOrderInfo &&
                              moduleItem.ModulInfo.Name == newCmp.Caption);
                     }
                  }
               }
               else
               {
                  /* When profinetModuleIdAsString is available then get the module definition with this module id */
                  newModuleItem = gsdModuleItems.FirstOrDefault(moduleItem => moduleItem.ModuleId == profinetModuleIdAsString);
               }
            }
            else
            {
               if (component is IVPProfinetGsdmlModule externalGsdmlModule)
               {
                  newModuleItem = this.GsdmlFile.Modules.FirstOrDefault(moduleItem => moduleItem.ModuleId == externalGsdmlModule.GsdmlModuleRef.ModuleReference.ModuleId);
               }
               else
               {
                  // At most one candidate exists here, so FirstOrDefault picks it or leaves the
                  // module unresolved.
                  newModuleItem = gsdModuleItems.FirstOrDefault();
               }
            }
         }
         else
         {
            /* default model is not configured by the TIA Builder XML file */
            int profinetModuleId;
            string profineProductCodeAsString = newCmp.ItemData.Definitions.GetValue("productCode", "value");
            // A product code that does not parse as int is skipped, and no module gets created.
            if (!string.IsNullOrEmpty(profineProductCodeAsString) && int.TryParse(profineProductCodeAsString, out profinetModuleId))
            {
               newModuleItem =
                  this.GsdmlFile.Modules.FirstOrDefault(
                     moduleItem => moduleItem.ModuleIdentNumberAsValue == profinetModuleId);
            }
         }

         // A component whose module definition cannot be resolved is never added to Modules, so
         // later Remove and Swap notifications will not find it.
         if (newModuleItem != null)
         {
            var newPnModule = new VPProfinetSlaveModule(newCmp, newModuleItem)
            {
               GsdmlFile = this.GsdmlFile,
               OwnerPnDevice = this,
               Slot = newCmp.SlotNumber
            };
            newPnModule.Initialize();
            this.Modules.Add(newPnModule);

            // Modules is replaced with a new sorted list here. Code that captured the old list
            // reference no longer sees it change.
            this.SortModulesBySlotNumber();

            /* Forward new component to observer model items (e.g. CoreControl) */
            UpdateObservers(newPnModule, EVPObjectAction.Append);
         }
      }

      /// <summary>
      /// The close.
      /// </summary>
      public override void Close()
      {
         // Unsubscribing first prevents notifications from modifying Modules while it is cleared.
         this.DeviceObserver?.Dispose();
         this.Modules.Clear();

         base.Close();

         /* Go thru all components to remove there Child(Port)Element*/
         foreach (var component in
            this.OwnerDevice.Components.OfType<IVPBusComponent>()
            .Where(p => p.SubItems.OfType<IVPElementIo>().Any()))
         {
            foreach (var element in component.SubItems.OfType<IVPElementIo>())
            {
               this.RemoveSingleElement(component, element);
            }
         }
      }

      /// <summary>
      /// The remove single element.
      /// </summary>
      /// <param name="component">
      /// The component.
      /// </param>
      /// <param name="elementIo">
      /// The element io.
      /// </param>
      internal void RemoveSingleElement(IVPBusComponent component, IVPElementIo elementIo)
      {
         // Addresses are released right away, while the items themselves are only marked and are
         // removed in the next transaction.
         this.OwnerDevice.AddressManager.RemoveAddresses(component, elementIo);

         /* Set all items with the status for removing, at the next transaction is this 
          * item really removed from the item collections and the address 
          * manager and following CORE Control observers */
         elementIo.ItemData.Status = EVPItemStatus.Remove;
         foreach (VPItem subItem in elementIo.SubItems)
         {
            subItem.ItemData.Status = EVPItemStatus.Remove;
         }
      }

      #endregion

      /// <summary>
      /// The sort modules by slot number.
      /// </summary>
      protected void SortModulesBySlotNumber()
      {
         var sortedModules = Modules.OrderBy(modul => modul.Slot);

         // A new list is assigned instead of sorting in place. Any list obtained from Modules
         // before this call keeps the old order.
         Modules = new List<IVPPnDeviceModule>(sortedModules.ToList());
      }

      /// <summary>
      /// The remove element.
      /// </summary>
      /// <param name="removeCmp">
      ///  The component.
      /// </param>
      /// <param name="removeModule">
      /// The remove module.
      /// </param>
      protected void RemoveElement(VPComponent removeCmp, VPProfinetSlaveModule removeModule)
      {
         foreach (var elementIo in removeCmp.SubItems.OfType<IVPElementIo>().ToList())
         {
            // Elements of type IVPElementIoPnExt keep their addresses and stay in the component's
            // SubItems. Like every other element, they are still marked for removal.
            if (!(elementIo is IVPElementIoPnExt))
            {
               OwnerDevice.AddressManager.RemoveAddresses((IVPBusComponent)removeCmp, elementIo);

               var item = (VPItem)removeModule.Component.SubItems.OfType<IVPElementIo>().FirstOrDefault(r => r == elementIo);

               removeModule.Component.SubItems.Remove(item);
            }

            /* Set all items with the status for removing, at the next transaction is this 
             * item really removed from the item collections and the address 
             * manager and following CORE Control observers 
             */
            elementIo.ItemData.Status = EVPItemStatus.Remove;

            foreach (VPItem subItem in elementIo.SubItems)
            {
               subItem.ItemData.Status = EVPItemStatus.Remove;
            }
         }
      }

      /// <summary>
      /// The load.
      /// </summary>
      private void Load()
      {
         /* When the device meta data from the device editor is empty
          * and the data is loaded from the .vpp file all data has to 
          * be set fresh also the data of the interface element */
         if (this.ItemData.Configurations.Data.Count > 0)
         {
            var slaveIdAsString = this.ItemData.Configurations.GetValue("deviceNumber", "value");
            if (!string.IsNullOrEmpty(slaveIdAsString))
            {
               // ushort.Parse throws on a saved value that is not a number in the range 0 to
               // 65535.
               this.DeviceNumber = ushort.Parse(slaveIdAsString);
            }

            var deviceIpAddress = this.ItemData.Configurations.GetValue("deviceIpAddress", "value");
            if (!string.IsNullOrEmpty(deviceIpAddress))
            {
               this.DeviceIpAddress = deviceIpAddress;
            }

            var deviceDnsName = this.ItemData.Configurations.GetValue("deviceDnsName", "value");
            if (!string.IsNullOrEmpty(deviceDnsName))
            {
               this.DnsDeviceName = deviceDnsName;
            }

            var ioCycle = this.ItemData.Configurations.GetValue("ioCycleModus", "value");
            if (!string.IsNullOrEmpty(ioCycle))
            {
               // The watchdog factor and reduction ratio are read only when a cycle mode was
               // saved. If the mode is present, both values must be present and numeric, or Parse
               // throws.
               this.IoCycleModus = (EVPPnDeviceIoCycleModi)int.Parse(ioCycle);
               this.WatchdogFactor = ushort.Parse(this.ItemData.Configurations.GetValue("watchdogFactor", "value"));
               var reductionRatio = ushort.Parse(this.ItemData.Configurations.GetValue("reductionRatio", "value"));
               // A saved ratio that is not in ReductionRatios is ignored and the default is kept.
               // This throws if ReductionRatios was never set.
               if (this.ReductionRatios.Contains(reductionRatio))
               {
                  this.ReductionRatio = reductionRatio;
               }
            }
         }
      }

      public virtual bool Exchange()
      {
         // The parameter configuration is saved before the device's own values are written.
         this.ParameterConfiguration?.Save();

         this.ItemData.Configurations.SetValue("deviceNumber", "value", this.DeviceNumber);
         this.ItemData.Configurations.SetValue("deviceIpAddress", "value", this.DeviceIpAddress);
         this.ItemData.Configurations.SetValue("deviceDnsName", "value", this.DnsDeviceName);

         this.ItemData.Configurations.SetValue("ioCycleModus", "value", (int)this.IoCycleModus);
         this.ItemData.Configurations.SetValue("watchdogFactor", "value", this.WatchdogFactor);
         this.ItemData.Configurations.SetValue("reductionRatio", "value", this.ReductionRatio);
         return true;
      }

      public override bool HasEmptyBetweenSlot()
      {
         if (!this.HasModules)
         {
            return false;
         }

         // Slots are 1-based and each holds at most one module, so a gap exists exactly when the
         // highest slot exceeds the module count. Example: modules in slots 1, 2 and 4 give a
         // maximum of 4 against a count of 3, so the result is true.
         return this.Modules.Max(module => module.Slot) > this.Modules.Count;
      }
      public int ValidateDnsDeviceName(string dnsDeviceName)
      {
         return VPProfinetNameValidation.ValidateDnsDeviceName(dnsDeviceName);
      }
      public virtual void CalculatedAndSetIpAddress(IVPProfinetMasterElement masterElement)
      {
         // The subnet is looked up from the fieldbus configuration's master element. The
         // masterElement argument is not used.
         var ethernetSubnet = ((IVPSubnetManager)VPSubnetToolbox.SubnetFactoryManagerInstance).GetSubnet<IVPEthernetIpSubnet>((IVPS7NetworkPropertiesHolder)this.FieldbusConfiguration.MasterElement);

         if (ethernetSubnet != null)
         {
            try
            {
               // Any failure while allocating an address is only logged, and DeviceIpAddress keeps
               // its previous value.
               var ipAddress = ethernetSubnet.GetNextFreeIpAddress();
               this.DeviceIpAddress = ipAddress.ToString();
            }
            catch (Exception ex)
            {
               VPLoggingFunctions.Info(this, ex.Message);
            }
         }
      }

      #region IObserver<Tuple<object, EVPObjectAction>>

      /// <summary>
      /// Gets or sets the device observer.
      /// </summary>
      private IDisposable DeviceObserver { get; set; }

      /// <summary>
      /// The on next.
      /// </summary>
      /// <param name="value">
      /// The value.
      /// </param>
      public virtual void OnNext(Tuple<object, EVPObjectAction, EventArgs> value)
      {
         var cmp = value.Item1 as VPComponent;
         if (cmp == null)
         {
            return;
         }

         var changeAction = value.Item2;

         switch (changeAction)
         {
            case EVPObjectAction.Append:
            {
               this.AppendComponent(cmp);
               break;
            }

            case EVPObjectAction.Remove:
            {
               // The match is by reference on the wrapped component. At most one module is removed
               // per notification.
               var removeModule = this.Modules.OfType<VPProfinetSlaveModule>().FirstOrDefault(m => m.Component == cmp);
               if (removeModule != null)
               {
                  // The addresses and IO elements are released before the module leaves the list,
                  // because RemoveElement needs the module's component.
                  this.RemoveElement(cmp, removeModule);
                  this.Modules.Remove(removeModule);

                  UpdateObservers(removeModule, EVPObjectAction.Remove);
               }
               else
               {
                  // No module wraps this component, so its IO elements are still released from
                  // every tracked module's component. Modules that do not contain them are left
                  // unchanged.
                  foreach (var module in this.Modules.OfType<VPProfinetSlaveModule>())
                  {
                        this.RemoveElement(cmp, module);
                  }
               }

               break;
            }

            case EVPObjectAction.Swap:
            {
               // The cast assumes every Swap notification carries VPComponentMovedEventArgs as its
               // third item. Any other argument type throws here.
               var componentMovedArgs = (VPComponentMovedEventArgs)value.Item3;
               // SingleOrDefault throws if more than one module sits at the old slot. A swap with
               // no tracked module at the old slot is ignored.
               var newModule = this.Modules.SingleOrDefault(m => m.Slot == componentMovedArgs.OldSlotNumber);
               if (newModule == null)
               {
                  break;
               }

               newModule.Slot = componentMovedArgs.NewSlotNumber;

               this.SortModulesBySlotNumber();

               /* Forward new component to observer model items (e.g. CoreControl) */
               UpdateObservers(newModule, EVPObjectAction.Swap);

               break;
            }
         }
      }

      /// <summary>
      /// The on error.
      /// </summary>
      /// <param name="error">
      /// The error.
      /// </param>
      public virtual void OnError(Exception error)
      {
      }

      /// <summary>
      /// The on completed.
      /// </summary>
      public virtual void OnCompleted()
      {
      }
      #endregion

      #region IVPEthernetIpDeviceInterface

      public virtual string SubnetInterfaceName
      {
         get
         {
            return DnsDeviceName;
         }
      }

      public virtual IPAddress IpAddress
      {
         get
         {
            // IPAddress.Parse throws when DeviceIpAddress is null or is not a valid address.
            return IPAddress.Parse(DeviceIpAddress);
         }

         set
         {
            // Assigning null throws here.
            DeviceIpAddress = value.ToString();
         }
      }
      #endregion

      /// <summary>
      /// The creator of the PROFINET slave elements.
      /// </summary>
      private sealed class VPProfinetSlaveElementCreator : VPElementFactoryCreator
      {
         /// <summary>
         /// Gets the creator group.
         /// </summary>
         public override string CreatorGroup
         {
            get
            {
               return "PROFINET";
            }
         }

         /// <summary>
         /// The create.
         /// </summary>
         /// <param name="owner">
         /// The owner.
         /// </param>
         /// <param name="data">
         /// The data.
         /// </param>
         /// <param name="ownerProject">
         /// The owner project.
         /// </param>
         /// <returns>
         /// The <see cref="VPElement"/>.
         /// </returns>
         public override VPElement Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
         {
            if (data == null)
            {
               return null;
            }

            if (data.ItemClass.Value == "element" &&
                data.ItemCategory.Value == "slaveElement" &&
                data.ItemType.Value == "profinetSlaveElement" &&
                data.ItemGroup.Value.ToUpper() == this.CreatorGroup)
            {
               // The order of these checks matters. The first matching rule decides the element
               // type, and the I-device flag takes priority over the owner type.
               if (data.Definitions.GetValue<bool>("isIDeviceFlag", "value"))
               {
                  return new VPProfinetIdeviceSlaveElement(owner, data, ownerProject);
               }

               if (owner.ItemOwner is VPCpuSlioDevice)
               {
                  return new VPProfinetSlaveElementSlioCpu(owner, data, ownerProject);
               }

               if (owner.ItemOwner is IVPCpuMicroDevice)
               {
                  return new VPProfinetSlaveElementMicroCpu(owner, data, ownerProject);
               }

               if (owner is VPProfinetSlioCoupler)
               {
                  return new VPProfinetSlaveElementSlioCoupler(owner, data, ownerProject);
               }

               if (owner is VPProfinetIdeviceComponent)
               {
                  return new VPProfinetIdeviceSlaveElement(owner, data, ownerProject);
               }

               if (owner.ItemOwner is VPProfinetDriveDevice)
               {
                  return new VPProfinetSlaveElementDrive(owner, data, ownerProject);
               }

               // This depends on an access point item that the GSDML device creator has already
               // set. Without it, no element is created and null is returned.
               if (owner is VPProfinetGsdmlComponent && VPProfinetGsdmlDevice.VPProfinetGsdmlDeviceCreator.AccessPointItem != null)
               {
                  return new VPProfinetSlaveElementGsdml(owner, data, ownerProject, VPProfinetGsdmlDevice.VPProfinetGsdmlDeviceCreator.AccessPointItem);
               }
            }

            return null;
         }
      }
   }
}
