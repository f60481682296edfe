namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Parses the raw block status data that the PLC returned.
    /// </summary>
    public class VPParseBlockStatusRequest
    {
        public byte[] MonitoringData { get; set; }
    }
}
