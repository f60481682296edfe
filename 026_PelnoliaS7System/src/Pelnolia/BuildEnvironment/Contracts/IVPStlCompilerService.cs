namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The STL compiler service of the build environment.
    /// </summary>
    public interface IVPStlCompilerService : IVPBuildEnvironmentService
    {
        VPCompileBlockResponse CompileBlock(VPCompileBlockRequest request);
    }
}
