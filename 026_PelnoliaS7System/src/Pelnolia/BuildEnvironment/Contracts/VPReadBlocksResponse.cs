using System.Collections.Generic;
using Pelnolia.S7System.CompilerManagement.Errors;

namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The imported blocks and the errors met while reading them.
    /// </summary>
    public class VPReadBlocksResponse
    {
        public bool Success { get; set; }
        public List<VPImportedBlock> ImportedBlocks { get; set; } = new List<VPImportedBlock>();
        public VPCompilerErrorInfo[] CompilerErrorInfos { get; set; } = new VPCompilerErrorInfo[0];
    }
}
