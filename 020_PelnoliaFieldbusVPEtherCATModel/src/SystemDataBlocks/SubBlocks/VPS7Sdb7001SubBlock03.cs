using System;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks
{
    /// <summary>
    /// EtherCAT application block of the 7001 block: block id 3, block length (without the id),
    /// then bus cycle time, slave counts, process image sizes and state change timeout (four bytes
    /// each) and the switches (two bytes each).
    /// </summary>
    internal class VPS7Sdb7001SubBlock03 : VPS7SystemDataSubBlock
    {
        public Int32 BusCycleTime { get; set; }

        public uint CountOfSlaves { get; set; }

        public uint ByteSizeProcessImageInput { get; set; }

        public uint ByteSizeProcessImageOutput { get; set; }

        public Int32 OptionalSlavesCount { get; set; }

        public Int32 MasterStateChangeTimeout { get; set; }

        public UInt16 ContinuousPropagationCompensation { get; set; }

        public UInt16 DistributedClockes { get; set; }

        public UInt16 AutoPolling { get; set; }

        public UInt16 ReInitAfterSlaveErrors { get; set; }

        public override byte[] CreateBinary()
        {
            Binary = new VPBinary();
            Binary.AppendTwoBytes(3);
            Binary.AppendTwoBytes(0);
            Binary.AppendFourBytes(BusCycleTime);
            Binary.AppendFourBytes((int)CountOfSlaves);
            Binary.AppendFourBytes(OptionalSlavesCount);
            Binary.AppendFourBytes((int)ByteSizeProcessImageInput);
            Binary.AppendFourBytes((int)ByteSizeProcessImageOutput);
            Binary.AppendFourBytes(MasterStateChangeTimeout);
            Binary.AppendTwoBytes(ContinuousPropagationCompensation);
            Binary.AppendTwoBytes(DistributedClockes);
            Binary.AppendTwoBytes(AutoPolling);
            Binary.AppendTwoBytes(ReInitAfterSlaveErrors);
            Binary.InsertTwoBytes(2, Binary.Length - 2);
            return Binary.Bytes;
        }
    }
}
