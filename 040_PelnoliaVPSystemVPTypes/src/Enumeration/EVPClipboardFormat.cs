namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Values are implicit, running from 0 in declaration order, so inserting a member renumbers
    /// every member after it.
    /// </summary>
    public enum EVPClipboardFormat
    {
        Text,
        UnicodeText,
        Bitmap,
        Html,
        Rtf,
        Csv,
        Audio,
        Xml,

        // Names under which the callers use the formats above.
        Image = Bitmap,
        HTML = Html,
        RTF = Rtf,
        CSV = Csv,
        WAV = Audio,

        /// <summary>
        /// The program's own text content, read back as plain text.
        /// </summary>
        Content,
        XmlBmElementList,
        ysComponent
    }
}
