using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    /// <summary>
    ///   <para>Must be implemented by classes wich host DialogButtons.
    /// </para>
    /// </summary>
    public interface IVPDialogFrameOwner
	{
        #region Public Methods

        /// <summary>
        /// A method, not a property, so each call may build a fresh list.
        /// </summary>
        List<IVPDialogButton> DialogButtons();

        #endregion //Public Methods
    }
}
