using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.Base.Subnet;
using Pelnolia.Fieldbus.Base.Subnet.Ethernet;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.S7VariableTable;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPDocument.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    /// <summary>
    /// PROFINET IO system of one master element: its Ethernet subnet, its slave devices and
    /// their PROFINET stations.
    /// </summary>
    public class VPProfinetConfiguration : VPFieldbusConfiguration
    {
        /// <summary>
        /// Start of the diagnostic addresses of new PROFINET items; the input image searches
        /// downward from here for the first free byte.
        /// </summary>
        public const int BaseDiagnosticAddress = 2047;

        private readonly List<VPDevice> _slaves = new List<VPDevice>();
        private readonly VPProfinetMasterElement _masterElement;
        private VPProfinetSdbManager _sdbManager;

        public VPProfinetConfiguration(VPProfinetMasterElement masterElement)
        {
            _masterElement = masterElement;
            MasterElement = masterElement;
            // Slaves is the _slaves list itself, so every change made here is visible through
            // Slaves.
            Slaves = _slaves;
            Subnet = VPSubnetToolbox.SubnetFactoryManagerInstance.CreateEthernetIpSubnet(masterElement);
            Subnet.Initialize(100, "PROFINET-IO-System");
        }

        /// <summary>
        /// A controller outside any project, used for the PROFINET configuration of a SLIO CPU.
        /// </summary>
        public static VPProfinetMasterElement CreateVirtualPnController()
        {
            // Belongs to no configuration or subnet, and starts with an empty device list.
            return new VPProfinetMasterElement
            {
                InterfaceName = "pn-io",
                IoCycle = 1000,
                IoCycles = new List<ushort> { 1000 },
                IpAddress = System.Net.IPAddress.Parse("192.168.0.1"),
                RouterAddress = System.Net.IPAddress.Parse("192.168.0.1"),
                SubnetMask = System.Net.IPAddress.Parse("255.255.255.0"),
                Devices = new List<IVPPnDevice>()
            };
        }

        public override EVPFieldbusType FieldbusType => EVPFieldbusType.ftPNETIO;

        public override bool SupportDiagnosticAddress => true;

        public IVPEthernetIpSubnet ConnectedIpSubnet => Subnet as IVPEthernetIpSubnet;

        /// <summary>
        /// The PROFINET stations (slave elements) of all slave devices, in slave order.
        /// </summary>
        public IEnumerable<IVPProfinetSlaveElement> SlaveStations => _slaves.SelectMany(Stations);

        private static IEnumerable<IVPProfinetSlaveElement> Stations(IVPItem device)
        {
            // Stations sit two levels down: device, then its sub-items, then their slave elements.
            return device.SubItems.OfType<IVPItem>().SelectMany(c => c.SubItems.OfType<IVPProfinetSlaveElement>());
        }

        public override bool Init()
        {
            // The master configuration is loaded before the slaves. The SDB manager is created
            // once, so a second Init does not register it again.
            LoadMasterConfiguration();
            Load();
            if (_sdbManager == null)
            {
                _sdbManager = new VPProfinetSdbManager();
                _sdbManager.Register(_masterElement);
            }
            return true;
        }

        /// <summary>
        /// True when no station on the subnet except <paramref name="exceptDevice"/> carries the name.
        /// </summary>
        public bool IsDnsNameFree(string dnsName, IVPPnDevice exceptDevice)
        {
            // Names are compared case-sensitively. A null exceptDevice checks every station.
            return !Subnet.Interfaces.OfType<IVPPnDevice>().Any(d => d != exceptDevice && d.DnsDeviceName == dnsName);
        }

        /// <summary>
        /// Adds a CPU as I-Device; RemoveSlave(cpu, true) takes it out again.
        /// </summary>
        public void AddIDevice(IVPCpuDevice cpu)
        {
            // appendNewItem is true, so the CPU gets a slaveGuid if it has none.
            AddSlave(cpu, true);
        }

        public override bool TestAddSlave(IVPItemDataObject data)
        {
            // Checks only the item class and the free capacity; a device that is already listed is
            // rejected later by AddSlave.
            return data != null && data.ItemClass.Value == "device" && _masterElement.NumberOfAppendableSlaves > 0;
        }

        public override bool AddSlave(IVPItem item, bool appendNewItem, int index = -1)
        {
            var device = item as VPDevice;
            // A non-VPDevice or an already listed device is rejected with false, and no observer
            // is notified.
            if (device == null || _slaves.Contains(device))
                return false;

            // A new slave gets the guid under which Save and Load find it again.
            if (appendNewItem && string.IsNullOrEmpty(device.ItemData.Configurations.GetValue("slaveGuid", "value")))
                device.ItemData.Configurations.SetValue("slaveGuid", "value", Guid.NewGuid().ToString());

            // An index that is negative or beyond Count appends, so -1 and Count + 5 both add at
            // the end.
            if (index < 0 || index > _slaves.Count)
                _slaves.Add(device);
            else
                _slaves.Insert(index, device);

            // Each station is bound to this configuration, and added to the subnet only if it is
            // not there yet.
            foreach (var station in Stations(device))
            {
                station.FieldbusConfiguration = this;
                if (!Subnet.Interfaces.Contains(station))
                    Subnet.AddInterface(station);
            }

            // Observers are notified only after the list and the subnet are updated.
            UpdateObservers(device, EVPObjectAction.Add, EventArgs.Empty);
            return true;
        }

        public override void RemoveSlave(IVPDevice device)
        {
            RemoveSlave(device, false);
        }

        public override void RemoveSlave(IVPDevice device, bool keepDeviceAlive)
        {
            var slave = device as VPDevice;
            // An unknown device is a silent no-op, with no notification.
            if (slave == null || !_slaves.Remove(slave))
                return;

            foreach (var station in Stations(slave))
            {
                Subnet.RemoveInterface(station);
                // Only with keepDeviceAlive is the station's configuration cleared; otherwise it
                // still points here.
                if (keepDeviceAlive)
                    station.FieldbusConfiguration = null;
            }

            UpdateObservers(slave, EVPObjectAction.Remove, EventArgs.Empty);
        }

        public override bool TestMoveSlave(IVPDevice busDevice, int toPosition)
        {
            // toPosition must be an existing index: with 3 slaves, only 0 to 2 are allowed.
            return busDevice is VPDevice slave && _slaves.Contains(slave) && toPosition >= 0 && toPosition < _slaves.Count;
        }

        public override void MoveSlave(IVPDevice busDevice, int toPosition)
        {
            if (!TestMoveSlave(busDevice, toPosition))
                return;

            var slave = (VPDevice)busDevice;
            var oldIndex = _slaves.IndexOf(slave);
            // Removal comes before insertion, so moving A to 2 in [A, B, C] gives [B, C, A].
            _slaves.RemoveAt(oldIndex);
            _slaves.Insert(toPosition, slave);
            UpdateObservers(slave, EVPObjectAction.Move, new VPSlaveMovedArgs(oldIndex, toPosition));
        }

        public override bool GenerateVariablesForComponent(IVPBusComponent component, IElemVariablesConfiguration variablesConfiguration)
        {
            if (component == null || !(variablesConfiguration is S7VariablesConfiguration configuration))
                return false;

            configuration.CreateDefaultVariables(component);
            return true;
        }

        public override bool UpdateComponentsVariables(IVPBusComponent component)
        {
            // A component without variables has nothing to update.
            var variables = component?.Elements.OfType<IElemVariables>().FirstOrDefault();
            // Returns true when there is nothing to update. Only the first variable group is used,
            // and only if it holds hardware variables.
            if (!(variables?.VariablesConfiguration is S7VariablesConfiguration configuration) ||
                !(configuration.VariableGroups[0] is S7VariableGroup<VPS7HardwareVariable> group))
                return true;

            VPHardwareVariablesManager.UpdateVariablesForComponent(component as VPItem, group);
            return true;
        }

        public override bool UpdateElementsVariables(IVPElementIo element)
        {
            // False when the element's owner is not a bus component.
            return element?.ItemOwner is IVPBusComponent component && UpdateComponentsVariables(component);
        }

        public override void DeregisterSdbManager()
        {
            _sdbManager?.Deregister();
        }

        public override bool PrepareReportData(IVPItemDataObject targetItem)
        {
            // A virtual master, or one not owned by a CPU, has nothing to report and still returns
            // true.
            if (_masterElement.IsVirtual || !(_masterElement.InterfaceOwnerDevice is IVPCpuDevice cpu))
                return true;

            var doc = new VPFieldbusDocumentation(cpu, this);
            var netMask = _masterElement.SubnetMask?.ToString() ?? string.Empty;
            doc.FieldbusDescription.NetMask = netMask;

            // Expects the documentation to hold at least one master description; First throws on
            // none.
            var masterDescription = doc.MasterDescription.First();
            masterDescription.FieldBusAddress = _masterElement.IpAddressAsString;
            masterDescription.FieldBusMask = netMask;
            masterDescription.InterfaceDesignation = _masterElement.OnBoardValues?.InterfaceDesignation ?? string.Empty;

            // The CPU that owns the interface is skipped so it is not listed as its own slave.
            foreach (var device in _slaves.Where(s => s != _masterElement.InterfaceOwnerDevice))
            {
                var description = doc.AddSlave(masterDescription, device);
                // Uses the address of the first station; it is empty when there is no station or
                // no address.
                description.FieldBusAddress = Stations(device).FirstOrDefault()?.IpAddress?.ToString() ?? string.Empty;
                description.FieldBusMask = netMask;
                description.InterfaceDesignation = string.Empty;
            }

            doc.Save(targetItem);
            return true;
        }
    }
}
