namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Enumeration of available actions for the project tree.
    /// This enumeration is used to flag if a copy or cut operation is started.
    /// </summary>
    public enum EVPProjectTreeActionType
    {
        /// <summary>
        /// Unknown is 0, so the default means neither copy nor cut.
        /// </summary>
        Unknown = 0,
        Copy = 1,
        Cut = 2
    }
}
