using System.Text;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Origin entry of an SDB 32768 directory: identifier (2 bytes), length of the sub-block
    /// (2 bytes, high byte first), the file size (4 bytes, high byte first), then the original
    /// path as ASCII text.
    /// </summary>
    public class VPSdb32768SubblockE3
    {
        public const int HEADERLENGHT = 8;

        public void ExtractBinaryStream(byte[] stream, VPSdb32770Container container)
        {
            if (stream == null || stream.Length < HEADERLENGHT || container == null) return;
            container.FileSize = ByteHelper.Instance.MakeInt32Rev(stream[4], stream[5], stream[6], stream[7]);
            container.OriginalPath = Encoding.ASCII.GetString(stream, HEADERLENGHT, stream.Length - HEADERLENGHT).TrimEnd('\0');
        }
    }
}
