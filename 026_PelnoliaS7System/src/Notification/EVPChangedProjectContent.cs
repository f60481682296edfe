namespace Pelnolia.S7System.Notification
{
    using Pelnolia.S7System.EventArguments;

    /// <summary>
    /// Enum for determing type of project change.
    /// </summary>
    public enum EVPChangedProjectContent
    {
        /// <summary>
        /// Raised when a block is compiled.
        /// </summary>
        CompileBlock,
        /// <summary>
        /// Raised when the active editor tab changes.
        /// </summary>
        ActiveTabChanged
    }
}
