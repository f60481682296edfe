/*
 * Serializes and parses one sub-block of system data block 2003 that carries a block version, a
 * device number, a one-byte network id and eight further raw bytes. CreateBinary writes these
 * fields in a fixed order, pads to DefaultSize and prefixes a length; ExtractBinaryStream reads
 * them back from fixed offsets after the base class has parsed the stream. The device number and
 * network id come from the owning block's PN device and controller whenever those exist, so stored
 * values only apply without them.
 */
using System.Collections.Generic;
using System.Text;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
  internal class VPSdb2003NetInfoBlock : VPSdb2003BaseSubBlock
  {
    private ushort _deviceNumber;
    private ushort _networkId;

    /// <summary>
    /// Setting this only stores the backing field, so a value set here or read from a stream is
    /// hidden while the owner's PnDevice is non-null.
    /// </summary>
    public ushort DeviceNumber
    {
      get
      {
        if (Owner is VPS7SystemDataBlock2003 vpS7SystemDataBlock2003 && vpS7SystemDataBlock2003.PnDevice != null)
          return vpS7SystemDataBlock2003.PnDevice.DeviceNumber;
        return _deviceNumber;
      }
      set => _deviceNumber = value;
    }

    public ushort NetworkId
    {
      get
      {
        if (Owner is VPS7SystemDataBlock2003 vpS7SystemDataBlock2003 && vpS7SystemDataBlock2003.PnController != null)
          return vpS7SystemDataBlock2003.PnController.NetworkId;
        return _networkId;
      }
      set => _networkId = value;
    }

    public byte[] UnknownBytes { get; set; }

    /// <summary>
    /// These defaults yield a 64-byte body; NetworkId 100 fits the single byte it is written as.
    /// </summary>
    public VPSdb2003NetInfoBlock()
    {
      BlockVersionMajor = 1;
      BlockVersionMinor = 0;
      DefaultSize = 64;
      DeviceNumber = 1;
      NetworkId = 100;
      UnknownBytes = new byte[8]
      {
        0,
        0,
        2,
        0,
        64,
        1,
        160,
        0
      };
    }

    public override byte[] CreateBinary()
    {
      CreateBinaryDefault();
      Binary.AppendTwoBytes((ushort) 0);
      Binary.AppendByte(BlockVersionMajor);
      Binary.AppendByte(BlockVersionMinor);
      Binary.AppendTwoBytes(DeviceNumber);
      // Only the low 8 bits of NetworkId are written, so 300 would be stored as 44.
      Binary.AppendByte((byte) NetworkId);
      Binary.AppendBytes(UnknownBytes);
      // Zero padding stretches the body to DefaultSize, 64 by default.
      Binary.AppendZeroBytes(DefaultSize - Binary.Length);
      // The length value is taken before the two-byte prefix is inserted.
      Binary.InsertTwoBytes(0, Binary.Length);
      return Bytes;
    }

    public override int ExtractBinaryStream(byte[] stream, int pos)
    {
      int nextPos = base.ExtractBinaryStream(stream, pos);
      // Fields start at pos + 2: versions at pos + 2 and pos + 3, device number at pos + 4 and pos
      // + 5, network id at pos + 6, then eight bytes from pos + 7.
      int index1 = pos + 1;
      BlockVersionMajor = stream[++index1];
      BlockVersionMinor = stream[++index1];
      ByteHelper instance = ByteHelper.Instance;
      byte high = stream[++index1];
      int index2 = index1 + 1;
      int shortRev = (int) instance.MakeUShortRev(high, stream[index2]);
      DeviceNumber = (ushort) shortRev;
      NetworkId = stream[++index2];
      int index3 = index2 + 1;
      UnknownBytes = ByteHelper.GetBytes(stream, index3, 8);
      // The returned position comes from the base parse, not from the bytes read here.
      return nextPos;
    }

    public override string ToExtendedString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine(GetType().ToString());
      stringBuilder.AppendLine("*********************************************************************************");
      // Each format item shows one value in decimal and as four hex digits, so 64 prints as
      // 0x0040.
      stringBuilder.AppendFormat("Länge - {0} - 0x{0:X4} Bytes", Length);
      stringBuilder.AppendLine();
      stringBuilder.AppendFormat("Startposition in SDB: {0} - 0x{0:X4}", StartPositionInSdb);
      stringBuilder.AppendLine();
      stringBuilder.AppendLine();
      stringBuilder.AppendLine(string.Format("Block Version: {0}.{1}", BlockVersionMajor, BlockVersionMinor));
      stringBuilder.AppendLine(string.Format("DeviceNumber: {0}, NetworkId: {1}", DeviceNumber, NetworkId));
      stringBuilder.AppendLine("Unknown Bytes:");
      stringBuilder.AppendLine(VPBaseInformationSdb.CreateStreamString(UnknownBytes, true));
      return stringBuilder.ToString();
    }
  }
}
