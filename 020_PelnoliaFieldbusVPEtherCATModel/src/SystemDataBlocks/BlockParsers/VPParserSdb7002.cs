using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockParsers
{
    /// <summary>
    /// Reads a 7002 block back into a <see cref="VPS7SystemDataBlock7002"/>.
    /// </summary>
    internal class VPParserSdb7002 : VPParserSdb70xx<VPS7SystemDataBlock7002>
    {
        public static VPParserSdb7002 Instance = new VPParserSdb7002();

        public VPParserSdb7002() : base(VPS7SystemDataBlock7002.Sdb7002TypeIdentifier)
        {
        }
    }
}
