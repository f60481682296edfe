// Stand-in: the program keeps these strings hidden in a packed resource that this build does not
// hold. It is not rebuilt and nothing is decoded here, so every string reads as empty.
namespace EmbeddedResources
{
    /// <summary>
    /// The table of the program's hidden strings, looked up by number.
    /// </summary>
    internal static class StringTable
    {
        /// <summary>
        /// Returns the hidden string with this number. This build holds none, so the result is
        /// always empty.
        /// </summary>
        internal static string GetString(int id)
        {
            return string.Empty;
        }
    }
}
