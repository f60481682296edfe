namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The name of the symbol table written, or the error number.
    /// </summary>
    public class VPReadSymbolicFileOfStationResponse
    {
        public string Name { get; set; }
        public int? ErrorNumber { get; set; }
    }
}
