namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Turns the MC7 code of a block back into STL.
    /// </summary>
    public class VPDisassembleBlockRequest
    {
        public VPBlockInformation Block { get; set; }
        public byte[] Mc7Bytes { get; set; }
        public bool UseProjectVariableNames { get; set; }
    }
}
