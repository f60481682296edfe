namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Asks for the blocks of one station of the imported project.
    /// </summary>
    public class VPGetBlocksOfStationRequest
    {
        public int StationNumber { get; set; }
    }
}
