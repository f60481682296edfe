/*
 * Builds a Profinet slave element for a SLIO coupler whose vendor and device IDs are fixed in the
 * constructor, not read from a GSDML access point. The constructor sets default network values and
 * the full cycle-time list, writes the base diagnostic address into the owning bus component and
 * creates DefaultPortCount ports. Init later looks up the access point in a GSDML file by the
 * device's Profinet identifier and the component's order info, then fills order data and
 * configures ports and parameters. DeviceType is derived from OrderNumber on each read.
 */
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using System.Collections.Generic;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    /// <summary>
    /// profinet slave for slio coupler module.
    /// </summary>
    internal class VPProfinetSlaveElementSlioCoupler : VPProfinetSlaveElement, IVPProfinetSlaveElementSlioCoupler
    {
        #region Constants

        /// <summary>
        /// Default port count
        /// </summary>
        public const ushort DefaultPortCount = 3;

        #endregion Constants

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

            set => base.DiagnosticAddress = value;
        }

        /// <summary>
        /// Device name
        /// </summary>
        public sealed override string DeviceName
        {
            get
            {
                // The device two levels up overrides any name set through the setter, including
                // the constructor's default.
                if (ItemOwner.ItemOwner is IVPDevice device)
                {
                    return device.Name;
                }

                return base.DeviceName;
            }

            set => base.DeviceName = value;
        }

        /// <summary>
        /// Gets or sets the device type.
        /// </summary>
        public override string DeviceType
        {
            // Built on each read, so OrderNumber "123" gives "PELNOLIA123"; the setter stores a
            // base value this getter ignores.
            get => $"PELNOLIA{OrderNumber}";
            set => base.DeviceType = value;
        }

        #endregion Properties

        #region Creation and destruction

        /// <summary>
        /// Creates profinet slave for slio coupler module
        /// </summary>
        /// <param name="owner">parent owner</param>
        /// <param name="data">data</param>
        /// <param name="ownerProject">reference to project</param>
        internal VPProfinetSlaveElementSlioCoupler(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
        {
            VendorId = 0x22b;
            DeviceId = 0x18c5;
            DeviceNumber = 0;
            DeviceIpAddress = "192.168.0.1";
            DeviceName = "PN_Device_001";
            ReductionRatio = 2;
            ReductionRatios = new List<uint> { 1, 2, 4, 8, 16, 32, 64, 128, 256, 512 };
            // Unlike the GSDML element, this list is not filtered by a minimum device interval.
            SupportedCycleTimes = new List<uint> { 1000, 2000, 4000, 8000, 16000, 32000, 64000, 128000, 256000, 512000 };
            MinCycleTimeFactor = 2;

            if (ItemOwner is IVPBusComponent busComponent)
            {
                busComponent.DiagnosticAddress = VPProfinetConfiguration.BaseDiagnosticAddress;
            }

            // Creates three ports with VBusChildSlot 3, 4 and 5, unless the component is not InUse
            // or already has exactly three.
            VPProfinetPortCreator.InitializePortElements(ItemOwner as IVPComponent, DefaultPortCount);
        }
        #endregion

        #region Init

        /// <summary>
        /// Initializes Object
        /// </summary>
        public override void Init()
        {
            if (ItemOwner is not IVPComponent pnComponent)
            {
                return;
            }

            // The identifier is read from the owning device's definitions and drives which access
            // point is chosen.
            var pnIdentier = OwnerDevice.ItemData.Definitions.GetValue("profinetDeviceIdentifier", "value");
            AccessPointItem = VPGsdmlFileManager.Instance.GetAccessPointItemWithDapId("GsdmlSlioCoupler.xml", pnIdentier, pnComponent.ModulOrderInfo, true);
            GsdmlFile = AccessPointItem?.OwnerGsdmlFile;
            // If no access point is found, order data and configuration stay unchanged, yet
            // base.Init still runs.
            if (AccessPointItem != null)
            {
                OrderNumber = AccessPointItem.ModulInfo.OrderNumber;
                HardwareRelease = AccessPointItem.ModulInfo.HardwareRelease;
                SoftwareRelease = AccessPointItem.ModulInfo.SoftwareRelease;

                InitPortConfiguration();
                InitParameterConfiguration();
            }

            base.Init();
        }
        #endregion
    }
}
