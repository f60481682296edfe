using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Directory of the archived files on the CPU: one container per file, read from the
    /// component data (see VPParserSdb32768).
    /// </summary>
    public class VPSystemDataBlock32768 : VPS7SystemDataBlock
    {
        public VPSystemDataBlock32768(ushort blockNumber)
            : base(0x0B, blockNumber, 32768, 0)
        {
        }

        public List<VPSdb32770Container> Sdb32770ContainerList { get; set; } = new List<VPSdb32770Container>();
    }
}
