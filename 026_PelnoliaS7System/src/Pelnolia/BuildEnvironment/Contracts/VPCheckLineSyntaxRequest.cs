namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Checks the syntax of one STL line of a block.
    /// </summary>
    public class VPCheckLineSyntaxRequest
    {
        public VPBlockInformation Block { get; set; }
        public string Line { get; set; }
    }
}
