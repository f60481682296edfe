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
    }
}
