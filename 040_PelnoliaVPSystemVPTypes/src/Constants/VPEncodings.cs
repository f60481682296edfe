using System.Text;

namespace Pelnolia.VPSystem.VPTypes.Constants
{
    /// <summary>
    /// The text encodings of the program: S7 sources and compiler files are single byte ANSI text
    /// (code page 1252), everything the user interface reads and writes is UTF-8.
    /// </summary>
    public static class VPEncodings
    {
        public static readonly Encoding CompilerEncoding = Encoding.GetEncoding(1252);

        public static readonly Encoding UiEncoding = Encoding.UTF8;
    }
}
