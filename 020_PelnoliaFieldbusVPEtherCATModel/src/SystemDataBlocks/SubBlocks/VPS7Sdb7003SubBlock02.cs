using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks
{
    /// <summary>
    /// ENI block of the 7003 block: block id 2, block length, data length and the packed ENI file.
    /// </summary>
    internal class VPS7Sdb7003SubBlock02 : VPS7SystemDataSubBlock
    {
        public byte[] EniData { get; set; }

        public override byte[] CreateBinary()
        {
            var data = EniData ?? new byte[0];
            Binary = new VPBinary();
            Binary.AppendTwoBytes(2);
            Binary.AppendTwoBytes((ushort)(6 + data.Length));
            Binary.AppendTwoBytes((ushort)data.Length);
            Binary.AppendBytes(data);
            return Binary.Bytes;
        }
    }
}
