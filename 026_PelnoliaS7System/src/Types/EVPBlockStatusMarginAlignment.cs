namespace Pelnolia.S7System.Types
{
    /// <summary>
    /// Alignment of the margin on the status display.
    /// </summary>
    public enum EVPBlockStatusMarginAlignment
    {
        /// <summary>
        /// Right and Left are fixed positions; Custom leaves placement to the caller.
        /// </summary>
        Right,
        Left,
        Custom
    }
}
