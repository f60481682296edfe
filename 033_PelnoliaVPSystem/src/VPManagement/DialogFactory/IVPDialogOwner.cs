/*
 * A dialog owner that supplies buttons and the content for a page chosen by index, 0 by default.
 */
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public interface IVPDialogOwner : IVPDialogFrameOwner
    {
        #region Public Methods

        IVPDialogContent GetDialogContent(int index = 0);
        #endregion Public Methods
    }
}
