/*
 * Models a PROFINET IDevice slave element that sits beside a controller slave element under a CPU
 * device. A nested creator builds it only for matching item data. The constructor reads an access
 * point from a GSDML file and sets device defaults. Init then either creates a diagnostic-address
 * IO element for new items or finds it again by its Comment marker for loaded items, and registers
 * addresses. InitializeAddressRanges turns the CPU's IDevice components into modules. Exchange
 * forwards to sub-items and validates, and Close removes IO elements and IDevice components along
 * with their addresses.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.IDevice
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fieldbus.VPGsdmlParser.Model.GsdmlFile;
    using Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
    using Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
    using S7System.S7Configuration.Implementations;
    using S7System.S7VariableTable;
    using VPSystem.VPManagement;
    using VPSystem.VPManagement.Logging;
    using VPSystem.VPObjects;
    using VPSystem.VPObjects.Bus;
    using VPSystem.VPObjects.VPComponents;
    using VPSystem.VPObjects.VPComponents.Interfaces;
    using VPSystem.VPObjects.VPData;
    using VPSystem.VPObjects.VPElements;
    using VPSystem.VPObjects.VPFactories;
    using VPSystem.VPObjects.VPModuls;
    using VPSystem.VPObjects.VPProjectManagement;
    using VPSystem.VPTypes.Enumeration;
    using VPSystem.VPTypes.Enumeration.Hardware;
    using Implementations;

    internal sealed class VPProfinetIdeviceSlaveElement : VPProfinetSlaveElement, IVPProfinetIdeviceSlaveElement
    {
        #region Fields

        /// <summary>
        /// Marker written into the Comment configuration of the diagnostic IO element, so Init can
        /// find that element again among the sub-items when a saved item is loaded.
        /// </summary>
        private static readonly string PnControllerSlaveElementDiagnosticAddressIdentifier = "PnControllerSlaveElementDiagnosticAddress";

        private static readonly string CommentConfigurationEntry = "Comment";

        /// <summary>
        /// Set by CreateDiagnosticAddressIoElement for new items or looked up in Init otherwise;
        /// InitSubElements passes it to every IO sub-item, so it must be assigned first.
        /// </summary>
        private IVPElementIo _diagnosticAddressIoElement;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The name comes from the owner's owner when that is an IVPDevice, otherwise from the base
        /// class, so it follows the device rather than any stored value.
        /// </summary>
        public override string DeviceName
        {
            get
            {
                var deviceItem = this.ItemOwner.ItemOwner as IVPDevice;
                return deviceItem != null ? deviceItem.Name : base.DeviceName;
            }

            set
            {
            }
        }

        public override string DnsDeviceName { get; set; }

        public VPProfinetIdeviceConfiguration TransferRegionConfiguration { get; }

        public static bool RegisterCreator()
        {
            return VPItemFactory.Instance.RegisterCreator(new VPProfinetIdeviceSlaveElementCreator());
        }

        /// <summary>
        /// Reaches the master's fieldbus configuration through the sibling controller slave
        /// element, and needs that sibling to exist because the cast result is dereferenced
        /// directly.
        /// </summary>
        public IVPFieldbusConfiguration MasterFieldbusConfiguration
        {
            get
            {
                return ((IElemFieldbusSlave)this.ControllerPlcSlaveElement).FieldbusConfiguration?.MasterElement?.FieldbusConfiguration;
            }
        }

        public IVPProfinetControllerSlaveElement ControllerPlcSlaveElement
        {
            // SingleOrDefault gives null when no sibling controller slave element exists, and
            // throws when there is more than one.
            get { return this.ItemOwner.SubItems.OfType<IVPProfinetControllerSlaveElement>().SingleOrDefault(); }
        }

        public override IEnumerable<IVPElementPort> Ports
        {
            get
            {
                // Materialised with ToList, so callers get a snapshot of the port sub-items.
                return this.SubItems
                    .OfType<IVPElementPort>()
                    .ToList();
            }
        }

        #endregion Properties

        #region Sub-Classes

        private sealed class VPProfinetIdeviceSlaveElementCreator : VPItemFactoryCreator
        {
            #region Methods

            /// <summary>
            /// Returns null unless the data is present, the GSDML file's first device is non-null,
            /// and type, base type and group all match the IDevice master module.
            /// </summary>
            public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                {
                    return null;
                }

                const string deviceReadArgument = "GsdmlIDevicePnController.xml";
                VPGsdmlFile gsdmlFile = VPGsdmlFileManager.Instance.ExistsGsdmlFile(deviceReadArgument);

                if (gsdmlFile.Devices.First() == null)
                {
                    return null;
                }

                // The group is compared with the literal without regard to case, so this
                // condition matches when the two strings are equal after ignoring case.
                if (data.ItemType.Value == "ProfinetIDeviceMasterModule" &&
                    data.ItemBaseType.Value == "ProfinetIDeviceMasterModule" &&
                    string.Equals(data.ItemGroup.Value, "ProfinetIDeviceMasterModule", StringComparison.OrdinalIgnoreCase))
                {
                    return new VPProfinetIdeviceSlaveElement(owner, data, ownerProject);
                }

                return null;
            }

            #endregion Methods
        }

        #endregion Sub-Classes

        #region Constructors

        // ReSharper disable once TooManyDependencies
        public VPProfinetIdeviceSlaveElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
        {
            // Reads a different GSDML file than the creator checks; the access point is picked
            // from it by a fixed module ident number.
            const string deviceReadArgument = "GsdmlIdeviceMasterConfiguration.xml";
            VPGsdmlFile gsdmlFile = VPGsdmlFileManager.Instance.ExistsGsdmlFile(deviceReadArgument);

            this.AccessPointItem = gsdmlFile.Devices.FirstOrDefault(accPointItem => accPointItem.ModuleIdentNumber == 0xA098C80);

            // Without a matching access point the remaining defaults stay unset, and Init then
            // skips all its own setup.
            if (this.AccessPointItem == null)
            {
                return;
            }

            this.GsdmlFile = this.AccessPointItem.OwnerGsdmlFile;
            this.SlotNumber = (byte)this.AccessPointItem.FixedInSlot;

            this.TransferRegionConfiguration = new VPProfinetIdeviceConfiguration(this);

            this.VendorId = this.GsdmlFile.DeviceIdentity.VendorIdAsValue;
            this.DeviceId = this.GsdmlFile.DeviceIdentity.DeviceIdAsValue;
            this.DeviceIpAddress = "192.168.10.253";
            this.DeviceType = this.AccessPointItem.DeviceType;

            this.DeviceNumber = 127;
            this.ReductionRatio = 2;
            // Allowed reduction ratios are the powers of two from 1 to 512, with 2 as the default.
            this.ReductionRatios = new List<uint>
            {
                1, 2, 4, 8, 16, 32, 64, 128, 256, 512
            };

            this.SupportedCycleTimes = CalculateSupportedCycleTimes(this.AccessPointItem);
            this.MinCycleTimeFactor = 2;

            // Creates one port element, so a fresh IDevice gets a single port in child slot 3.
            this.CreatePortElements(1);
        }

        private static List<uint> CalculateSupportedCycleTimes(VPDeviceAccessPointItem deviceAccessPointItem)
        {
            // Keeps only the cycle times at or above a floor of MinDeviceInterval times 31.5,
            // truncated to whole thousands. For example, 64 gives 2016, which becomes 2 and then
            // 2000, so nine entries remain from 2000 up. A value of 32 gives a floor of 1000 and
            // keeps all ten.
            return new List<uint> { 1000, 2000, 4000, 8000, 16000, 32000, 64000, 128000, 256000, 512000 }.Where(cycleTime => ((int)((deviceAccessPointItem.MinDeviceInterval * 31.5) / 1000.0)) * 1000 <= cycleTime).ToList();
        }

        private UInt16 GetNextFreeUpperPnAdress()
        {
            return 127;
        }

        #endregion Constructors

        #region Methods

        public override void Init()
        {
            // All setup depends on the access point found in the constructor, but base.Init runs
            // in every case.
            if (this.AccessPointItem != null)
            {
                this.OrderNumber = this.AccessPointItem.ModulInfo.OrderNumber;
                this.HardwareRelease = this.AccessPointItem.ModulInfo.HardwareRelease;
                this.SoftwareRelease = this.AccessPointItem.ModulInfo.SoftwareRelease;

                this.InitParameterConfiguration();

                if (this.ItemData.Status == EVPItemStatus.New)
                {
                    // A new item gets a fresh diagnostic IO element whose address is the next free
                    // input start address. It is then registered with the owning device's address
                    // manager, and the port addresses are reset.
                    this.CreateDiagnosticAddressIoElement();
                    this._diagnosticAddressIoElement.DiagnosticAddress = (UInt16)this.OwnerDevice.AddressManager.GetNextFreeStartAddress(EVPAccessType.Input, 0);

                    this.OwnerDevice.AddressManager.AppendNewItem((IVPBusComponent)this.ItemOwner, this._diagnosticAddressIoElement);

                    this.InitIdevicePortConfiguration(true);
                }
                else
                {
                    // Single throws unless exactly one IO sub-item carries the diagnostic marker
                    // in its Comment configuration.
                    this._diagnosticAddressIoElement = this.SubItems.OfType<IVPElementIo>().Single(
                        e => e.ItemData.Configurations.GetValue(CommentConfigurationEntry, "value") == PnControllerSlaveElementDiagnosticAddressIdentifier);

                    this.InitSubElements();
                }

                // The slave's own diagnostic address is copied from the IO element in both
                // branches.
                this.DiagnosticAddress = (UInt16)this._diagnosticAddressIoElement.DiagnosticAddress;
            }

            base.Init();
        }

        public void InitializeAddressRanges()
        {
            // Re-registers the ports with the address manager but keeps their existing input
            // addresses.
            this.InitIdevicePortConfiguration(false);

            var listOfComponents = ((IVPCpuDevice)this.ItemOwner.ItemOwner).Components.OfType<VPProfinetIdeviceComponent>().Where(c => c.IsIDeviceComponent);
            foreach (var component in listOfComponents)
            {
                bool outputExists = component.ByteSizeOutput > 0;
                // The module size is the output byte count when there is any output, otherwise the
                // input byte count. For example, output 0 and input 8 gives an input module of 8
                // bytes.
                int moduleSize = outputExists ? component.ByteSizeOutput : component.ByteSizeInput;

                ((IVPPnDeviceSubmodule)(component.MainSubModule)).GsdmlSubModule = VPProfinetIdeviceElementIo.CloneAndEditSubModuleItem(this.GsdmlFile, $"TID_Name_IDevice_SubMod_{component.SlotNumber + 1000}", (ushort)moduleSize, outputExists);

                var module = new VPProfinetIdeviceModule(component, component.ModuleItem, component.TransferRegionSlotNumber);
                module.Initialize();

                this.Modules.Add(module);
            }

            // Controller-side ISlave configuration and sub-element setup run only after every
            // module has been added.
            this.ControllerPlcSlaveElement.InitISlaveConfiguration();

            this.InitSubElements();
        }

        public override void AppendComponent(object component)
        {
        }

        public override bool Exchange()
        {
            bool success = base.Exchange();

            // Any stops at the first sub-item whose Exchange returns false, so later sub-items are
            // not exchanged in that call. isOkay is true exactly when such a failure occurred.
            var isOkay = this.SubItems
                .OfType<IVPExchangeable>()
                .Any(elem => !elem.Exchange());

            if (isOkay)
            {
                VPLoggingFunctions.Write(this, "Exchanging any parameter data of component " + this.Name + " is failed", VPLogCategory.System);

                return false;
            }

            // Validation runs only when all sub-items exchanged successfully, and its failure
            // turns an otherwise successful result into false.
            if (!this.ItemData.Validate(this.SubItems.Cast<VPElement>()))
            {
                VPLoggingFunctions.Write(this, "Validate of Profinet IDevice Slave collection " + this.Name + " is failed", VPLogCategory.System);

                success = false;
            }

            return success;
        }

        public override void Close()
        {
            // Cleanup happens only when the owner is a PROFINET slave component; otherwise nothing
            // is removed.
            var parent = this.ItemOwner as IVPProfinetSlaveComponent;

            if (parent != null)
            {
                foreach (var ioElement in this.SubItems.OfType<IVPElementIo>())
                {
                    this.RemoveSingleElement(parent, ioElement);
                }

                // Each IDevice component of the owning device is removed and its addresses are
                // released.
                foreach (var component in this.OwnerDevice.Components.OfType<IVPProfinetIdeviceComponent>().Where(c => c.IsIDeviceComponent))
                {
                    this.OwnerDevice.RemoveComponent((VPComponent)component, true, false);
                    this.OwnerDevice.AddressManager.RemoveAddresses(component);
                }
            }
        }

        private void InitIdevicePortConfiguration(bool resetAddresses)
        {
            var portElements = this.SubItems.OfType<IVPProfinetPortElement>().ToList();
            // Only subslots that have a configuration item take part, and they are paired with
            // port elements by position. Ports beyond the last subslot keep their captions but are
            // still registered.
            var subslotItems = this.AccessPointItem.SubSlotItems
                .Where(subslotItem => subslotItem.SubSlotConfigurationItem != null).ToList();

            int i = 0;
            foreach (var portElement in portElements)
            {
                if (subslotItems.Count > i)
                {
                    VPSubslotItem subSlotItem = subslotItems[i];

                    portElement.SlotCaption = subSlotItem.Name;
                    portElement.PortCaption = subSlotItem.SubSlotConfigurationItem.Name;
                }

                if (resetAddresses)
                {
                    // Only a new item's Init passes true, which gives each port the next free
                    // input start address before it is registered.
                    portElement.OnBoardValues.VBusInputAdress = (int)this.OwnerDevice.AddressManager.GetNextFreeStartAddress(EVPAccessType.Input, 0);
                }

                this.OwnerDevice.AddressManager.AppendNewItem((IVPBusComponent)this.ItemOwner, portElement);

                i++;
            }
        }

        internal void CreatePortElements(ushort defaultPortCount)
        {
            // Returns early only when the port count equals the requested count exactly; any other
            // count adds that many more ports.
            if (this.SubItems.OfType<IVPProfinetPortElement>().Count() == defaultPortCount)
            {
                return;
            }

            // ReSharper disable once ForCanBeConvertedToForeach
            for (int i = 0; i < defaultPortCount; i++)
            {
                var profinetPortElement = this.CreatePortElement() as VPProfinetPortElement;

                if (profinetPortElement != null)
                {
                    // OnBoardWert des Elements auf den richtigen Slot setzen. 0:SlotNummer = 3, 1:SlotNummer = 4, ...
                    profinetPortElement.OnBoardValues.VBusChildSlot = i + 3;

                    this.SubItems.Add(profinetPortElement);
                }
            }
        }

        private IVPProfinetPortElement CreatePortElement()
        {
            // Port elements are cloned from the element template and marked New before the factory
            // builds them with this element as owner.
            var templateReadArgs = new VPDataAccessorReadArguments { Type = "cpElementPnPort", Sort = "template", Name = "cpElementPnPort" };

            IVPItemDataObject dataObject = VPProfinetHelper.GetElementItemDataObjectFromTemplate<IVPDataElement>(templateReadArgs, VPAccessorDataContext.EVPDataSourceBaseContext.ElementTemplate).Clone();
            dataObject.Status = EVPItemStatus.New;

            return (IVPProfinetPortElement)VPItemFactory.Instance.CreateItem(this, dataObject, this.OwnerProject);
        }

        private void CreateDiagnosticAddressIoElement()
        {
            const string iodataitem = @"elementIo";
            var templateReadArgs = new VPDataAccessorReadArguments { Basetype = iodataitem, Type = iodataitem, Group = "IO" };

            var itemData = VPProfinetHelper.GetElementItemDataObjectFromTemplate<IVPDataElement>(templateReadArgs, VPAccessorDataContext.EVPDataSourceBaseContext.ElementTemplate);
            // The template starts with zero sizes and start addresses, slot 1, and diagnostic
            // address -1, and the Comment entry is cleared.
            itemData.Definitions.SetValue("bitSizeInput", "value", 0);
            itemData.Definitions.SetValue("byteSizeInput", "value", 0);
            itemData.Configurations.SetValue("inputStartAddress", "value", 0);
            itemData.Definitions.SetValue("bitSizeOutput", "value", 0);
            itemData.Definitions.SetValue("byteSizeOutput", "value", 0);
            itemData.Configurations.SetValue("outputStartAddress", "value", 0);
            itemData.Configurations.SetValue("slotNo", "value", 1);
            itemData.Definitions.SetValue("isDiagnosticAddress", "value", 0);
            itemData.Configurations.SetValue("diagnosticAddress", "value", -1);
            itemData.Configurations.SetValue("Comment", "value", string.Empty);

            this._diagnosticAddressIoElement = (IVPElementIo)VPItemFactory.Instance.CreateItem(this, itemData, this.OwnerProject);

            // The marker is written after the factory call, onto the created element's item data,
            // which is where Init's lookup reads it on reload.
            this._diagnosticAddressIoElement.ItemData.Configurations.SetValue(CommentConfigurationEntry, "value", PnControllerSlaveElementDiagnosticAddressIdentifier);

            var itemOwner = this.ItemOwner as IVPBusComponent;

            // The display name uses the owner's slot number, so slot 1 yields "X1 PROFINET
            // IDevice".
            this._diagnosticAddressIoElement.ItemData.Configurations.SetValue("name", "value", $"X{itemOwner.SlotNumber} PROFINET IDevice");

            this.SubItems.Add((VPItem)this._diagnosticAddressIoElement);
            this._diagnosticAddressIoElement.ChildSlot = -1;

            // Runs here because the diagnostic element field was just assigned and InitSubElements
            // builds every configuration from it.
            this.InitSubElements();
        }

        private void InitSubElements()
        {
            foreach (var ioElement in this.SubItems.OfType<IVPElementIo>())
            {
                if (ioElement.ElemVariables != null)
                {
                    // Variable and parameter configurations of every IO sub-item are built on the
                    // diagnostic element, not on the sub-item itself.
                    ioElement.ElemVariables.VariablesConfiguration = new S7VariablesConfiguration(this._diagnosticAddressIoElement);
                }

                if (ioElement.ElemParameter != null)
                {
                    ioElement.ElemParameter.ParameterConfiguration = new VPS7ParameterConfiguration(this._diagnosticAddressIoElement);
                }
            }
        }

        #endregion Methods
    }
}
