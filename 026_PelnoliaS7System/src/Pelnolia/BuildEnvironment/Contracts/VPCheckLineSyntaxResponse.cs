namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The formatted line when it is valid, else the error and where it stands.
    /// </summary>
    public class VPCheckLineSyntaxResponse
    {
        public bool IsValid { get; set; }
        public string FormattedLine { get; set; }
        public int ErrorNumber { get; set; }
        public int InvalidPosInLine { get; set; }
        public bool IsOperandInvalid { get; set; }
        public bool IsOperationInvalid { get; set; }
    }
}
