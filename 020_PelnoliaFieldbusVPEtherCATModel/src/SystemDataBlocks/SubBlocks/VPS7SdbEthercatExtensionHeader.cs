using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks
{
  /// <summary>
  /// Extension header of the EtherCAT blocks 7000 to 7004: the short 14-byte form (length, header
  /// id, CP type, rack, slot, sub slot, K-bus address, state, TSAP id, type identifier), after
  /// which the block informations read the parameter data.
  /// </summary>
  public class VPS7SdbEthercatExtensionHeader : VPS7SdbExtensionComponentHeader
  {
    public const int EthercatHeaderLength = 14;

    public new byte[] CreateBinary(IVPComponent component)
    {
      if (component != null)
      {
        RackNumberCp = component.RackNumber;
        SlotNumberCp = component.SlotNumber;
      }
      var binary = new VPBinary();
      binary.AppendTwoBytes(EthercatHeaderLength);
      binary.AppendTwoBytes((ushort)HeaderIdentifier);
      binary.AppendTwoBytes((ushort)CpTypeIdentifier);
      binary.AppendByte((byte)RackNumberCp);
      binary.AppendByte((byte)SlotNumberCp);
      binary.AppendByte((byte)SubSlotNumberCp);
      binary.AppendByte(KBusAddress);
      binary.AppendByte(StateByte);
      binary.AppendByte(RemoteTsapId1);
      binary.AppendTwoBytes((ushort)SdbRawTypeIdentifier);
      return binary.Bytes;
    }
  }
}
