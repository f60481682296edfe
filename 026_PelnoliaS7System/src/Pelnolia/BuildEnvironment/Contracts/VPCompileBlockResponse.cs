using Pelnolia.S7System.CompilerManagement.Errors;

namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The compiled binary of a block, or the errors of the compilation.
    /// </summary>
    public class VPCompileBlockResponse
    {
        public bool Success { get; set; }
        public byte[] CompiledBlock { get; set; }
        public VPCompilerErrorInfo[] CompilerErrorInfos { get; set; } = new VPCompilerErrorInfo[0];
    }
}
