/*
 * Models system data block 2005, which groups other system data blocks and a list of SubBlock01
 * entries under one extension header. The constructors pass 0x0b, a block number (1000 by
 * default), type identifier 2005 and type code 0x1200 to the base class. InitProperties then sets
 * up the header, empty collections and a default network id of 100. NetworkId follows the assigned
 * controller when there is one and falls back to the stored value otherwise.
 */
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
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using System.Collections.ObjectModel;
using System;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{
    public class VPS7SystemDataBlock2005 : VPS7SystemDataBlock, IVPS7SystemDataBlock2005
    {
        #region Constructors
        public VPS7SystemDataBlock2005()
            : base(0x0b, 1000, 2005, 0x1200)
        {
            InitProperties();
        }

        public VPS7SystemDataBlock2005(ushort blockNumber)
            : base(0x0b, blockNumber, 2005, 0x1200)
        {
            InitProperties();
        }
        #endregion
        #region Properties

        internal IVPPnController PnController { get; set; }

        internal VPS7SdbExtensionComponentHeader ExtensionHeader { get; set; }

        /// <summary>
        /// Starts empty; the contained blocks are added by callers.
        /// </summary>
        public Collection<VPS7SystemDataBlock> SubSystemDataBlocks { get; set; }

        internal Collection<VPSdb2005SubBlock01> SubBlock01List { get; set; }

        public IVPBusComponent CpComponent { get; set; }

        private ushort _networkId;
        /// <summary>
        /// While PnController is set, the getter ignores the stored value. Example: with no
        /// controller, setting 7 reads back 7; after a controller with network id 3 is assigned, it
        /// reads 3 until the controller is cleared.
        /// </summary>
        public ushort NetworkId
        {
            get { return PnController != null ? PnController.NetworkId : _networkId; }
            set { _networkId = value; }
        }

        /// <summary>
        /// Set only by callers; it is not derived from SubSystemDataBlocks.
        /// </summary>
        public short CountOfSdbs { get; set; }
        #endregion

        private void InitProperties()
        {
            // Unlike the other types, StateByte is left at its default here.
            ExtensionHeader = new VPS7SdbExtensionComponentHeader()
            {
                CpTypeIdentifier = 0xA7C4,
                RackNumberCp = 0,
                SlotNumberCp = 2,
                SubSlotNumberCp = 2,
                SdbRawTypeIdentifier = TypeCode,
                RemoteTsapId1 = 0
            };

            SubSystemDataBlocks = new Collection<VPS7SystemDataBlock>();
            SubBlock01List = new Collection<VPSdb2005SubBlock01>();
            // Goes through the setter, so the value lands in _networkId and is returned only while
            // no controller is assigned.
            NetworkId = 100;
        }

        public override string ToExtendedString()
        {
            // The text comes entirely from VPInformationSdb2005.
            return VPInformationSdb2005.CreateInformations(this);
        }
    }
}
