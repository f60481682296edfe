using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hardware;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// This Interface should be used if some specific feature of a device is needed.
    /// All other Pelnolia.VPSystem.VPObjects.VPModuls.IVPDevice_XX interfaces inhirit 
    /// from this interface. 
    /// </summary>
    public interface IVPDevice : 
                    IVPItem, 
                    IVPItemUIOwner,
                    IVPDeviceBasicInfo,
                    IVPTreeItemExtension,
                    IVPExchangeable,
                    IDataErrorInfo,
                    IObservable<Tuple<object, EVPObjectAction, EventArgs>>,
                    IVPConsistencyEngineContext
    {
        /// <summary>
        /// True when the device works as a fieldbus slave.
        /// </summary>
        bool IsFieldbusSlave { get; }

        /// <summary>
        /// Queues a consistency check of the device and its items.
        /// </summary>
        void PerformConsistencyCheckAsync();

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        void OnPropertyChanged(string propertyName);

        /// <summary>
        /// Hardware structure of the device; it can be replaced.
        /// </summary>
        VPDeviceHardwareStructur HardwareStructur { get; set; }

        /// <summary>
        /// Gets the hardware configuration. It should never be null.
        /// </summary>
        IVPIElemS7HardwareConfiguration HardwareConfiguration { get; }

        /// <summary>
        /// The filtered lists below return component subsets by role.
        /// </summary>
        IEnumerable<IVPComponent> Components { get; }
        IEnumerable<ICmpCpu> CpuComponents { get; }
        IEnumerable<ICmpFieldbusMaster> FieldbusMasters { get; }
        IEnumerable<ICmpFieldbusSlave> FieldbusSlaves { get; }
        IEnumerable<ICmpIo> IOs { get; }

        bool IsActive { get; set; }
        /// <summary>
        /// The Has flags tell whether the lists above contain any item.
        /// </summary>
        bool HasCpuComponent { get; }
        bool HasSlaveComponent { get; }
        bool HasMasterComponent { get; }
        /// <summary>
        /// True when the device is a decentralized component.
        /// </summary>
        bool IsDezentralComponent { get; }

        IVPAddressManager AddressManager { get; }
        /// <summary>
        /// Component type GUIDs that limit what can be added to this device.
        /// </summary>
        Guid[] ComponentFilter { get; }
        IVPDeviceConnectionManager ConnectionManager { get; }

        /// <summary>
        /// how many modules are directly attached to the bus board
        /// </summary>
        int CountOfLocalModuls { get; set; }

        /// <summary>
        /// Whether the device is shown to the user.
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Count of PLC adapter modules, read-only unlike CountOfLocalModuls.
        /// </summary>
        int CountOfPlcAdapterModuls { get; }

        /// <summary>
        /// Sets up the address manager; RemoveFromAddressManager releases the device's addresses
        /// again.
        /// </summary>
        void InitAdressManager();

        void RemoveFromAddressManager();
        /// <summary>
        /// Rack 0 is the default, and the I&amp;M data is completed automatically unless disabled.
        /// </summary>
        VPComponent AddComponent(IVPItemDataObject data, int modulNumber, int rackNumber = 0, bool automaticImComplete = true);
        /// <summary>
        /// withQuestion asks for confirmation first. The result tells whether the component was
        /// removed.
        /// </summary>
        bool RemoveComponent(VPComponent component, bool automaticImComplete = true, bool withQuestion = true);
        /// <summary>
        /// Checks whether an item can be added before AddItem or AddComponent is called.
        /// </summary>
        bool TestAddItem(IVPItemDataObject itemData, IVPDeviceRackItem rackItem);
        bool TestAddItem(IVPItemDataObject data, int modulNumber, int rackNumber = 0);
        VPComponent AddItem(IVPItemDataObject data, IVPDeviceRackItem rackItem);
        /// <summary>
        /// Moves within rack 0 unless another rack is given.
        /// </summary>
        void MoveComponent(IVPComponent component, int toSlotNumber, int toRackNumber = 0);
        EVPDeviceRackType ComponentRackType { get; }
    }
}
