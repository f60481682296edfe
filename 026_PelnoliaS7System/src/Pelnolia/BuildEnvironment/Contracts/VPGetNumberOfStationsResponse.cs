namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The number of stations of the imported project, or the error number.
    /// </summary>
    public class VPGetNumberOfStationsResponse
    {
        public int CountOfStations { get; set; }
        public int? ErrorNumber { get; set; }
    }
}
