namespace Pelnolia.VPSystem.VPManagement
{

    /// <summary>
    /// Status bar extension of the main window.
    /// </summary>
    public interface IVPStatusBarExtension
    {
        /// <summary>
        /// Method refreshs the status message in statusbar to set
        /// the flashing or normal display
        /// </summary>
        void RefreshStatusMessage();
    }
}
