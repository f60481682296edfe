using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks
{
    /// <summary>
    /// Slave list of the 7002 block: block id 1, block length, slave count and the four-byte node
    /// ids, as the owning block's CountOfSlaves and SlaveIdentifiers hold them.
    /// </summary>
    internal class VPS7Sdb7002SubBlock01 : VPS7SystemDataSubBlock
    {
        public IVPEthercatMasterElement MasterElement { get; set; }

        public override byte[] CreateBinary()
        {
            var sdb = Owner as IVPS7SystemDataBlock7002;
            Binary = new VPBinary();
            Binary.AppendTwoBytes(1);
            Binary.AppendTwoBytes(0);
            Binary.AppendTwoBytes(sdb?.CountOfSlaves ?? 0);
            if (sdb?.SlaveIdentifiers != null)
            {
                foreach (var id in sdb.SlaveIdentifiers)
                {
                    Binary.AppendFourBytes(id);
                }
            }
            Binary.InsertTwoBytes(2, Binary.Length);
            return Binary.Bytes;
        }
    }
}
