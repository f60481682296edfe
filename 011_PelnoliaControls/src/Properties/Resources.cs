namespace Pelnolia.Controls.Properties
{
    /// <summary>
    /// Texts the controls library ships with.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Connection description of a temporary XML storage; the clipboard provider empties the
        /// source of its xmlStorage binding before it connects.
        /// </summary>
        internal static string XmlConnection => "<connection>\r\n  <binding name=\"xmlStorage\" source=\"\" />\r\n</connection>";
    }
}
