using System.Text;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// SDB 2003 port information of the IRT sync slave: the port over which the device is
    /// synchronised.
    /// </summary>
    internal class VPSdb2003PortInfoBlock : VPSdb2003BaseSubBlock
    {
        public uint SyncSlavePort { get; set; }

        public VPSdb2003PortInfoBlock()
        {
            BlockVersionMajor = 1;
            BlockVersionMinor = 0;
        }

        public override byte[] CreateBinary()
        {
            var irtConfiguration = (Owner as VPS7SystemDataBlock2003)?.PnController?.SimpleIrtConfiguration;
            // Without an IRT configuration, SyncSlavePort keeps its current value.
            if (irtConfiguration != null)
                SyncSlavePort = irtConfiguration.SyncSlavePort;

            CreateBinaryDefault();
            Binary.AppendTwoBytes(0x0000);
            Binary.AppendByte(BlockVersionMajor);
            Binary.AppendByte(BlockVersionMinor);
            Binary.AppendZeroBytes(2);
            // The cast to int keeps the bit pattern, so values above int.MaxValue are written
            // unchanged.
            Binary.AppendFourBytes((int)SyncSlavePort);
            Binary.AppendZeroBytes(2);
            Binary.InsertTwoBytes(0, Binary.Length);
            return Bytes;
        }

        public override int ExtractBinaryStream(byte[] stream, int pos)
        {
            var next = base.ExtractBinaryStream(stream, pos);
            // A block shorter than 10 bytes leaves the fields at their current values.
            if (next - pos < 10)
                return next;

            BlockVersionMajor = stream[pos + 2];
            BlockVersionMinor = stream[pos + 3];
            SyncSlavePort = ByteHelper.Instance.MakeUInt32Rev(stream[pos + 6], stream[pos + 7], stream[pos + 8], stream[pos + 9]);
            return next;
        }

        public override string ToExtendedString()
        {
            var builder = new StringBuilder(base.ToExtendedString());
            builder.AppendLine(string.Format("Block Version: {0}.{1}, SyncSlavePort: {2}", BlockVersionMajor, BlockVersionMinor, SyncSlavePort));
            return builder.ToString();
        }
    }
}
