using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockParsers
{
    /// <summary>
    /// Reads a 7003 block back into a <see cref="VPS7SystemDataBlock7003"/>.
    /// </summary>
    internal class VPParserSdb7003 : VPParserSdb70xx<VPS7SystemDataBlock7003>
    {
        public static VPParserSdb7003 Instance = new VPParserSdb7003();

        public VPParserSdb7003() : base(VPS7SystemDataBlock7003.Sdb7003TypeIdentifier)
        {
        }
    }
}
