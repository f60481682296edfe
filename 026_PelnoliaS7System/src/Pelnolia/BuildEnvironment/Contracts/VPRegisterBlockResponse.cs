using Pelnolia.S7System.CompilerManagement.Errors;

namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Result of a block registration; the errors when it failed.
    /// </summary>
    public class VPRegisterBlockResponse
    {
        public bool Success { get; set; }
        public VPCompilerErrorInfo[] CompilerErrorInfos { get; set; } = new VPCompilerErrorInfo[0];
    }
}
