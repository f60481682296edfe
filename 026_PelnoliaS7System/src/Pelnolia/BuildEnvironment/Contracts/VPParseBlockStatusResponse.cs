using Pelnolia.S7System.CompilerManagement.Arguments;

namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The status of each line, or the error number.
    /// </summary>
    public class VPParseBlockStatusResponse
    {
        public int? ErrorNumber { get; set; }
        public VPBlockStatusInfo[] BlockStatusInfos { get; set; } = new VPBlockStatusInfo[0];
    }
}
