namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Enumeration of available actions for VPVariables
    /// </summary>
    public enum EVPVariablesActionType
    {
        /// <summary>
        /// Unknown is 0, so the default means neither copy nor cut.
        /// </summary>
        Unknown = 0,
        Copy = 1,
        Cut = 2
    }
}
