using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockParsers
{
    /// <summary>
    /// Reads a 7000 block back into a <see cref="VPS7SystemDataBlock7000"/>.
    /// </summary>
    internal class VPParserSdb7000 : VPParserSdb70xx<VPS7SystemDataBlock7000>
    {
        public static VPParserSdb7000 Instance = new VPParserSdb7000();

        public VPParserSdb7000() : base(VPS7SystemDataBlock7000.Sdb7000TypeIdentifier)
        {
        }
    }
}
