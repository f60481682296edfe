/*
 * PROFINET slave element for a micro CPU. The constructor sets fixed identification and network
 * defaults. When the element is owned by a component, the constructor also builds a lowercase DNS
 * name from that component's order info and creates three port elements. Init looks up the GSDML
 * access point in the micro CPU GSDML file: by stored DAP id when the owning device has one,
 * otherwise by order info alone. Port and parameter setup runs only when an access point is found,
 * before the base Init.
 */
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using System;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.Bus;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    internal sealed class VPProfinetSlaveElementMicroCpu : VPProfinetSlaveElement, IVPProfinetSlaveElementSlioCpu
    {
        /// <summary>
        /// Port count used when the element has no owning component; with an owner it becomes 3.
        /// </summary>
        private const ushort DefaultPortCount = 1;

        /// <summary>
        /// Read from the first port element and narrowed to ushort, falling back to the base value
        /// only when that port is null. The setter writes only the base value.
        /// </summary>
        public override ushort DiagnosticAddress
        {
            get
            {
                var primaryPortDeviceElement = Ports.First();

                if (primaryPortDeviceElement != null)
                    return (ushort)primaryPortDeviceElement.DiagnosticAddress;
                return base.DiagnosticAddress;
            }
            set { base.DiagnosticAddress = value; }
        }

        private ushort PortCount { get; set; }

        internal VPProfinetSlaveElementMicroCpu(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
        {
            // Identification and network values are fixed literals; the owner-dependent code below
            // overrides only the DNS name and the port count.
            DeviceNumber = 0x80;
            VendorId = 0x022B;
            DeviceId = 0x1234;
            DeviceIpAddress = "192.168.0.254";
            PortCount = DefaultPortCount;
            // The allowed ratios are the powers of two from 1 to 512, with 2 as the default.
            ReductionRatio = 2;
            ReductionRatios = new List<uint> {  1, 2, 4, 8, 16, 32, 64, 128, 256, 512 };
            var ownerComponent = ItemOwner as IVPComponent;
            if (ownerComponent != null)
            {
                // The whole concatenation is lowercased, so an order info of "AB12" yields the
                // prefix followed by "ab12", all in lower case.
                DnsDeviceName = string.Concat("PELNOLIA-MICRO-CPU-", ownerComponent.ModulOrderInfo).ToLower();
                PortCount = 3;
                // Creates the port elements on the owning component for the port count just set.
                VPProfinetPortCreator.InitializePortElements(ownerComponent, PortCount);
            }
        }

        public override void Init()
        {
            // Without an owning component, Init returns before the base Init runs.
            var ownerComponent = ItemOwner as IVPComponent;
            if (ownerComponent == null)
                return;
            // A non-empty profinetDeviceIdentifier on the owning device selects the access point
            // by DAP id as well as order info.
            var dapId = OwnerDevice.ItemData.Definitions.GetValue("profinetDeviceIdentifier", "value");
            if (!string.IsNullOrEmpty(dapId))
            {
                // old project
                AccessPointItem = VPGsdmlFileManager.Instance.GetAccessPointItemWithDapId("GsdmlMicroCpu.xml", dapId, ownerComponent.ModulOrderInfo);
            }
            else
            {

                var modulOrderInfo = ownerComponent.ModulOrderInfo;
                AccessPointItem = VPGsdmlFileManager.Instance.GetAccessPointItem("GsdmlMicroCpu.xml", modulOrderInfo);
            }
            // Without a matching access point, port and parameter setup is skipped, as for the coupler.
            GsdmlFile = AccessPointItem?.OwnerGsdmlFile;

            if (AccessPointItem != null)
            {
                InitPortConfiguration();
                InitParameterConfiguration();
            }
            // Runs for both access point outcomes, after any port and parameter setup.
            base.Init();
        }

    }
}
