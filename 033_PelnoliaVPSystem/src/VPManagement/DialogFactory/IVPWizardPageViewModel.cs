using System;

namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public interface IVPWizardPageViewModel : IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the page.
        /// </summary>
        /// <value>The wizard page.</value>
        IVPDialogContent Page { get; set; }

        /// <summary>
        /// Gets a value indicating whether [can return].
        /// </summary>
        /// <value><c>true</c> if [can return]; otherwise, <c>false</c>.</value>
        bool CanReturn { get;}

        /// <summary>
        /// Gets a value indicating whether [can proceed].
        /// </summary>
        /// <value><c>true</c> if [can proceed]; otherwise, <c>false</c>.</value>
        bool CanProceed { get; }

        /// <summary>
        /// Called when [proceeding].
        /// </summary>
        bool OnProceeding();
        /// <summary>
        /// The backward counterpart of OnProceeding, and it likewise returns bool.
        /// </summary>
        bool OnReturning();
        /// <summary>
        /// Takes the navigation direction, Forward or Backward, which are the only two values.
        /// </summary>
        void OpenPage(EVPDialogWizardNavigationDirection direction);
        void CancelCurrentPageAction();
        #endregion Public Methods
    }
}
