using System.Linq;
using System.Text;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Subnet of the CP: the two words of the subnet id (high byte first), then the subnet name
    /// (length byte and ASCII text).
    /// </summary>
    public class VPS7Sdb3100SubBlock0400 : VPS7Sdb3100SubBlock
    {
        public VPS7Sdb3100SubBlock0400()
        {
            Identifier = 0x0400;
        }

        public ushort SubNetHiWord { get; set; }

        public ushort SubNetLoWord { get; set; }

        public string SubNetName { get; set; } = string.Empty;

        protected override void ExtractContent(byte[] content)
        {
            if (content.Length < 5) return;
            SubNetHiWord = ByteHelper.Instance.MakeUShortRev(content[0], content[1]);
            SubNetLoWord = ByteHelper.Instance.MakeUShortRev(content[2], content[3]);
            SubNetName = VPS7Sdb3100SubBlock1800.ReadText(content, 4);
        }

        protected override byte[] CreateContent()
        {
            var words = new[] { (byte)(SubNetHiWord >> 8), (byte)SubNetHiWord, (byte)(SubNetLoWord >> 8), (byte)SubNetLoWord };
            return words.Concat(VPS7Sdb3100SubBlock1800.WriteText(SubNetName)).ToArray();
        }
    }
}
