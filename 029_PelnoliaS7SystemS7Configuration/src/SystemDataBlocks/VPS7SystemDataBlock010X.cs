using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Blocks 100 to 103: the parameters of the I/O modules of rack 0 to 3, one section per slot.
    /// The block manager adds the modules of the rack to Components.
    /// </summary>
    internal class VPS7SystemDataBlock010X : VPS7SystemDataBlock
    {
        public VPS7SystemDataBlock010X(ushort blockNumber)
            : base(11, blockNumber, blockNumber, BlockInfo.PackSiemensFlags)
        {
        }

        public VPS7SystemDataBlock010X(byte blockType, ushort blockNumber, byte[] stream)
            : base(blockType, blockNumber, stream, blockNumber, BlockInfo.PackSiemensFlags)
        {
        }

        public Collection<ICmpIo> Components { get; } = new Collection<ICmpIo>();

        public Collection<VPS7100Section> S7100Sections { get; set; } = new Collection<VPS7100Section>();
    }
}
