namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Enumeration of possible password modes.
    /// </summary>
    public enum EVPPasswordModus
    {
        /// <summary>
        /// Values are the char codes of 'R' and 'W'.
        /// </summary>
        Read = 'R',
        Write = 'W'
    }
}
