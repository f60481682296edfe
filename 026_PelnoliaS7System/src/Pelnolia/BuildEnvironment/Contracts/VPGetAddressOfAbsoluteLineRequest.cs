namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Asks for the code address of an absolute line of a block.
    /// </summary>
    public class VPGetAddressOfAbsoluteLineRequest
    {
        public VPBlockInformation Block { get; set; }
        public int AbsoluteLine { get; set; }
        public bool IsCallSequence { get; set; }
    }
}
