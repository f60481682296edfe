using System.Collections.Generic;

namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The blocks of one station.
    /// </summary>
    public class VPGetBlocksOfStationResponse
    {
        public bool Success { get; set; }
        public List<VPBlockInformation> Blocks { get; set; } = new List<VPBlockInformation>();
    }
}
