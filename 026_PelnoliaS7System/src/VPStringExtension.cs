namespace Pelnolia.S7System
{
    /// <summary>
    /// Null-safe string helpers used throughout the S7 system.
    /// </summary>
    public static class VPStringExtension
    {
        /// <summary>
        /// True when the text is null, empty or only white space.
        /// </summary>
        public static bool IsNullOrWhitespace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        /// <summary>
        /// The text, or an empty string for null.
        /// </summary>
        public static string NullAsEmpty(this string text)
        {
            return text ?? string.Empty;
        }
    }
}
