using System;

namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    /// <summary>
    /// Interface für einen Wizard
    /// </summary>
    public interface IVPDialogWizzardPage
    {
        #region Public Methods

        void OnRefresh();
        /// <summary>
        /// This overload passes an untyped tag. The parameterless form passes none.
        /// </summary>
        void OnRefresh(Object tag);

        #endregion Public Methods
    }
}
