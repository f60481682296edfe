namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Compiles a registered block into its MC7 binary.
    /// </summary>
    public class VPCompileBlockRequest
    {
        public VPBlockInformation Block { get; set; }
        public bool UseCache { get; set; }
    }
}
