namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Clock synchronisation of the CP: one byte, 1 when the CP takes part.
    /// </summary>
    public class VPS7Sdb3100SubBlock0E00 : VPS7Sdb3100SubBlock
    {
        public VPS7Sdb3100SubBlock0E00()
        {
            Identifier = 0x0E00;
        }

        public bool IsClockSync { get; set; }

        protected override void ExtractContent(byte[] content)
        {
            IsClockSync = content.Length > 0 && content[0] != 0;
        }

        protected override byte[] CreateContent()
        {
            return new[] { (byte)(IsClockSync ? 1 : 0) };
        }
    }
}
