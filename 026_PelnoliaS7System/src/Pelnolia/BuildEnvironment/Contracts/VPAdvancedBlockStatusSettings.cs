using Pelnolia.S7System.Types;

namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The call path that the block status of a block is taken in.
    /// </summary>
    public class VPAdvancedBlockStatusSettings : VPBlockStatusCallingInfo
    {
    }
}
