namespace Pelnolia.S7System.Types
{
    /// <summary>
    /// Value display formatting toggles.
    /// </summary>
    public enum EVPBlockStatusValueDisplayFormat
    {
        /// <summary>
        /// Values start at 1, so 0 is not a valid format.
        /// </summary>
        Binary = 1,
        SignedInteger = 2,
        Hexadecimal = 3,
        Real = 4
    }
}
