using System.Collections.Generic;
using System.Linq;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks
{
    /// <summary>
    /// Directory of the 7000 block. Layout (high byte first): section count, IO system, offsets of
    /// the slave, master, ENI and IO mapping sections, then the slave (7002), master (7001, 7004)
    /// and ENI (7003) sections. A section holds its block count and block length, then per block:
    /// entry length, block number, place of use, transfer order, (slave section only: slave count
    /// and four-byte slave numbers,) the six-byte time stamp and (other sections only) two bytes.
    /// </summary>
    internal class VPS7Sdb7000SubBlock01 : VPS7SystemDataSubBlock
    {
        private const int HeaderLength = 12;

        public IVPEthercatMasterElement MasterElement { get; set; }

        public override byte[] CreateBinary()
        {
            var blocks = MasterElement?.EthercatConfiguration.SdbManager?.SystemDataBlocks?.ToList() ?? new List<IVPS7SystemDataBlock>();
            var slaveSection = CreateSection(blocks.OfType<VPS7SystemDataBlock7002>(), true);
            var masterSection = CreateSection(blocks.Where(b => b is VPS7SystemDataBlock7001 || b is VPS7SystemDataBlock7004), false);
            var eniSection = CreateSection(blocks.OfType<VPS7SystemDataBlock7003>(), false);

            Binary = new VPBinary();
            Binary.AppendTwoBytes(3);
            Binary.AppendTwoBytes(1);
            Binary.AppendTwoBytes(HeaderLength);
            Binary.AppendTwoBytes((ushort)(HeaderLength + slaveSection.Length));
            Binary.AppendTwoBytes((ushort)(HeaderLength + slaveSection.Length + masterSection.Length));
            // No IO mapping section is written.
            Binary.AppendTwoBytes(0);
            Binary.AppendBytes(slaveSection);
            Binary.AppendBytes(masterSection);
            Binary.AppendBytes(eniSection);
            return Binary.Bytes;
        }

        private static byte[] CreateSection(IEnumerable<IVPS7SystemDataBlock> blocks, bool isSlaveSection)
        {
            var entries = new VPBinary();
            ushort count = 0;
            foreach (var sdb in blocks)
            {
                var entry = new VPBinary();
                entry.AppendTwoBytes(0);
                entry.AppendTwoBytes(sdb.SystemBlockHeader.BlockNumber);
                entry.AppendTwoBytes(0);
                entry.AppendTwoBytes(count);
                var slaves = sdb as VPS7SystemDataBlock7002;
                if (isSlaveSection && slaves != null)
                {
                    var ids = slaves.SdbSlaves?.Select(s => s.NodeId).ToArray() ?? new int[0];
                    entry.AppendTwoBytes((ushort)ids.Length);
                    foreach (var id in ids)
                    {
                        entry.AppendFourBytes(id);
                    }
                }
                entry.AppendBytes(sdb.SystemBlockHeader.CodeTimeStamp.CreateStream());
                if (!isSlaveSection)
                {
                    entry.AppendZeroBytes(2);
                }
                entry.InsertTwoBytes(0, entry.Length);
                entries.AppendBytes(entry.Bytes);
                count++;
            }

            var section = new VPBinary();
            section.AppendTwoBytes(count);
            section.AppendTwoBytes((ushort)(4 + (entries.Bytes?.Length ?? 0)));
            if (entries.Bytes != null)
            {
                section.AppendBytes(entries.Bytes);
            }
            return section.Bytes;
        }
    }
}
