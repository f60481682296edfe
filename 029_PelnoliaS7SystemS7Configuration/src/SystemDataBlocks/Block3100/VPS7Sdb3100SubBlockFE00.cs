namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// CBA communication of the CP: one byte, 1 when it is used.
    /// </summary>
    public class VPS7Sdb3100SubBlockFE00 : VPS7Sdb3100SubBlock
    {
        public VPS7Sdb3100SubBlockFE00()
        {
            Identifier = 0xFE00;
        }

        public bool UseCbaCommunication { get; set; }

        protected override void ExtractContent(byte[] content)
        {
            UseCbaCommunication = content.Length > 0 && content[0] != 0;
        }

        protected override byte[] CreateContent()
        {
            return new[] { (byte)(UseCbaCommunication ? 1 : 0) };
        }
    }
}
