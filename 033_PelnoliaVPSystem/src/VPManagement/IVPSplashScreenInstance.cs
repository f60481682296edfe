/*
 * Lets startup code write status text to a splash screen and ask for its focus, which reports
 * success as a bool.
 */
namespace Pelnolia.VPSystem.VPManagement
{
    public interface IVPSplashScreenInstance
    {
        void UpdateStatusMessage(string msg);
        bool Focus();
    }
}
