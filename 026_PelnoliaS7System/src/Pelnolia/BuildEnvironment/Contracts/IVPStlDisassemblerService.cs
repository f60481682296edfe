namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The service that turns MC7 code of a block back into STL.
    /// </summary>
    public interface IVPStlDisassemblerService : IVPBuildEnvironmentService
    {
        VPDisassembleBlockResponse DisassembleBlock(VPDisassembleBlockRequest request);
    }
}
