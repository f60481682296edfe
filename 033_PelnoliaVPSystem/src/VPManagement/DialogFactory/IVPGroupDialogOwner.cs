/*
 * A dialog owner whose content is split into groups. It lists the group items and exposes a
 * command that takes an int, named for group item changes.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public interface IVPGroupDialogOwner : IVPDialogOwner, IVPDialogFrameOwner
    {
        #region Properties

        VPDelegateCommand<int> GroupItemChangedCommand { get; }
        #endregion Properties

        #region Public Methods

        List<IVPDialogGroupItem> DialogGroupItems();
        #endregion Public Methods
    }
}
