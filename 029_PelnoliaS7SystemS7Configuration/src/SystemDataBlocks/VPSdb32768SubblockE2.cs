using System.Text;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// File entry of an SDB 32768 directory: identifier (2 bytes), length of the sub-block
    /// (2 bytes, high byte first), then the file name as ASCII text up to the end.
    /// </summary>
    public class VPSdb32768SubblockE2
    {
        public const int HEADERLENGHT = 4;

        public void ExtractBinaryStream(byte[] stream, VPSdb32770Container container)
        {
            if (stream == null || stream.Length < HEADERLENGHT || container == null) return;
            var length = System.Math.Min(ByteHelper.Instance.MakeUShortRev(stream[2], stream[3]), stream.Length);
            container.FileName = Encoding.ASCII.GetString(stream, HEADERLENGHT, System.Math.Max(0, length - HEADERLENGHT)).TrimEnd('\0');
        }
    }
}
