namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// How a hover container that becomes active treats the other containers of its collection.
    /// </summary>
    public enum EVPHoverContainerActivationMode
    {
        /// <summary>A view collection deactivates the others.</summary>
        DontKeepActivated,
        /// <summary>A model collection deactivates the others, so one at most is active.</summary>
        Single
    }
}
