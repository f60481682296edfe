namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    using BaseTypes;

    /// <summary>
    /// SelectedText is read-only; change the selection through SelectedTextRange.
    /// </summary>
    public interface IVPTextSelectionProvider
    {
        /// <summary>
        /// Gets the string of the selected text.
        /// </summary>
        /// <value>The selected text.</value>
        string SelectedText { get; }

        /// <summary>
        /// Gets or sets the selection range.
        /// </summary>
        /// <value>The selection range.</value>
        VPTextRange SelectedTextRange { get; set; }
    }
}
