/*
 * A dialog window that adds the index of the selected wizard page.
 */
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
	public interface IVPDialogWizzardWindow : IVPDialogWindow
	{
        #region Properties

        int SelectedPageIndex { get; set; }
        #endregion Properties
    }
}
