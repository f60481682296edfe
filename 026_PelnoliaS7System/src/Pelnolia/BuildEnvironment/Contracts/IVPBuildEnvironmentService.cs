namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// A service of the build environment (compiler, syntax check) that keeps a block cache.
    /// </summary>
    public interface IVPBuildEnvironmentService
    {
        VPRegisterBlockResponse RegisterBlock(VPRegisterBlockRequest request);
        VPClearBlockCacheResponse ClearBlockCache(VPClearBlockCacheRequest request);
    }
}
