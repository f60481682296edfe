/*
 * Exposes only RegisterHandler, which takes no arguments and returns nothing.
 */
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public interface IVPDialogProvider
    {
        #region Public Methods

        void RegisterHandler();
        #endregion Public Methods
    }
}
