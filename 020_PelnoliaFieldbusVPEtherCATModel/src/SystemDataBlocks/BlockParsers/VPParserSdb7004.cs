using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockParsers
{
    /// <summary>
    /// Reads a 7004 block back into a <see cref="VPS7SystemDataBlock7004"/>.
    /// </summary>
    internal class VPParserSdb7004 : VPParserSdb70xx<VPS7SystemDataBlock7004>
    {
        public static VPParserSdb7004 Instance = new VPParserSdb7004();

        public VPParserSdb7004() : base(VPS7SystemDataBlock7004.Sdb7004TypeIdentifier)
        {
        }
    }
}
