namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Asks for the summary of one station of the imported project.
    /// </summary>
    public class VPGetInfoAboutStationRequest
    {
        public int StationNumber { get; set; }
    }
}
