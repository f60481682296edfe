namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The STL syntax check service of the build environment.
    /// </summary>
    public interface IVPStlSyntaxCheckService : IVPBuildEnvironmentService
    {
    }
}
