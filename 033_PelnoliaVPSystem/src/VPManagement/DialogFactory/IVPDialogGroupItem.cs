namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    /// <summary>
    /// An entry in a dialog's group list. IVPGroupDialogOwner.DialogGroupItems returns these.
    /// </summary>
    public interface IVPDialogGroupItem
    {
        #region Properties

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        string Caption { get; set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        int Index { get; set; }

        bool IsSelected { get; set; }

        bool IsSeperator { get; set; }

        #endregion Properties
    }
}
