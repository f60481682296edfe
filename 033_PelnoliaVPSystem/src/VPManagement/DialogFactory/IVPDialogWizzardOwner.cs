/*
 * A wizard owner that lists which dialog button types are visible on a given page index.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.Enumeration;
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public interface IVPDialogWizzardOwner : IVPDialogOwner, IVPDialogFrameOwner
    {
        #region Public Methods

        List<EVPDialogButtonTypes> VisibleWizzardButtons(int pageIndex);
        #endregion Public Methods
    }
}
