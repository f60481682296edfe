/*
 * Builds a Profinet slave element whose identity, cycle-time choices and port layout come from the
 * GSDML device access point handed to the constructor. The constructor copies vendor and device
 * IDs from the access point's GSDML file, sets default network values, writes the base diagnostic
 * address into the owning bus component and creates ports from the access point's system-defined
 * submodules. Init later fills order number and releases and runs port and parameter
 * configuration, but only when the owner is a component under a VPProfinetGsdmlDevice. Both
 * overridden getters prefer values held by the owner chain over the stored base values.
 */
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    /// <summary>
    /// Profinet-Communication-Module (GSDML)
    /// </summary>
    internal class VPProfinetSlaveElementGsdml : VPProfinetSlaveElement
    {
        #region Properties
        /// <summary>
        /// Address of the first diagnostic byte
        /// </summary>
        public override ushort DiagnosticAddress
        {
            get
            {
                // When the owner is a bus component, its diagnostic address (cast to ushort) is
                // returned instead of the base value.
                if (ItemOwner is VPBusComponent busComponent)
                {
                    return (ushort)busComponent.DiagnosticAddress;
                }

                return base.DiagnosticAddress;
            }

            // The setter writes only base storage, so while the owner is a bus component a set
            // value is not what the getter returns.
            set => base.DiagnosticAddress = value;
        }

        /// <summary>
        /// Device name
        /// </summary>
        public override string DeviceName
        {
            get
            {
                // The name comes from the owner's owner, so a device two levels up overrides any
                // name set through the setter.
                if (ItemOwner.ItemOwner is IVPDevice device)
                {
                    return device.Name;
                }

                return base.DeviceName;
            }

            set => base.DeviceName = value;
        }
        #endregion

        #region Creation and destruction

        /// <summary>
        /// Creates profinet-GSDML module
        /// </summary>
        /// <param name="owner">parent owner</param>
        /// <param name="data">data</param>
        /// <param name="ownerProject">reference to project</param>
        /// <param name="accessPointDevice">Access point device</param>
        internal VPProfinetSlaveElementGsdml(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject, VPDeviceAccessPointItem accessPointDevice) : base(owner, data, ownerProject)
        {
            AccessPointItem = accessPointDevice;
            // OwnerGsdmlFile is read before the null check below and stays null when
            // accessPointDevice is null.
            GsdmlFile = AccessPointItem?.OwnerGsdmlFile;
            // Without an access point none of these defaults are set and no ports are created.
            if (AccessPointItem != null)
            {
                VendorId = GsdmlFile.DeviceIdentity.VendorIdAsValue;
                DeviceId = GsdmlFile.DeviceIdentity.DeviceIdAsValue;
                DeviceNumber = 0;
                DeviceIpAddress = "192.168.0.1";
                DeviceName = "PN_Device_001";
                DeviceType = AccessPointItem.DeviceType;
                ReductionRatio = 2;
                ReductionRatios = new List<uint> { 1, 2, 4, 8, 16, 32, 64, 128, 256, 512 };
                // Cycle times are filtered by the access point's minimum device interval.
                SupportedCycleTimes = CalculateSupportedCycleTimes(AccessPointItem);
                MinCycleTimeFactor = 2;

                if (ItemOwner is IVPBusComponent busComponent)
                {
                    // The getter above then returns this base address from the bus component.
                    busComponent.DiagnosticAddress = VPProfinetConfiguration.BaseDiagnosticAddress;
                }

                SlotNumber = (byte)AccessPointItem.FixedInSlot;

                // Port creation does nothing unless the component is InUse and its existing port
                // count differs from the number of system-defined submodules.
                VPProfinetPortCreator.InitializePortElements(ItemOwner as IVPComponent, AccessPointItem.SystemDefinedSubmoduleItems);
            }
        }

        /// <summary>
        /// Calculates the supported cycle times based on the given device access point item.
        /// </summary>
        /// <param name="deviceAccessPointItem">The device access point item.</param>
        /// <returns>A list of supported cycle times.</returns>
        private static List<uint> CalculateSupportedCycleTimes(VPDeviceAccessPointItem deviceAccessPointItem)
        {
            // The interval times 31.5 is truncated to whole thousands; MinDeviceInterval 32 gives
            // 1.008, so 1000 and all ten times stay, while 128 gives 4.032, so 4000 and the seven
            // larger times stay.
            return new List<uint> { 1000, 2000, 4000, 8000, 16000, 32000, 64000, 128000, 256000, 512000 }
                .Where(cycleTime => (int)(deviceAccessPointItem.MinDeviceInterval * 31.5 / 1000) * 1000 <= cycleTime)
                .ToList();
        }
        #endregion

        #region Init

        /// <summary>
        /// Initializes Object
        /// </summary>
        public override void Init()
        {
            // Without a component owner, Init returns before base.Init runs.
            if (ItemOwner is not IVPComponent component) return;

            if (component.ItemOwner is not VPProfinetGsdmlDevice)
            {
                // A wrong parent type only writes a debug message and also skips base.Init.
                Debug.WriteLine($"Falsche Übergeordnetes Element für Bus Component: {(component?.ItemOwner.ItemData.Name ?? "Unbekannt")}", "Error");
                return;
            }

            if (AccessPointItem != null)
            {
                OrderNumber = AccessPointItem.ModulInfo.OrderNumber;
                HardwareRelease = AccessPointItem.ModulInfo.HardwareRelease;
                SoftwareRelease = AccessPointItem.ModulInfo.SoftwareRelease;

                // Port and parameter configuration run only with an access point, and before
                // base.Init.
                InitPortConfiguration();
                InitParameterConfiguration();
            }

            base.Init();
        }
        #endregion
    }

}
