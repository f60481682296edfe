/*
 * Models system data block 2004: an extension header plus named net info, controller info and two
 * unknown sub-blocks, and a list of every block read from the stream. The constructors pass 0x0b,
 * a block number (1000 by default), type identifier 2004 and type code 0x2300 to the base class,
 * then create the header and the named sub-blocks. The 2004 parser fills the first three named
 * blocks in place and then builds AllBlocks. ToExtendedString delegates to VPInformationSdb2004.
 */
using System.Collections.Generic;
using Pelnolia.Fieldbus.VPProfinet.Interface.SystemDataBlocks;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockInformations;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2004;
using Pelnolia.S7System;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using System;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{
    public class VPS7SystemDataBlock2004 : VPS7SystemDataBlock, IVPS7SystemDataBlock2004
    {
        #region Constructors
        public VPS7SystemDataBlock2004()
            : base(0x0b, 1000, 2004, 0x2300)
        {
            InitProperties();
        }

        public VPS7SystemDataBlock2004(ushort blockNumber)
            : base(0x0b, blockNumber, 2004, 0x2300)
        {
            InitProperties();
        }
        #endregion
        #region Properties

        /// <summary>
        /// Plain properties; assigning them updates no sub-block or header field.
        /// </summary>
        public IVPPnController PnController { get; set; }

        public IEnumerable<IVPConnectionNode> Connections { get; set; }

        internal VPS7SdbExtensionComponentHeader ExtensionHeader { get; set; }

        /// <summary>
        /// Null until the 2004 parser runs. The parser then fills it with the three fixed blocks
        /// followed by any generic blocks, in stream order.
        /// </summary>
        internal List<VPSdb2004BaseBlock> AllBlocks { get; set; }

        internal VPSdb2004NetInfoBlock NetInfoBlock { get; set; }

        internal VPSdb2004ControllerInfoBlock ControllerInfoBlock { get; set; }

        internal VPSdb2004UnknownBlock01 UnknownBlock01 { get; set; }
        /// <summary>
        /// Created in InitProperties, but the 2004 parser neither fills this block nor adds it to
        /// AllBlocks.
        /// </summary>
        internal VPSdb2004UnknownBlock02 UnknownBlock02 { get; set; }

        #endregion
        /// <summary>
        /// Unlike the 2002 and 2003 blocks, Version is not set here, so it keeps the base class
        /// value.
        /// </summary>
        private void InitProperties()
        {
            // SdbRawTypeIdentifier copies TypeCode, which is 0x2300 for both constructors.
            this.ExtensionHeader = new VPS7SdbExtensionComponentHeader()
            {
                CpTypeIdentifier = 0xA7C4,
                RackNumberCp = 0,
                SlotNumberCp = 2,
                SubSlotNumberCp = 2,
                SdbRawTypeIdentifier = TypeCode,
                StateByte = 1,
                RemoteTsapId1 = 0
            };
            this.NetInfoBlock = new VPSdb2004NetInfoBlock() { Owner = this };
            this.ControllerInfoBlock = new VPSdb2004ControllerInfoBlock() { Owner = this };
            this.UnknownBlock01 = new VPSdb2004UnknownBlock01() { Owner = this };
            this.UnknownBlock02 = new VPSdb2004UnknownBlock02() { Owner = this };
        }

        public override string ToExtendedString()
        {
            return VPInformationSdb2004.CreateInformations(this);
        }
    }
}
