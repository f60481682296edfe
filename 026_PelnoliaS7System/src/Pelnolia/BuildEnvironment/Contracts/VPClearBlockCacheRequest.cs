namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Clears the cached block of a service; a null request clears all blocks.
    /// </summary>
    public class VPClearBlockCacheRequest
    {
        public VPBlockInformation Block { get; set; }
    }
}
