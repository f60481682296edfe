/*
 * A dialog window that shows a list of group items with a selected index. It has a command that
 * takes an int for group changes and a ContentPresenter for the main content footer.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public interface IVPGroupDialogWindow : IVPDialogWindow
    {
        #region Properties

        VPDelegateCommand<int> DialogGroupChangedCommand { get; set; }
        List<IVPDialogGroupItem> GroupItemSource { get; set; }
        int SelectedGroupItemIndex { get; set; }

        ContentPresenter MainContentFooter { get; set; }
        #endregion Properties
    }
}
