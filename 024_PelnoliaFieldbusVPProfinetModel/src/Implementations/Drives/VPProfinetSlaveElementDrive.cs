/*
 * Specializes the Profinet slave element for drives, where the element sits under a bus component
 * inside a device. The diagnostic address comes from the owning bus component and the device name
 * from that component's own owner, with the base values used when those owners are absent. Init
 * fills identity, addressing, timing and release data from the GSDML file and access point item.
 * It then runs the port and parameter setup, and finally the base initialization.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.Fieldbus.Base;
using Pelnolia.VPSystem;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.Drives
{
    /// <summary>
    /// class of the drive slave element
    /// </summary>
    internal class VPProfinetSlaveElementDrive : VPProfinetSlaveElement
    {
        #region Constructors

        /// <summary>
        /// initializes a new instance of <see cref="VPProfinetSlaveElementDrive"/>
        /// </summary>
        /// <param name="owner">item owner</param>
        /// <param name="data">data object</param>
        /// <param name="ownerProject">project of the item</param>
        internal VPProfinetSlaveElementDrive(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
        {
        }
        #endregion

        /// <summary>
        /// Diagnostic address
        /// </summary>
        public override ushort DiagnosticAddress
        {
            // The 'as' cast yields null when the owner is not a bus component, so the stored base
            // value is returned instead.
            get
            {
                /// <inheritdoc cref="VPProfinetSlaveElement.DiagnosticAddress"/>
                var busComponent = ItemOwner as IVPBusComponent;
                if (busComponent != null)
                {
                    return (ushort)busComponent.DiagnosticAddress;
                }

                return base.DiagnosticAddress;
            }
            // The setter always stores into the base, but the getter ignores that value while the
            // owner is a bus component.
            set { base.DiagnosticAddress = value; }
        }

        /// <summary>
        /// Device name
        /// </summary>
        public override string DeviceName
        {
            // Looks two owner levels up, so the element's owner's owner must be a device for its
            // name to be used.
            get
            {
                /// <inheritdoc cref="VPProfinetSlaveElement.DeviceName"/>
                var vpDevice = ItemOwner.ItemOwner as IVPDevice;
                if(vpDevice != null)
                {
                    return vpDevice.Name;
                }

                return base.DeviceName;
            }
            // A name assigned here, including the one set in Init, is read back only when no
            // owning device is found.
            set { base.DeviceName = value; }
        }

        /// <summary>
        /// Keeps each candidate at or above MinDeviceInterval times 31.5, divided by 1000,
        /// truncated and multiplied by 1000. With an interval of 32: 1008 becomes 1.008, truncates
        /// to 1, and gives 1000, so all ten values stay. With 64: 2016 becomes 2.016, gives 2000,
        /// so 1000 is dropped. The result keeps the ascending order of the candidate list.
        /// </summary>
        private static List<uint> CalculateSupportedCycleTimes(VPDeviceAccessPointItem deviceAccessPointItem)
        {
            var listOfPossibleCycleTimeInMiliseconds = new List<uint> { 1000, 2000, 4000, 8000, 16000, 32000, 64000, 128000, 256000, 512000 };

            return listOfPossibleCycleTimeInMiliseconds.Where(cycleTime => ((int)((deviceAccessPointItem.MinDeviceInterval * 31.5) / 1000)) * 1000 <= cycleTime).ToList();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Init()
        {
            // For a non-bus-component owner, Init returns at once and base.Init is skipped as
            // well.
            if (!(ItemOwner is IVPBusComponent))
            {
                return;
            }

            // Without an access point item, none of the drive values are set and only base.Init
            // runs.
            if (AccessPointItem != null)
            {
                /// <inheritdoc cref="VPProfinetSlaveElement.VendorId"/>
                VendorId = GsdmlFile.DeviceIdentity.VendorIdAsValue;
                /// <inheritdoc cref="VPProfinetSlaveElement.DeviceId"/>
                DeviceId = GsdmlFile.DeviceIdentity.DeviceIdAsValue;
                /// <inheritdoc cref="VPProfinetSlaveElement.DeviceNumber"/>
                DeviceNumber = 0;
                /// <inheritdoc cref="VPProfinetSlaveElement.DeviceIpAddress"/>
                DeviceIpAddress = "192.168.0.1";
                /// <inheritdoc cref="VPProfinetSlaveElement.DeviceName"/>
                DeviceName = "PN_Device_001";
                /// <inheritdoc cref="VPProfinetSlaveElement.DeviceType"/>
                DeviceType = AccessPointItem.DeviceType;
                /// <inheritdoc cref="VPProfinetSlaveElement.ReductionRatio"/>
                ReductionRatio = 2;
                /// <inheritdoc cref="VPProfinetSlaveElement.ReductionRatios"/>
                ReductionRatios = new List<uint> { 1, 2, 4, 8, 16, 32, 64, 128, 256, 512 };

                /// <inheritdoc cref="VPProfinetSlaveElement.SupportedCycleTimes"/>
                SupportedCycleTimes = CalculateSupportedCycleTimes(AccessPointItem);

                /// <inheritdoc cref="VPProfinetSlaveElement.MinCycleTimeFactor"/>
                MinCycleTimeFactor = 2;
                /// <inheritdoc cref="VPProfinetSlaveElement.OrderNumber"/>
                OrderNumber = AccessPointItem.ModulInfo.OrderNumber;
                /// <inheritdoc cref="VPProfinetSlaveElement.HardwareRelease"/>
                HardwareRelease = AccessPointItem.ModulInfo.HardwareRelease;
                /// <inheritdoc cref="VPProfinetSlaveElement.SoftwareRelease"/>
                SoftwareRelease = AccessPointItem.ModulInfo.SoftwareRelease;
                /// <inheritdoc cref="VPProfinetSlaveElement.Port1Configuration"/>
                /// <inheritdoc cref="VPProfinetSlaveElement.Port2Configuration"/>
                InitPortConfiguration();
                /// <inheritdoc cref="VPProfinetSlaveElement.SystemDefinedParameter"/>
                InitParameterConfiguration();
            }

            // Runs after the drive-specific values are set, so the base initialization sees them.
            base.Init();
        }
    }
}
