/*
 * A dialog window frame that adds a default size, the content control it shows, a CloseSuspended
 * flag and SetFocus.
 */
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public interface IVPDialogWindow : IVPDialogWindowFrame
    {
        #region Properties

        double DefaultHeight { get; set; }
        double DefaultWidth { get; set; }

        IVPDialogContent DialogContentControl { get; set; }
        bool CloseSuspended { get; set; }
        #endregion Properties

        #region Public Methods

        void SetFocus();
        #endregion Public Methods
    }
}
