using System;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks
{
    /// <summary>
    /// EtherCAT stack block of the 7001 block: block id 2, block length (without the id), bus cycle
    /// time and the distributed clock settings, four bytes each.
    /// </summary>
    internal class VPS7Sdb7001SubBlock02 : VPS7SystemDataSubBlock
    {
        public Int32 BusCycleTime { get; set; }

        public Int32 DcTimeout { get; set; }

        public Int32 DcDevLimit { get; set; }

        public Int32 DcSettleTime { get; set; }

        public Int32 DcTotalBurstLength { get; set; }

        public Int32 DcBurstBulk { get; set; }

        public Int32 DcMode { get; set; }

        public Int32 DcCtrlSetValue { get; set; }

        public Int32 DcInSyncLimit { get; set; }

        public override byte[] CreateBinary()
        {
            Binary = new VPBinary();
            Binary.AppendTwoBytes(2);
            Binary.AppendTwoBytes(0);
            foreach (var value in new[] { BusCycleTime, DcTimeout, DcDevLimit, DcSettleTime, DcTotalBurstLength, DcBurstBulk, DcMode, DcCtrlSetValue, DcInSyncLimit })
            {
                Binary.AppendFourBytes(value);
            }
            Binary.InsertTwoBytes(2, Binary.Length - 2);
            return Binary.Bytes;
        }
    }
}
