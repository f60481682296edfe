/*
 * System data block of type 700 that carries one connection node, under a block number the caller
 * chooses.
 */
using Pelnolia.VPSystem.VPObjects.VPConnections;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    internal class VPS7SystemDataBlock0700 : VPS7SystemDataBlock
    {
        public IVPConnectionNode Connection { get; set; }

        public VPS7SystemDataBlock0700(ushort blockNumber)
            : base(11, blockNumber, 700, 0)
        {
        }
    }
}
