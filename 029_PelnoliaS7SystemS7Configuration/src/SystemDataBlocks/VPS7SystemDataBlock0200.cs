/*
 * System data block 200 that carries a sequence of connection nodes; its base header values are
 * fixed.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPConnections;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    internal class VPS7SystemDataBlock0200 : VPS7SystemDataBlock
    {
        public IEnumerable<IVPConnectionNode> Connections { get; set; }

        public VPS7SystemDataBlock0200()
            : base(11, 200, 200, 0)
        {
        }
    }
}
