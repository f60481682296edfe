namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The STL source of a disassembled block, or the error number.
    /// </summary>
    public class VPDisassembleBlockResponse
    {
        public bool Success { get; set; }
        public string DecompiledBlock { get; set; }
        public int? ErrorNumber { get; set; }
    }
}
