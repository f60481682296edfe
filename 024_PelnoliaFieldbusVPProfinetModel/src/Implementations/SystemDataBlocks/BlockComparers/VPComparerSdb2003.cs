using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockComparers
{
    /// <summary>
    /// Compares two SDB 2003; when they differ, the device configuration parts report their
    /// differences field by field.
    /// </summary>
    public class VPComparerSdb2003 : IVPSdbComparer
    {
        public static VPComparerSdb2003 Instance = new VPComparerSdb2003();

        public bool CanCreate(int typeIdentifier)
        {
            return typeIdentifier == 2003;
        }

        public bool Compare(IVPS7SystemDataBlock sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            var result = VPBaseComparerSdb.Compare(sourceBlock, compareBlock);
            // Runs only when the base comparison failed and both blocks are 2003. The result of
            // CompareTo is discarded, so the return value stays the base result.
            if (!result && sourceBlock is VPS7SystemDataBlock2003 source && compareBlock is VPS7SystemDataBlock2003 target)
                source.DeviceConfigBlock.CompareTo(target.DeviceConfigBlock);
            return result;
        }
    }
}
