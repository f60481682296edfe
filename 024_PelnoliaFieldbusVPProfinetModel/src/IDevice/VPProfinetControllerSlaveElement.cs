/*
 * Models a PLC that acts as an I-Device slave under another controller CPU on a Profinet subnet,
 * and keeps the controller-side counterparts of its transfer regions in step. The constructor
 * takes device identity and cycle-time limits from a fixed GSDML file. SetupElementForIDeviceMode
 * creates the port elements and a diagnostic IO element. InitISlaveConfiguration and
 * ChangeIoSystem then register these with the controller's address manager and build one wrapper
 * module per transfer region. Most operations reach the controller through the address manager
 * found from the master element's owner chain. A single master-element subscription feeds OnNext,
 * and Close releases the controller's addresses and components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Pelnolia.Fieldbus.Base.Contracts;
using Pelnolia.Fieldbus.Base.Contracts.Elements;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.Fieldbus.VPProfinet.Languages;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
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
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using System.Xml.Linq;
using Pelnolia.Fieldbus.Base.Contracts.Controller;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.EventArguments;

namespace Pelnolia.Fieldbus.VPProfinet.Model.IDevice
{
    /// <summary>
    /// Slave element representing this CPU's Profinet controller interface when the CPU is used as
    /// an I-Device. For each transfer region on the owning device, a mirror component is placed in
    /// the controller CPU.
    /// </summary>
    internal sealed class VPProfinetControllerSlaveElement : VPProfinetSlaveElement, IVPProfinetControllerSlaveElement
    {
        /// <summary>
        /// IO sub-element that carries the diagnostic address. CreateDiagnosticAddressIoElement
        /// assigns it, or SetDiagnosticAddress picks up the first IO sub-item. The
        /// DiagnosticAddress property, InitSubElements, SendMessageToAllSubItems and Close read it.
        /// </summary>
        private IVPElementIo _diagnosticAddressIoElement;
        /// <summary>
        /// Subscription to the master element's change notifications. It is created with the ??
        /// pattern in three places so that repeated calls keep one subscription. Close and
        /// OnDispose dispose it.
        /// </summary>
        private IDisposable _profinetMasterElementSubscription;


        /// <summary>
        /// Address manager of the CPU two owner levels above the master element. It is re-evaluated
        /// on every access and is null when FieldbusConfiguration or its MasterElement is missing.
        /// Most methods below return early or skip work in that case.
        /// </summary>
        private Pelnolia.VPSystem.VPObjects.Bus.IVPAddressManager ControllerPlcAddressManager
            => ((IVPCpuDevice)FieldbusConfiguration?.MasterElement?.ItemOwner.ItemOwner)?.AddressManager;

        /// <summary>
        /// Single throws when the owner holds no IVPPnController sub-item, or more than one.
        /// </summary>
        public IVPPnController IDevicePnController => ItemOwner.SubItems.OfType<IVPPnController>().Single();

        /// <summary>
        /// The name comes from the sibling I-Device slave element; the setter discards assigned
        /// values, so the name can only change on that element.
        /// </summary>
        public override string DeviceName
        {
            get => ((IVPPnDevice)IDeviceSlaveElement).DeviceName;
            set {}
        }

        public override string OwnerDeviceName => DeviceName;

        /// <summary>
        /// Reads come from the PN controller's interface name, and writes go to both that
        /// controller and the base element. OnNext routes master InterfaceName changes through this
        /// setter.
        /// </summary>
        public override string DnsDeviceName
        {
            get => IDevicePnController.InterfaceName;
            set
            {
                IDevicePnController.InterfaceName = value;
                base.DnsDeviceName = value;
            }
        }

        public override string DeviceIpAddress
        {
            get => IDevicePnController.IpAddress.ToString();
            set
            {
                // IPAddress.Parse throws FormatException for text that is not a valid address, and
                // then nothing is changed.
                var ipAddress = IPAddress.Parse(value);

                // The router address only follows the new IP address if it was equal to the old
                // one, so a router that was left at the device's own address moves with it, while
                // a distinct router stays untouched.
                if (Equals(IDevicePnController.RouterAddress, IDevicePnController.IpAddress))
                {
                    IDevicePnController.RouterAddress = ipAddress;
                }

                IDevicePnController.IpAddress = ipAddress;
            }
        }

        

        public override ushort DiagnosticAddress
        {
            // Returns 0 while no diagnostic IO element exists; otherwise the element's stored
            // address is truncated to ushort.
            get => (ushort)(_diagnosticAddressIoElement?.DiagnosticAddress ?? 0);
            set => _diagnosticAddressIoElement.DiagnosticAddress = value;
        }

        /// <summary>
        /// SingleOrDefault yields null when the owner has no I-Device slave element and throws when
        /// it has several.
        /// </summary>
        public IVPProfinetIdeviceSlaveElement IDeviceSlaveElement => ((IVPBusComponent)ItemOwner).SubItems.OfType<IVPProfinetIdeviceSlaveElement>().SingleOrDefault();

        /// <summary>
        /// Registers the nested creator, which builds this class for data items of type
        /// ProfinetControllerSlaveElement.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPElementFactory.Instance.RegisterCreator(new VPProfinetControllerSlaveElementCreator());
        }

        #region VPElement

        /// <summary>
        /// Returns a new list of the current port sub-items on each call, so later changes to
        /// SubItems do not affect a list already handed out.
        /// </summary>
        public override IEnumerable<IVPElementPort> Ports => SubItems.OfType<IVPElementPort>().ToList();

        /// <summary>
        /// Identity, slot, reduction ratios and cycle times are all fixed from the first device
        /// access point of the named GSDML file; First throws if the file lists no devices.
        /// </summary>
        public VPProfinetControllerSlaveElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            GsdmlFile = VPGsdmlFileManager.Instance.ExistsGsdmlFile("GsdmlIDevicePnController.xml"); 
            AccessPointItem = GsdmlFile.Devices.First();
            SlotNumber = (byte)AccessPointItem.FixedInSlot;
            VendorId = GsdmlFile.DeviceIdentity.VendorIdAsValue;
            DeviceId = GsdmlFile.DeviceIdentity.DeviceIdAsValue;
            DeviceType = AccessPointItem.DeviceType;
            // The default ratio of 2 is one of the entries in ReductionRatios below, which are
            // powers of two from 1 to 512.
            ReductionRatio = 2;
            ReductionRatios = new List<uint> { 1, 2, 4, 8, 16, 32, 64, 128, 256, 512 };
            SupportedCycleTimes = CalculateSupportedCycleTimes(AccessPointItem);
            MinCycleTimeFactor = 2;
        }

        /// <summary>
        /// Ports must exist first, because creating the diagnostic element ends with
        /// InitSubElements over all IO sub-items. The method returns true unconditionally.
        /// </summary>
        public bool SetupElementForIDeviceMode()
        {
            CreatePortElements();
            CreateDiagnosticAddressIoElement();

            return true;
        }

        /// <summary>
        /// Keeps each candidate cycle time that is at least a threshold derived from
        /// MinDeviceInterval. The product with 31.5 is divided by 1000, truncated to int and
        /// multiplied back by 1000.
        /// </summary>
        private static List<uint> CalculateSupportedCycleTimes(VPDeviceAccessPointItem deviceAccessPointItem)
        {
            var cycleTimeItems = new List<uint>()
                                             {
                                                 1000, 2000, 4000, 8000, 16000,
                                                 32000, 64000, 128000, 256000, 512000
                                             };

            // Example: MinDeviceInterval 32 gives 1008/1000 = 1, threshold 1000, so all ten values
            // stay; MinDeviceInterval 100 gives 3150/1000 = 3, threshold 3000, so 4000 through
            // 512000 remain.
            return cycleTimeItems.Where(cycleTime => (int)(deviceAccessPointItem.MinDeviceInterval * 31.5 / 1000) * 1000 <= cycleTime).ToList();
        }

        /// <summary>
        /// Order number and releases are copied from the access point's module info, and the
        /// parameter configuration is built before base.Init runs.
        /// </summary>
        public override void Init()
        {
            OrderNumber = AccessPointItem.ModulInfo.OrderNumber;
            HardwareRelease = AccessPointItem.ModulInfo.HardwareRelease;
            SoftwareRelease = AccessPointItem.ModulInfo.SoftwareRelease;

            InitParameterConfiguration();
            base.Init();
        }

        /// <summary>
        /// Wires this element to the current controller: it subscribes to the master, registers
        /// ports and the diagnostic address, and makes sure each I-Device transfer region has a
        /// controller component and a module.
        /// </summary>
        public void InitISlaveConfiguration()
        {
            try
            {
                // Without a master element there is no controller to register with, so the method
                // returns silently.
                if (FieldbusConfiguration?.MasterElement == null)
                {
                    return;
                }
                // The subscription target is taken from the I-Device slave element's fieldbus
                // configuration, not from this element's own.
                _profinetMasterElementSubscription = _profinetMasterElementSubscription ?? ((IVPProfinetMasterElement)IDeviceSlaveElement.FieldbusConfiguration.MasterElement).Subscribe(this);

                // Ports are registered before the diagnostic address is resolved, and
                // InitSubElements then binds every IO sub-item's variable and parameter
                // configuration to the diagnostic element found by SetDiagnosticAddress.
                InitializePortConfiguration();
                SetDiagnosticAddress();
                InitSubElements();
                
                var controllerCpu = (IVPCpuDevice)FieldbusConfiguration?.MasterElement?.ItemOwner.ItemOwner;
                if (controllerCpu == null)
                {
                    return;
                }
                // Only components whose data definition marks them as I-Device transfer regions
                // are considered; the controller-side mirrors carry a different type value and are
                // skipped.
                foreach (var transferRegionComponent in
                    OwnerDevice.Components
                               .OfType<IVPProfinetIdeviceComponent>()
                               .Where(c => c.ItemData.Definitions.GetValue("IDEVICE_COMPONENT_TYPE", "value") ==
                                           "ProfinetIDeviceTransferRegionComponent"))
                {
                    // A controller slot of -1 marks a region with no controller counterpart yet,
                    // so one is created and the two slot numbers are linked.
                    if (transferRegionComponent.SlotNumberController == -1)
                    {
                        var nextSlotnumber = VPProfinetHelper.GetNextTransferRegionSlotnumber(ControllerPlcAddressManager.CpuDevice);
                        // A region with input uses its input start and size, otherwise its output
                        // values. A device output becomes an Incoming region on the controller.
                        // For example, 4 output bytes reserve 4 Incoming bytes at the next free
                        // controller address.
                        var transferRegionData = new VPTransferRegionsData
                        {
                            DeviceStartAdress = (uint)(transferRegionComponent.HasInput ? transferRegionComponent.InputStartAddress : transferRegionComponent.OutputStartAddress),
                            IsDeviceOutput = transferRegionComponent.HasOutput,
                            Length = (uint)(transferRegionComponent.HasInput ? transferRegionComponent.ByteSizeInput : transferRegionComponent.ByteSizeOutput),
                            SlotNumber = nextSlotnumber,
                            ControllerStartAdress = ControllerPlcAddressManager.GetNextFreeStartAddress(transferRegionComponent.HasOutput ? EVPAccessType.Incoming : EVPAccessType.Outgoing, (uint)(transferRegionComponent.HasInput ? transferRegionComponent.ByteSizeInput : transferRegionComponent.ByteSizeOutput), 0)
                        };

                        // The device component records the controller slot, and the new controller
                        // component records the device's transfer-region slot, so each side can
                        // find the other later.
                        var uc = (VPProfinetIdeviceComponent) AddTransferRegionComponentToController(transferRegionData, nextSlotnumber);
                        transferRegionComponent.SlotNumberController = nextSlotnumber;
                        uc.TransferRegionSlotNumber = transferRegionComponent.TransferRegionSlotNumber;
                    }

                    // Single throws when no controller component, or more than one, sits at the
                    // linked slot. The catch below turns this into a VPSystemException.
                    var profinetControllerComponent = controllerCpu.Components.OfType<IVPProfinetIdeviceComponent>().Single(
                        c =>
                        c.SlotNumber ==
                        transferRegionComponent.SlotNumberController
                        && c.IsControllerDeviceComponent);
                    // Direction is read from the controller component: any output bytes make it an
                    // output submodule of that size, otherwise its input size is used.
                    var isOutput = profinetControllerComponent.ByteSizeOutput > 0;
                    var size = isOutput ? profinetControllerComponent.ByteSizeOutput : profinetControllerComponent.ByteSizeInput;
                    ((IVPPnDeviceSubmodule)profinetControllerComponent.MainSubModule).GsdmlSubModule =
                        VPProfinetIdeviceElementIo.CloneAndEditSubModuleItem(
                            GsdmlFile,
                            string.Format("TID_Name_IDevice_SubMod_{0}", profinetControllerComponent.SlotNumber), (ushort)size,
                            isOutput);

                    // Each region is wrapped in a module keyed by the controller component and its
                    // transfer-region slot, then initialized and appended to Modules.
                    var pnModul = new VPProfinetIdeviceModule(profinetControllerComponent, profinetControllerComponent.ModuleItem, profinetControllerComponent.TransferRegionSlotNumber);

                    pnModul.Initialize();
                    Modules.Add(pnModul);
                }
            }
            catch (Exception exceptionInfo)
            {
                // Every failure, including a VPSystemException, is logged and rethrown as a new
                // VPSystemException with localized text id 62400011, with the original as inner
                // exception.
                VPLoggingFunctions.Error(this, exceptionInfo);
                throw new VPSystemException(this, "InitISlaveConfiguration", VPProfinetLanguageManager.Instance.GetText(
                        62400011, "@Es liegt ein Fehler in der Transferbereichskonfiguration vor. Bitte Löschen Sie alle Transferregionen und legen sie neu an."), exceptionInfo);
            }
        }

        /// <summary>
        /// On a subnet change, ports and the diagnostic address are registered again with the
        /// controller that is now reachable. The master subscription is attempted again because no
        /// master may have existed earlier. Other messages go to the base class.
        /// </summary>
        public override void SendMessageToAllSubItems(uint messageId)
        {
            if ((uint)VPEventType.COMM_SUBNET_CHANGED == messageId)
            {
                InitializePortConfiguration();
                if (_diagnosticAddressIoElement != null && ControllerPlcAddressManager != null)
                {
                    // A fresh zero-length Incoming start address becomes the diagnostic address,
                    // replacing any earlier value.
                    _diagnosticAddressIoElement.DiagnosticAddress = (int) ControllerPlcAddressManager.GetNextFreeStartAddress(EVPAccessType.Incoming, 0, 0);
                }
                ControllerPlcAddressManager?.AppendNewItem((IVPBusComponent)ItemOwner, _diagnosticAddressIoElement);
              
                // The null-conditional chain leaves the field null when no master exists, so a
                // later subnet change can try again.
                _profinetMasterElementSubscription = _profinetMasterElementSubscription ?? ((IVPProfinetMasterElement)IDeviceSlaveElement.FieldbusConfiguration?.MasterElement)?.Subscribe(this);
            }
            else
            {
                base.SendMessageToAllSubItems(messageId);
            }
        }
        #endregion VPElement

        #region IVPProfinetControllerSlaveElement

        /// <summary>
        /// Adds a controller component and a wrapper module for one transfer region and returns the
        /// controller slot used, or -1 when no controller address manager is reachable.
        /// </summary>
        public int AddTransferRegion(VPTransferRegionsData transferRegion, int slotNumber)
        {
            VPProfinetIdeviceComponent profinetIdeviceDeviceComponent = null;

            try
            {
                if (ControllerPlcAddressManager == null)
                {
                    return -1;
                }

                // The controller slot comes from the controller CPU's next free transfer-region
                // slot, not from the slotNumber argument.
                var nextSlotNumber = VPProfinetHelper.GetNextTransferRegionSlotnumber(ControllerPlcAddressManager.CpuDevice);
                profinetIdeviceDeviceComponent = (VPProfinetIdeviceComponent)AddTransferRegionComponentToController(transferRegion, nextSlotNumber);

                // AddTransferRegionComponentToController attaches exactly one IO sub-object to the
                // component, so Single finds that element.
                var ioElement = profinetIdeviceDeviceComponent.SubItems.OfType<IVPElementIo>().Single();
                ioElement.ChildSlot = 1;

                // The first GSDML module serves as the module item. The submodule is then cloned
                // with length and an inverted direction: a device input becomes a controller
                // output.
                var allowsSubslotItem = GsdmlFile.Modules.First();

                ((IVPPnDeviceSubmodule)ioElement).GsdmlSubModule = VPProfinetIdeviceElementIo.CloneAndEditSubModuleItem(GsdmlFile, "0", (ushort)transferRegion.Length, !transferRegion.IsDeviceOutput);

                var pnModule = new VPProfinetIdeviceModule(profinetIdeviceDeviceComponent,
                    allowsSubslotItem,
                    transferRegion.SlotNumber);
                // Stores the device-side slot on the controller component, which
                // RemoveTransferRegion and InitISlaveConfiguration later use for matching.
                profinetIdeviceDeviceComponent.TransferRegionSlotNumber = transferRegion.SlotNumber;
                pnModule.Initialize();
                Modules.Add(pnModule);
                return nextSlotNumber;
            }
            catch (VPSystemException ex)
            {
                VPLoggingFunctions.Error(this, ex);
                throw;
            }
            catch (Exception ex)
            {
                // For other failures, a controller component that was already created is removed
                // again before the exception is wrapped with text id 62400011.
                if (profinetIdeviceDeviceComponent != null)
                {
                    RemoveTransferRegion(profinetIdeviceDeviceComponent);
                }

                VPLoggingFunctions.Error(this, ex);

                throw new VPSystemException(this, "AddTransferRegion", VPProfinetLanguageManager.Instance.GetText(
                        62400011, "@Es liegt ein Fehler in der Transferbereichskonfiguration vor. Bitte Löschen Sie alle Transferregionen und legen sie neu an."), ex);
            }
        }

        /// <summary>
        /// Removes the controller component and its module, then shifts every higher slot number
        /// down by one on all sides, so the slots stay contiguous and links between device and
        /// controller stay valid.
        /// </summary>
        public void RemoveTransferRegion(IVPProfinetIdeviceComponent transferRegionComponent)
        {
            ((IVPDevice)ControllerPlcAddressManager.CpuDevice).RemoveComponent((VPComponent)transferRegionComponent, true);

            // The module is matched by reference to the removed component.
            Modules.Remove(Modules.Find(m => m.Component == transferRegionComponent));

            // Module slots above the removed transfer-region slot move down; for example, with
            // modules at 1, 2 and 3 and slot 2 removed, module 3 becomes 2.
            foreach (var m in Modules.Where(m => m.Slot > transferRegionComponent.TransferRegionSlotNumber))
            {
                m.Slot--;
            }

            var ctrlCpu = ControllerPlcAddressManager.CpuDevice;
            // Other slave CPUs on the same fieldbus that point at controller slots above the
            // removed one have their links decremented; the owning device is excluded here.
            foreach (var cpu in FieldbusConfiguration.Slaves.OfType<IVPCpuDevice>().Where(c => c != OwnerDevice))
            {
                foreach (var profinetControllerComponent in cpu.Components.OfType<IVPProfinetIdeviceComponent>().Where(c => c.IsIDeviceComponent && c.SlotNumberController > transferRegionComponent.SlotNumber))
                {
                    profinetControllerComponent.SlotNumberController--;
                }
            }
            // Controller mirror components above the removed slot shift down, e.g. 6 becomes 5 and
            // 7 becomes 6 when 5 is removed.
            foreach (var profinetControllerComponent in ctrlCpu.Components.OfType<IVPProfinetIdeviceComponent>().Where(c => c.SlotNumber > transferRegionComponent.SlotNumber && c.IsControllerDeviceComponent))
            {
                profinetControllerComponent.SlotNumber--;
                // After the shift, if an owning-device I-Device component links to the new slot
                // number, the mirror's transfer-region slot is decremented as well.
                if (OwnerDevice.Components.OfType<IVPProfinetIdeviceComponent>().Any(c => c.IsIDeviceComponent && c.SlotNumberController == profinetControllerComponent.SlotNumber))
                {
                    profinetControllerComponent.TransferRegionSlotNumber--;
                }
            }
        }

        #endregion

        // Transferregions are IO-Components (Modules) in the Controller-PLC, combined with IO-Elements (Submodules) in a wrapper component
        // defining an Inputlength and an Outputlength.
        // These modules should be added an removed like (input and output) normal profinet modules from the controller.
        private IVPBusComponent AddTransferRegionComponentToController(VPTransferRegionsData transferRegionsData, int slotNumber)
        {
            // The component template is tagged as a controller transfer region, which keeps it out
            // of the I-Device filters used in InitISlaveConfiguration and Close.
            var transferRegionElementItemDataObject = VPProfinetHelper.GetElementItemDataObjectFromTemplate<IVPDataComponent>(
                new VPDataAccessorReadArguments
                {
                    Basetype = "profinetComponent",
                    Type = "profinetIDeviceComponent",
                    Group = "PROFINET"
                }, VPAccessorDataContext.EVPDataSourceBaseContext.Component);
            transferRegionElementItemDataObject.Definitions.SetValue("IDEVICE_COMPONENT_TYPE", "value",
                "ProfinetControllerTransferRegionComponent");

            // The IO element template becomes the single submodule of the new component.
            var subObjectDataObject = VPProfinetHelper.GetElementItemDataObjectFromTemplate<IVPDataElement>(
                new VPDataAccessorReadArguments
                {
                    Basetype = "elementIDevice",
                    Class = "element",
                    Group = "IO"
                }, VPAccessorDataContext.EVPDataSourceBaseContext.ElementTemplate);

            EVPAccessType addressRegionType;

            // Only one direction gets sizes, in bytes and in bits. For example, a 4-byte device
            // input sets byteSizeOutput 4 and bitSizeOutput 32, and reserves an Outgoing region.
            if (!transferRegionsData.IsDeviceOutput)
            {
                // Input of the device = Output of the controller subcomponent
                transferRegionElementItemDataObject.Definitions.SetValue("byteSizeOutput", "value", transferRegionsData.Length);
                transferRegionElementItemDataObject.Definitions.SetValue("bitSizeOutput", "value", transferRegionsData.Length * 8);
                addressRegionType = EVPAccessType.Outgoing;
            }
            else
            {
                // Output of the device = Input of the controller subcomponent
                transferRegionElementItemDataObject.Definitions.SetValue("byteSizeInput", "value", transferRegionsData.Length);
                transferRegionElementItemDataObject.Definitions.SetValue("bitSizeInput", "value", transferRegionsData.Length * 8);
                addressRegionType = EVPAccessType.Incoming;
            }

            IVPBusComponent component = null;

            try
            {
                // The sub-object is attached before AddComponent, so the component is created with
                // its IO element already present.
                transferRegionElementItemDataObject.SubObjects.Add(subObjectDataObject);

                component = (IVPBusComponent) ControllerPlcAddressManager.CpuDevice.AddComponent(transferRegionElementItemDataObject, slotNumber);
          
                // When the CPU rejects the component, null is returned and no address is reserved.
                if (component == null)
                {
                    return null;
                }

                // Reserve address in the master device
                ControllerPlcAddressManager.ApplyAddress(transferRegionsData.ControllerStartAdress,
                    addressRegionType, component);
            }
            catch(Exception e)
            {
                // If reserving the address fails after the component was added, the component is
                // removed again. Only the message text of the original exception is carried into
                // the new VPSystemException.
                if (component != null)
                {
                    ControllerPlcAddressManager.CpuDevice.RemoveComponent((VPComponent)component, true);
                }

                throw new VPSystemException(this, "VPProfinetSlaveElement::AddTransferRegionComponentToController", e.Message);
            }

            return component;
        }
        #region private functions

        /// <summary>
        /// Creates one port element per access-point subslot item when the current number of port
        /// sub-items differs from that count; when they match, nothing is created.
        /// </summary>
        private void CreatePortElements()
        {
            var count = AccessPointItem.SubSlotItems.Count;
            if (SubItems.OfType<IVPProfinetPortElement>().Count() != count)
            {
                for (var index = 0; index < count; index++)
                {
                    // The pattern match skips a factory result that is null or not a
                    // VPProfinetPortElement.
                    if (CreatePortElement() is VPProfinetPortElement portElement)
                    {
                        // Child slots are numbered from 3 upward: index 0 gets 3, index 1 gets 4.
                        portElement.OnBoardValues.VBusChildSlot = index + 3;
                        SubItems.Add(portElement);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs port elements with subslot items that have a configuration, by position. Ports
        /// past the end of that list keep their captions and are not registered.
        /// </summary>
        private void InitializePortConfiguration()
        {
            var portElements = SubItems.OfType<IVPProfinetPortElement>().ToList();
            var subslotItems = AccessPointItem.SubSlotItems.Where(subslotItem => subslotItem.SubSlotConfigurationItem != null).ToList();

            var index = 0;
            foreach (var portElement in portElements)
            {
                if (subslotItems.Count > index)
                {
                    var subslotItem = subslotItems[index];
                    portElement.SlotCaption = subslotItem.Name;
                    portElement.PortCaption = subslotItem.SubSlotConfigurationItem.Name;

                    // Registration is skipped when no controller address manager is reachable, but
                    // captions are still set.
                    ControllerPlcAddressManager?.AppendNewItem((IVPBusComponent)ItemOwner, portElement);
                }

                index++;
            }
        }

        /// <summary>
        /// The template data is cloned into the project context, so each port gets its own data
        /// object instead of sharing the template.
        /// </summary>
        private IVPProfinetPortElement CreatePortElement()
        {
            var elementItemDataObject = VPProfinetHelper.GetElementItemDataObjectFromTemplate<IVPDataElement>(
                new VPDataAccessorReadArguments
                              {
                                  Type = "cpElementPnPort",
                                  Sort = "template",
                                  Name = "cpElementPnPort"
                              }, VPAccessorDataContext.EVPDataSourceBaseContext.ElementTemplate).Clone(VPAccessorDataContext.EVPDataSourceBaseContext.Project, true);

            elementItemDataObject.Status = EVPItemStatus.Physical;
            return (IVPProfinetPortElement)VPItemFactory.Instance.CreateItem(this, elementItemDataObject, OwnerProject);
        }

        /// <summary>
        /// Takes the first IO sub-item as the diagnostic element, gives it a new Incoming address
        /// only while it holds the unassigned marker -1, and registers it with the controller's
        /// address manager.
        /// </summary>
        private void SetDiagnosticAddress()
        {
            _diagnosticAddressIoElement = SubItems.OfType<IVPElementIo>().FirstOrDefault();

            if (_diagnosticAddressIoElement != null)
            {
                if (_diagnosticAddressIoElement.DiagnosticAddress == -1)
                {
                    _diagnosticAddressIoElement.DiagnosticAddress = (int)ControllerPlcAddressManager.GetNextFreeStartAddress(EVPAccessType.Incoming, 0, 0);
                }
                ControllerPlcAddressManager.AppendNewItem((IVPBusComponent)ItemOwner, _diagnosticAddressIoElement);
            }
        }

        /// <summary>
        /// Builds an IO element with zero input and output sizes in slot 1. Its diagnostic address
        /// starts at -1, so SetDiagnosticAddress assigns a real address later.
        /// </summary>
        private void CreateDiagnosticAddressIoElement()
        {
            var ioDataItem = VPProfinetHelper.GetElementItemDataObjectFromTemplate<IVPDataElement>(
                new VPDataAccessorReadArguments
                              {
                                  Basetype = "elementIo",
                                  Type = "elementIo",
                                  Group = "IO"
                              }, VPAccessorDataContext.EVPDataSourceBaseContext.ElementTemplate);

            ioDataItem.Definitions.SetValue("bitSizeInput", "value", 0);
            ioDataItem.Definitions.SetValue("byteSizeInput", "value", 0);
            ioDataItem.Configurations.SetValue("inputStartAddress", "value", 0);
            ioDataItem.Definitions.SetValue("bitSizeOutput", "value", 0);
            ioDataItem.Definitions.SetValue("byteSizeOutput", "value", 0);
            ioDataItem.Configurations.SetValue("outputStartAddress", "value", 0);
            ioDataItem.Configurations.SetValue("slotNo", "value", 1);
            ioDataItem.Definitions.SetValue("isDiagnosticAddress", "value", 0);
            ioDataItem.Configurations.SetValue("diagnosticAddress", "value", -1);
            ioDataItem.Configurations.SetValue("Comment", "value", string.Empty);
            ioDataItem.Configurations.SetValue("name", "value", "PROFINET iDevice");

            _diagnosticAddressIoElement = (IVPElementIo)VPItemFactory.Instance.CreateItem(this, ioDataItem, OwnerProject);
            // The comment set in the data template is replaced after creation with a fixed marker
            // text.
            _diagnosticAddressIoElement.ItemData.Configurations.SetValue("Comment", "value", "PnControllerSlaveElementDiagnosticAddress");

            SubItems.Add((VPItem)_diagnosticAddressIoElement);

            // ChildSlot is set to -1 after the element is added to SubItems. InitSubElements then
            // binds all IO sub-items to this new element.
            _diagnosticAddressIoElement.ChildSlot = -1;
            InitSubElements();
        }
        #endregion

        /// <summary>
        /// The base result is combined with the sub-items' results. The first sub-item whose
        /// Exchange fails returns false at once, and Any stops there, so later sub-items are not
        /// exchanged. A failed validation also gives false, but only after all exchanges ran.
        /// </summary>
        public override bool Exchange()
        {
            var result = base.Exchange();

            if (SubItems.OfType<IVPExchangeable>().Any(elem => !elem.Exchange()))
            {
                VPLoggingFunctions.Write(this, "Exchanging any parameter data of component " + Name + " is failed", VPLogCategory.Diagnose);
                return false;
            }

            if (!ItemData.Validate(SubItems.Cast<VPElement>()))
            {
                VPLoggingFunctions.Write(this, "Validate of Profinet Controller Slave collection " + Name + " is failed", VPLogCategory.Diagnose);
                result = false;
            }

            return result;
        }

         /// <summary>
         /// Moves the transfer regions to another controller. Modules are cleared, and each
         /// I-Device component on the previous controller gets a new region. Start addresses are
         /// taken from newController, while AddTransferRegion places the component through the
         /// address manager of the current master element, so the two agree only when that master
         /// belongs to newController.
         /// </summary>
         public void ChangeIoSystem(IVPCpuDevice previousController, IVPCpuDevice newController)
         {
             try
             {
                 _profinetMasterElementSubscription = _profinetMasterElementSubscription ?? ((IVPProfinetMasterElement)IDeviceSlaveElement.FieldbusConfiguration.MasterElement).Subscribe(this);

                 Modules.Clear();
                 foreach (var profinetControllerComponent in previousController.Components.OfType<IVPProfinetIdeviceComponent>().Where(c => c.IsIDeviceComponent))
                 {
                     // Output size wins when the component has output; otherwise its input size is
                     // used.
                     var datssize = (uint)(profinetControllerComponent.HasOutput ? profinetControllerComponent.ByteSizeOutput : profinetControllerComponent.ByteSizeInput);
                     var transferRegionsData = new VPTransferRegionsData
                     {
                         IsDeviceOutput = profinetControllerComponent.HasOutput,
                         Length = datssize,
                         SlotNumber = profinetControllerComponent.TransferRegionSlotNumber,
                         ControllerStartAdress = newController.AddressManager.GetNextFreeStartAddress(profinetControllerComponent.HasOutput ? EVPAccessType.Incoming : EVPAccessType.Outgoing, datssize, 0),
                     };

                     // AddTransferRegion returns -1 when no controller is reachable, and that
                     // value is stored as the link unchanged.
                     var slotNumber = this.AddTransferRegion(transferRegionsData, profinetControllerComponent.TransferRegionSlotNumber);
                     profinetControllerComponent.SlotNumberController = slotNumber;
                 }

                 InitializePortConfiguration();
                 SetDiagnosticAddress();
             }
             catch (VPSystemException)
             {
                 throw;
             }
             catch (Exception ex)
             {
                 throw new VPSystemException(this, "VPPRofinetControllerSlaveElement::ChangeIoSystem", VPProfinetLanguageManager.Instance.GetText(62400015),ex);
             }
         }

        /// <summary>
        /// Releases everything this element holds on the controller. Addresses of all sub-elements
        /// are freed and reset, and the controller mirror of each I-Device transfer region is
        /// removed. Nothing happens when no controller is reachable, and the subscription is then
        /// not disposed here.
        /// </summary>
        public override void Close()
        {
            if(ControllerPlcAddressManager == null) return;

            foreach (var item in SubItems.OfType<IVPElement>())
            {
                this.ControllerPlcAddressManager.RemoveAddressesByType(item, EVPAccessType.Incoming);
                this.ControllerPlcAddressManager.RemoveAddressesByType(item, EVPAccessType.Outgoing);
                
                switch (item)
                {
                    case IVPElementIo ioElement:
                        // The chained assignment clears both start addresses, and -1 restores the
                        // unassigned diagnostic marker.
                        ioElement.InputStartAdress = ioElement.OutputStartAdress = 0;
                        ioElement.DiagnosticAddress = -1;
                        break;
                    case IVPProfinetPortElement cpElement:
                        (cpElement as IVPElementCp).OnBoardValues.VBusInputAdress = (cpElement as IVPElementCp).OnBoardValues.VBusOutputAdress = 0;
                        break;
                }
            }

            var ctrlCpu = ControllerPlcAddressManager.CpuDevice;

            foreach (var profinetIdeviceComponent in OwnerDevice.Components.OfType<IVPProfinetIdeviceComponent>().Where(c => c.ItemData.Definitions.GetValue("IDEVICE_COMPONENT_TYPE", "value") == "ProfinetIDeviceTransferRegionComponent"))
            {

                // A transfer region whose controller mirror is missing is logged and skipped, so
                // the remaining regions are still removed.
                var profinetControllerComponent = ctrlCpu.Components.OfType<IVPProfinetIdeviceComponent>().SingleOrDefault(c => c.SlotNumber == profinetIdeviceComponent.SlotNumberController && c.IsControllerDeviceComponent);
                if (profinetControllerComponent == null)
                {
                    VPLoggingFunctions.Error(this, $"Missing Controller Element for Slot{profinetIdeviceComponent.SlotNumber}, Controller Slot {profinetIdeviceComponent.SlotNumberController}");
                    continue;
                }
                // The component is removed from the CPU first, and then all of its addresses are
                // released.
                ctrlCpu.RemoveComponent((VPComponent)profinetControllerComponent, true);
                ControllerPlcAddressManager.RemoveAddresses(profinetControllerComponent, null, true);
            }
            _profinetMasterElementSubscription?.Dispose();
        }

        /// <summary>
        /// Disposing the element also ends the master subscription; the null-conditional call
        /// covers the case where no subscription was made.
        /// </summary>
        protected override void OnDispose()
        {
            _profinetMasterElementSubscription?.Dispose();
        }

        /// <summary>
        /// Every IO sub-item gets new variable and parameter configurations built around the
        /// diagnostic element rather than around the item itself.
        /// </summary>
        private void InitSubElements()
        {
            foreach (var io in SubItems.OfType<IVPElementIo>())
            {
                if (io.ElemVariables != null)
                {
                    io.ElemVariables.VariablesConfiguration = new S7System.S7VariableTable.S7VariablesConfiguration(_diagnosticAddressIoElement);
                }

                if (io.ElemParameter != null)
                {
                    io.ElemParameter.ParameterConfiguration = new S7System.S7Configuration.Implementations.VPS7ParameterConfiguration(_diagnosticAddressIoElement);
                }
            }
        }

        public override string SubnetInterfaceName => IDevicePnController.InterfaceName;

        public override IPAddress IpAddress => IDevicePnController.IpAddress;

        /// <summary>
        /// Only notifications sent by a master element are inspected; all others go straight to the
        /// base class. For master events, Item3 is cast to property-change arguments, which throws
        /// if another argument type arrives.
        /// </summary>
        public override void OnNext(Tuple<object, EVPObjectAction, EventArgs> value)
        {
            if (!(value.Item1 is IVPProfinetMasterElement))
            {
                base.OnNext(value);
                return;
            }

            var args = (VPPropertyValueChangedEventArgs<object>)value.Item3;
            var propertyName = args.PropertyName;

            switch (propertyName)
            {
                // A master InterfaceName change flows through DnsDeviceName into the PN controller
                // and the base element, before the base class also handles the event.
                case "InterfaceName":
                    DnsDeviceName = (string)args.NewValue;
                    break;
            }

            base.OnNext(value);
        }

        #region Creator
        /// <summary>
        /// Builds this element only for data items whose type is ProfinetControllerSlaveElement,
        /// and returns null for null data or any other type.
        /// </summary>
        private sealed class VPProfinetControllerSlaveElementCreator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                {
                    return null;
                }

                if (data.ItemType.Value == "ProfinetControllerSlaveElement")
                {
                    return new VPProfinetControllerSlaveElement(owner, data, ownerProject);
                }

                return null;
            }
        }
        #endregion Creator
    }
}
