using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.Bus
{
    /// <summary>
    /// This class is the element in a device, which defines the fieldbus
    /// master functionality of the device
    /// </summary>
    public class VPVBusMasterElement : VPElement, IVPIElemFieldbusMaster, IVPSubnetInterface
    {
        #region initialization
        /// <summary>
        /// Registers the creator.
        /// </summary>
        /// <returns>true, if it is successful, otherwise false.</returns>
        public static bool RegisterCreator()
        {
            // The factory keeps the creator; registration fails if the factory rejects it, for
            // instance when an equal creator is already registered.
            return VPElementFactory.Instance.RegisterCreator(new VPVBusMasterElementCreator());
        }

        /// <summary>
        /// A class to create an instance of VPVBusMasterElement.
        /// </summary>
        private sealed class VPVBusMasterElementCreator : VPElementFactoryCreator
        {
            /// <summary>
            /// A method to create an instance of VPVBusMasterElement.
            /// </summary>
            /// <param name="ownerDevice">The owner device.</param>
            /// <param name="data">XML data.</param>
            /// <param name="ownerProject">The owner project.</param>
            /// <returns>
            /// An instance of VPVBusMasterElement, or null.
            /// </returns>
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                // Returning null rather than throwing lets the factory try other creators for data
                // this one cannot read.
                if (data == null) return null;

                // All three of class, type and group must match; any other combination belongs to
                // a different element creator.
                if (data.ItemClass.Value == "element" && data.ItemType.Value == "masterElement" && data.ItemGroup.Value == "VBUS")
                {
                    return new VPVBusMasterElement(ownerDevice, data, ownerProject);
                }

                return null;
            }
        }
        #endregion
        #region Construction and Initializing
        /// <summary>
        /// A constructor for the master element
        /// </summary>
        /// <param name="owner">The owner device</param>
        /// <param name="data">The definition data of the device</param>
        /// <param name="ownerProject">The project where the device is added</param>
        protected VPVBusMasterElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        { }

        /// <summary>
        /// Rebuilds the slave list from the "slaves" configuration, where each child element holds
        /// one slave GUID as text. Always returns true; a GUID not found in the device is skipped
        /// silently.
        /// </summary>
        public bool Init()
        {
            // The element's owner is a component whose owner is the device; if that outer owner is
            // not a VPDevice, mudul is null and the next line throws.
            VPDevice mudul = ItemOwner.ItemOwner as VPDevice;
            var slaves = mudul.FieldbusSlaves;

            foreach (var xElement in ItemData.Configurations.GetXmlValue("slaves", "x_value").Elements())
            {
                // Guid.Parse throws FormatException on text that is not a GUID, which aborts the
                // whole loop.
                var guid = System.Guid.Parse(xElement.Value);
                var item = mudul.GetComponentElement(guid);

                // Only components that implement IElemFieldbusSlave are admitted; other components
                // referenced by GUID are ignored.
                if (item != null && item is IElemFieldbusSlave)
                    this.AddSlave(item as IElemFieldbusSlave);
            }

            return true;
        }
        #endregion

        /// <summary>
        /// The cast gives null for a slave that is not a VPVBusSlaveElement, and that null is still
        /// added, so the collection can hold null entries. Duplicate GUIDs are added twice.
        /// </summary>
        private void AddSlave(IElemFieldbusSlave slaveElement)
        {
            _slaveElements.Add(slaveElement as VPVBusSlaveElement);
        }

        #region Properties
        /// <summary>
        /// Callers receive this same collection instance and can change it directly.
        /// </summary>
        private Collection<VPVBusSlaveElement> _slaveElements = new Collection<VPVBusSlaveElement>();
        /// <summary>
        /// Gets all slave elements which are admitted to the master.
        /// </summary>
        public Collection<VPVBusSlaveElement> SlaveElements
        {
            get { return _slaveElements; }
            private set { _slaveElements = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is virtual.
        /// </summary>
        public virtual bool IsVirtual
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has an integrated Ethernet interface.
        /// </summary>
        public bool HasEthernet
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the number of appendable slaves.
        /// </summary>
        public virtual int NumberOfAppendableSlaves
        {
            // -1 is returned here in place of a slave count.
            get { return -1; }
        }

        /// <summary>
        /// Gets or sets the number which identifies the fieldbus. It will be used for the SDB 2000.
        /// </summary>
        public ushort Sdb2000Number {get; set; }

        public int DiagnosticAddress { get; set; }

        public bool SupportDiagnosticAddress
        {
            get { return false; }
        }

        public bool IsFieldbusDiagnosticsSupported
        {
            get { return false; }
        }

        public virtual uint CycleTimeOfIoData
        {
            get { return 0; }
            set { }
        }

        public virtual bool SupportedSynchronizeWithOb6X
        {
            get { return false; }
            set { }
        }

        #endregion

        public bool Load()
        {
            throw new System.NotImplementedException();
        }

        public bool Save()
        {
            throw new System.NotImplementedException();
        }

        public bool Download()
        {
            throw new System.NotImplementedException();
        }

        public bool Upload()
        {
            throw new System.NotImplementedException();
        }

        public bool Export()
        {
            throw new System.NotImplementedException();
        }

        public bool Import()
        {
            throw new System.NotImplementedException();
        }

        public bool Compare(IElementConfiguration config)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Returns true without doing any work.
        /// </summary>
        public bool Exchange()
        {
            return true;
        }

        public IVPFieldbusConfiguration FieldbusConfiguration
        {
            get { return null; }
            set { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// No parameter binary exists for this element; callers get null for every SDB type number.
        /// </summary>
        public byte[] CreateParameterBinary(ushort sdbTypNumber)
        {
            return null;
        }

        public IEnumerable<VPDevice> Slaves
        {
            get { throw new System.NotImplementedException(); }
        }

        public IEnumerable<IVPDevice> SlaveDeviceInterfaces
        {
            get { throw new System.NotImplementedException(); }
        }

        public int NumberOfBussystem
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        public string NameOfBussystem
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        public int ByteLenghtParameterData
        {
            get { throw new System.NotImplementedException(); }
        }

        public int ByteLenghtBaugruppenData
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Every slave gets the same default name, so the caller must make names unique.
        /// </summary>
        public string GetSlaveDefaultName()
        {
            return "Slave";
        }

        public void RemoveSlave(VPDevice device)
        {
            throw new System.NotImplementedException();
        }

        public bool TestMoveSlave(VPDevice busDevice, int toPosition)
        {
            throw new System.NotImplementedException();
        }

        public void MoveSlave(VPDevice busDevice, int toPosition)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// This element is its own fieldbus master.
        /// </summary>
        public IVPIElemFieldbusMaster MasterElement
        {
            get { return this; }
        }

        #region Interfaces IVPSubnetInterface
        /// <summary>
        /// The HIWORD of the sub net ID. For more information see VPObjects.VPAssemblyManagement.VPS7SubnetId.
        /// </summary>
        /// <value>
        /// The sub net ID HIWORD.
        /// </value>
        public int S7SubnetIdHiWord
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// The LOWORD of the sub net ID. For more information see VPObjects.VPAssemblyManagement.VPS7SubnetId.
        /// </summary>
        /// <value>
        /// The sub net ID LOWORD.
        /// </value>
        public int S7SubnetIdLoWord
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        public string SubnetInterfaceName
        {
            // Fixed name for the subnet interface.
            get { return "VBus"; }
        }

        public string OwnerDeviceName
        {
            // Goes through InterfaceOwnerDevice, so it throws in the same cases that property
            // does.
            get { return ((IVPItem)this.InterfaceOwnerDevice).Name; }
        }

        public IVPDevice InterfaceOwnerDevice
        {
            // A direct cast, so it throws InvalidCastException when the outer owner is not an
            // IVPDevice.
            get { return (IVPDevice) ItemOwner.ItemOwner; }
        }
        #endregion
    }
}
