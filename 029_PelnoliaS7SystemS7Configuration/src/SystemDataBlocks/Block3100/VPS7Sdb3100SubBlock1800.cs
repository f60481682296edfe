using System;
using System.Linq;
using System.Text;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Name of the project the CP belongs to (length byte and ASCII text).
    /// </summary>
    public class VPS7Sdb3100SubBlock1800 : VPS7Sdb3100SubBlock
    {
        public VPS7Sdb3100SubBlock1800()
        {
            Identifier = 0x1800;
        }

        public string ProjectName { get; set; } = string.Empty;

        protected override void ExtractContent(byte[] content)
        {
            ProjectName = ReadText(content, 0);
        }

        protected override byte[] CreateContent()
        {
            return WriteText(ProjectName);
        }

        internal static string ReadText(byte[] content, int index)
        {
            // An index past the end gives an empty name.
            if (index >= content.Length) return string.Empty;
            // The length byte is capped by the bytes that follow, so [5, 'a', 'b'] reads "ab".
            return Encoding.ASCII.GetString(content, index + 1, Math.Min(content[index], content.Length - index - 1));
        }

        internal static byte[] WriteText(string text)
        {
            // The text is cut to 255 bytes so that its length fits in the leading byte; non-ASCII
            // characters become '?'.
            var bytes = Encoding.ASCII.GetBytes(text ?? string.Empty).Take(byte.MaxValue).ToArray();
            return new[] { (byte)bytes.Length }.Concat(bytes).ToArray();
        }
    }
}
