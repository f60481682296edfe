/*
 * Builds a Profinet slave element for a SLIO CPU and ties it to its entry in "GsdmlSlioCpu.xml".
 * The constructor sets fixed identification values and the allowed reduction ratios. When the
 * owner is a component, it also derives a lowercase DNS name and a port count from the order info
 * and creates the port elements. Init later resolves the access point in order: first by the
 * device's DAP identifier, then by order info, then by a substitute order info. Port and parameter
 * setup runs only if one of these lookups succeeds, before base.Init.
 */
using System;
using System.Linq;
using Pelnolia.Fieldbus.Base.Contracts.Elements;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    internal class VPProfinetSlaveElementSlioCpu : VPProfinetSlaveElement, IVPProfinetSlaveElementSlioCpu
    {
        /// <summary>
        /// Kept only when the owner is not a component; every switch branch sets 3 instead, and no
        /// ports are created in that case.
        /// </summary>
        private const ushort DefaultPortCount = 2;

        #region properties

        /// <summary>
        /// Gets or sets the diagnostic address.
        /// </summary>
        /// <value>
        /// The diagnostic address.
        /// </value>
        public override ushort DiagnosticAddress
        {
            get
            {
                // Reads the first port element, so the value stored through the setter is returned
                // only when that element is null.
                var portElement = Ports.First();
                return portElement != null ? (ushort)portElement.DiagnosticAddress : base.DiagnosticAddress;
            }
            set { base.DiagnosticAddress = value; }
        }

        private ushort PortCount { get; set; }

        #endregion

        internal VPProfinetSlaveElementSlioCpu(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
        {
            DeviceNumber = 128;
            VendorId = 555;
            DeviceId = 4660;
            DeviceIpAddress = "192.168.10.254";
            PortCount = DefaultPortCount;
            ReductionRatio = 2;
            // The default ratio 2 is one entry of this power-of-two list, 1 through 512.
            ReductionRatios = new System.Collections.Generic.List<uint>(new uint[] { 1, 2, 4, 8, 16, 32, 64, 128, 256, 512 });

            // Only a component carries order info; otherwise DnsDeviceName keeps whatever the base
            // constructor left.
            if (ItemOwner is IVPComponent)
            {
                switch (((IVPComponent)ItemOwner).ModulOrderInfo)
                {
                    case "015-CEFPR00":
                    case "015-CEFEM00":
                        DnsDeviceName = "PELNOLIA-SLIO-CPU015-CEFPR00".ToLower();
                        PortCount = 3;
                        break;
                    case "015-CEFNR00":
                        DnsDeviceName = "PELNOLIA-SLIO-CPU015-CEFNR00".ToLower();
                        PortCount = 3;
                        break;
                    default:
                        // For example, order info "013-XYZ" gives "pelnolia-slio-cpu-013-xyz".
                        DnsDeviceName = $"PELNOLIA-SLIO-CPU-{((IVPComponent)ItemOwner).ModulOrderInfo}".ToLower();
                        PortCount = 3;
                        break;
                }
                // Runs after the switch, so the port elements are created with the final
                // PortCount.
                VPProfinetPortCreator.InitializePortElements(((IVPComponent)ItemOwner), PortCount);
            }
        }

        public override void Init()
        {
            var comp = ItemOwner as IVPComponent;
            if (comp == null)
            {
                return;
            }

            var modulIdLine = comp.ModulOrderInfo;
            var dapId = OwnerDevice.ItemData.Definitions.GetValue("profinetDeviceIdentifier", "value");
            if (!string.IsNullOrEmpty(dapId))
            {
                // Strips the suffix so "015-CEFPR00-V-OPCUA" is looked up as "015-CEFPR00";
                // modulIdLine keeps the suffix for the fallback lookups.
                if (comp.ModulOrderInfo.Contains("-V-OPCUA"))
                {
                    AccessPointItem = VPGsdmlFileManager.Instance.GetAccessPointItemWithDapId("GsdmlSlioCpu.xml", dapId, comp.ModulOrderInfo.Replace("-V-OPCUA", string.Empty), true);
                }
                else
                {
                    AccessPointItem = VPGsdmlFileManager.Instance.GetAccessPointItemWithDapId("GsdmlSlioCpu.xml", dapId, comp.ModulOrderInfo, true);
                }
            }

            // Reached when there is no DAP identifier or the DAP lookup found nothing.
            if (AccessPointItem == null)
            {
                AccessPointItem = VPGsdmlFileManager.Instance.GetAccessPointItem("GsdmlSlioCpu.xml", modulIdLine, true);

                if (AccessPointItem == null)
                {
                    // Only these two order infos retry under the "015-CEFPR00" entry; any other
                    // value repeats the identical lookup.
                    if (modulIdLine == "015-CEFNR00" || modulIdLine == "015-CEFEM00")
                    {
                        modulIdLine = "015-CEFPR00";
                    }

                    AccessPointItem = VPGsdmlFileManager.Instance.GetAccessPointItem("GsdmlSlioCpu.xml", modulIdLine, true);
                }
            }
            // If every lookup failed, AccessPointItem is null here and, as for the coupler, port
            // and parameter setup is skipped.
            GsdmlFile = ((VPGsdmlObject)AccessPointItem)?.OwnerGsdmlFile;

            if (AccessPointItem != null)
            {
                InitPortConfiguration();
                InitParameterConfiguration();
            }

            // Runs even without an access point, after GsdmlFile has been set or cleared.
            base.Init();
        }
    }
}
