using System;
using System.Windows;
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    /// <summary>
    /// Consumer of VPDialog-framework must use this interface to display content inside dialog frame.
    /// Normally the content control binds to the caller.
    /// </summary>
    public interface IVPDialogContent : IDisposable
    {
        #region Properties

        String MainContentHeader { get; set; }
        /// <summary>
        /// The minimum size the content asks of its parent frame, each given as a double.
        /// </summary>
        double MinParentHeight { get; set; }
        double MinParentWidth { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IVPDialogContent"/> is visibility.
        /// </summary>
        /// <value><c>true</c> if visibility; otherwise, <c>false</c>.</value>
        Visibility Visibility { get; set; }

        #endregion Properties

        #region Public Methods

        ///<summary>
        /// Method to reset content inside dialog frame to default values.
        /// e.g. Reset textboxes etc.
        ///</summary>
        void Refresh();
        #endregion Public Methods
    }
}
