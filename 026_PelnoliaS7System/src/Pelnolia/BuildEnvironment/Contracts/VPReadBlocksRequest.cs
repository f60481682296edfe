using System.Collections.Generic;

namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Reads and disassembles the given blocks of one station.
    /// </summary>
    public class VPReadBlocksRequest
    {
        public int StationNumber { get; set; }
        public List<VPBlockInformation> BlocksToRead { get; set; }
    }
}
