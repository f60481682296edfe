namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The formatted parameter line when it is valid, else the error number.
    /// </summary>
    public class VPCheckParameterLineResponse
    {
        public bool IsValid { get; set; }
        public string FormattedParameterLine { get; set; }
        public int ErrorNumber { get; set; }
    }
}
