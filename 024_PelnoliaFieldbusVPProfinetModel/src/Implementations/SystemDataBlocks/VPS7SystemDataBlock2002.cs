/*
 * Models system data block 2002: a fixed set of typed sub-blocks that describe a PROFINET
 * controller's configuration, plus an extension header that locates the CP. Both constructors pass
 * 0x0b, the block number (1000 by default), type identifier 2002 and type code 0x1000 to the base
 * class, and then create every sub-block with this block as its owner. Assigning PnController
 * keeps the MRP blocks' device and the header's rack, slot and subslot in line with the chosen
 * controller. ToExtendedString hands the block to VPInformationSdb2002 for a readable dump.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.Fieldbus.VPProfinet.Interface.SystemDataBlocks;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockInformations;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2005;
using Pelnolia.S7System;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using System;


namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{
    public class VPS7SystemDataBlock2002 : VPS7SystemDataBlock, IVPS7SystemDataBlock2002
    {
        #region Constructors
        public VPS7SystemDataBlock2002()
            : base(0x0b, 1000, 2002, 0x1000)
        {
            InitProperties();
        }

        public VPS7SystemDataBlock2002(ushort blockNumber)
            : base(0x0b, blockNumber, 2002, 0x1000)
        {
            InitProperties();
        }
        #endregion
        #region Properties
        private IVPPnController _pnController;
        /// <summary>
        /// Assigning a new controller updates the MRP device and the header's rack, slot and
        /// subslot; assigning null updates only the MRP device, and assigning the same instance
        /// again changes nothing.
        /// </summary>
        public IVPPnController PnController
        {
            get { return _pnController; }
            set
            {
                // Comparison is by reference, so the updates below run only when a different
                // object or null is assigned.
                if (this._pnController != value)
                {
                    this._pnController = value;
                    if (this.MrpBlocks != null)
                        this.MrpBlocks.PnDevice = this._pnController?.Devices?.OfType<VPProfinetSlaveElementSlioCpu>().FirstOrDefault();

                    // Both casts expect a controller that is a master element whose owner is a bus
                    // component; a null controller leaves the header as it is.
                    var pnMaster = (IVPProfinetMasterElement)this.PnController;
                    if (pnMaster == null)
                        return;
                    // The rack comes from the owning bus component, while the slot comes from the
                    // master's on-board VBus child slot.
                    var cmpCp = (IVPBusComponent)pnMaster.ItemOwner;
                    
                    this.ExtensionHeader.RackNumberCp = cmpCp.RackNumber;
                    this.ExtensionHeader.SlotNumberCp = pnMaster.OnBoardValues.VBusChildSlot;
                    // Subslot 2 when the owning component is a CPU, otherwise 1.
                    this.ExtensionHeader.SubSlotNumberCp = cmpCp is VPSystem.VPObjects.VPComponents.Interfaces.ICmpCpu ? 2 : 1;
                }
            }
        }
        public IVPDeviceEthernetInterface EthernetInterface { get; set; }

        internal VPS7SdbExtensionComponentHeader ExtensionHeader { get; set; }

        internal VPSdb2002Header1Block Header1Block { get; set; }

        internal VPSdb2002TimeSynchronisationBlock TimeSynchronisationBlock { get; set; }

        internal VPSdb2002NameOfStationBlock NameOfStationBlock { get; set; }
        /// <summary>
        /// Starts empty; nothing in this class adds ports.
        /// </summary>
        internal Collection<VPSdb2002PortParameterBlock> PortParameterBlocks { get; set; }
        internal VPSdb2002FeatureBlock FeatureBlock { get; set; }
        internal VPSdb2002DevManagementDataBlock DevManagementDataBlock { get; set; }

        internal VPSdb2002PnIoModeBlock PnIoModeBlock { get; set; }

        internal VPSdb2002MrpBlocks MrpBlocks { get; set; }

        /// <summary>
        /// Not set by InitProperties, so it stays null until other code assigns it.
        /// </summary>
        internal List<VPSdb2002BaseBlock> AllBlocks { get; set; }

        #endregion
        /// <summary>
        /// Runs from both constructors, so every instance starts with a complete set of owned
        /// sub-blocks and a default header (rack 0, slot 2, subslot 2).
        /// </summary>
        private void InitProperties()
        {
            // SdbRawTypeIdentifier copies the base TypeCode, which the base constructor has
            // already set by the time this runs.
            this.ExtensionHeader = new VPS7SdbExtensionComponentHeader()
            {
                CpTypeIdentifier = 0xA7C4,
                RackNumberCp = 0,
                SlotNumberCp = 2,
                SubSlotNumberCp = 2,
                SdbRawTypeIdentifier = TypeCode,
                StateByte = 1,
            };
            Version = 0x01;
            this.Header1Block = new VPSdb2002Header1Block() { Owner = this};
            this.TimeSynchronisationBlock = new VPSdb2002TimeSynchronisationBlock() { Owner = this };
            this.NameOfStationBlock = new VPSdb2002NameOfStationBlock() { Owner = this };
            this.PortParameterBlocks = new Collection<VPSdb2002PortParameterBlock>();
            this.FeatureBlock = new VPSdb2002FeatureBlock() { Owner = this };
            this.DevManagementDataBlock = new VPSdb2002DevManagementDataBlock() { Owner = this };
            this.PnIoModeBlock = new VPSdb2002PnIoModeBlock() { Owner = this };
            // InitProperties runs inside the constructor, before any controller can be assigned,
            // so PnDevice always starts as null here. The PnController setter fills it in later.
            this.MrpBlocks = new VPSdb2002MrpBlocks() {PnDevice=this.PnController?.Devices?.OfType<VPProfinetSlaveElementSlioCpu>().FirstOrDefault() };
        }

        #region IVPS7SystemDataBlock2002 Members

        public override string ToExtendedString()
        {
            // The text comes entirely from VPInformationSdb2002; this class adds nothing.
            return VPInformationSdb2002.CreateInformations(this);
        }

        #endregion
    }
}
