namespace Pelnolia.BuildEnvironment.Contracts.BuildManagement
{
    /// <summary>
    /// Hands out the build environment service of one kind for a project.
    /// </summary>
    public interface IVPBuildEnvironmentServiceManager<out TService>
    {
        /// <summary>
        /// The service, or null when none is available.
        /// </summary>
        TService GetService();
    }
}
