namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Checks one parameter line of a block call.
    /// </summary>
    public class VPCheckParameterLineRequest
    {
        public VPBlockInformation CallingBlock { get; set; }
        public VPBlockInformation CalledBlock { get; set; }
        public string ParameterLine { get; set; }
    }
}
