namespace Pelnolia.VPSystem.VPManagement.VmManagement
{
    /// <summary>
    /// Helper for querying the development environment.
    /// </summary>
    public interface IVPVmManagementTools
    {
        /// <summary>
        /// Method returns the visual studio main version number.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns>
        /// Version number of visual studio, if not, then 0.
        /// </returns>
        int GetVisualStudioVersion(string version);
    }
}
