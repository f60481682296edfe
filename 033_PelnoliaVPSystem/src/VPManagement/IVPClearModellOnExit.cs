/*
 * Declares a single parameterless OnExit hook for implementing types to provide.
 */
namespace Pelnolia.VPSystem.VPManagement
{
    public interface IVPClearModellOnExit
    {
        void OnExit();
    }
}
