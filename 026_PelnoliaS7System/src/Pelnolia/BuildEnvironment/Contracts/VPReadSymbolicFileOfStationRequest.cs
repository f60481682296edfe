namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Writes the symbol table of one station into a file.
    /// </summary>
    public class VPReadSymbolicFileOfStationRequest
    {
        public int StationNumber { get; set; }
        public string TargetFile { get; set; }
    }
}
