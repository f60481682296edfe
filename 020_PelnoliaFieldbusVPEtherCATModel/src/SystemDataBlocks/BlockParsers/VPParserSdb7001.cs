using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockParsers
{
    /// <summary>
    /// Reads a 7001 block back into a <see cref="VPS7SystemDataBlock7001"/>.
    /// </summary>
    internal class VPParserSdb7001 : VPParserSdb70xx<VPS7SystemDataBlock7001>
    {
        public static VPParserSdb7001 Instance = new VPParserSdb7001();

        public VPParserSdb7001() : base(VPS7SystemDataBlock7001.Sdb7001TypeIdentifier)
        {
        }
    }
}
