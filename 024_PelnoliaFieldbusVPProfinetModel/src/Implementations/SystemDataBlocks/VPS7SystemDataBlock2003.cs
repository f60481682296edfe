/*
 * Models system data block 2003: an extension header plus net info, device info, device config and
 * optional port info sub-blocks. The constructors pass 0x0b, a block number (1000 by default),
 * type identifier 2003 and a type code to the base class. The type code is DefaultTypeCode unless
 * the three-argument constructor supplies another. InitProperties then creates the header and the
 * first three sub-blocks, all owned by this block. The 2003 parser later replaces those sub-blocks
 * with parsed ones and adds a port info block only when the stream has room for it.
 */
using System;
using Pelnolia.Fieldbus.VPProfinet.Interface.SystemDataBlocks;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockInformations;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2004;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2005;
using Pelnolia.S7System;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{
    public class VPS7SystemDataBlock2003 : VPS7SystemDataBlock, IVPS7SystemDataBlock2003
    {
        /// <summary>
        /// Used by the one- and two-argument constructors. Only the three-argument constructor can
        /// choose a different type code.
        /// </summary>
        public const int DefaultTypeCode = 0x5001;

        #region Properties

        internal VPS7SdbExtensionComponentHeader ExtensionHeader { get; set; }

        internal VPSdb2003NetInfoBlock NetInfoBlock { get; set; }

        internal VPSdb2003DeviceInfoBlock DeviceInfoBlock { get; set; }

        internal VPSdb2003DeviceConfigBlock DeviceConfigBlock { get; set; }

        /// <summary>
        /// InitProperties never creates this block, so it stays null unless the parser finds bytes
        /// after the device config block.
        /// </summary>
        internal VPSdb2003PortInfoBlock PortInfoBlock { get; set; }

        /// <summary>
        /// Plain properties; unlike the 2002 block, assigning them updates nothing else.
        /// </summary>
        public IVPPnController PnController { get; set; }

        public IVPPnDevice PnDevice { get; set; }
        #endregion

        #region Constructors
        public VPS7SystemDataBlock2003()
            : base(0x0b, 1000, 2003, DefaultTypeCode)
        {
            InitProperties();
        }

        public VPS7SystemDataBlock2003(ushort blockNumber)
            : base(0x0b, blockNumber, 2003, DefaultTypeCode)
        {
            InitProperties();
        }

        /// <summary>
        /// The typeCode given here also ends up in the header's SdbRawTypeIdentifier, because
        /// InitProperties copies TypeCode after the base constructor stores it.
        /// </summary>
        public VPS7SystemDataBlock2003(ushort blockNumber, Int32 typeCode)
            : base(0x0b, blockNumber, 2003, typeCode)
        {
            InitProperties();
        }
        #endregion

        private void InitProperties()
        {
            // Same defaults as the other system data block types (rack 0, slot 2, subslot 2, state
            // 1), with the remote TSAP id set to 0 explicitly.
            this.ExtensionHeader = new VPS7SdbExtensionComponentHeader()
                                       {
                                           CpTypeIdentifier = 0xA7C4,
                                           RackNumberCp = 0,
                                           SlotNumberCp = 2,
                                           SubSlotNumberCp = 2,
                                           SdbRawTypeIdentifier = TypeCode,
                                           RemoteTsapId1 = 0,
                                           StateByte = 0x1,
                                       };

            this.NetInfoBlock = new VPSdb2003NetInfoBlock() { Owner = this };
            this.DeviceInfoBlock = new VPSdb2003DeviceInfoBlock() { Owner = this };
            // Unlike its siblings, this block receives its owner through the constructor instead
            // of an Owner initializer.
            this.DeviceConfigBlock = new VPSdb2003DeviceConfigBlock(this);
            Version = 0x1;
        }

        #region IVPS7SystemDataBlock2003 Members
        /// <summary>
        /// The text comes entirely from VPInformationSdb2003.
        /// </summary>
        public override string ToExtendedString()
        {
            return VPInformationSdb2003.CreateInformations(this);
        }



        #endregion
    }
}
