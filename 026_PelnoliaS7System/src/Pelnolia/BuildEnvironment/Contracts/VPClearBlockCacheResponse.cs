namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Result of clearing the block cache.
    /// </summary>
    public class VPClearBlockCacheResponse
    {
        public bool Success { get; set; }
    }
}
