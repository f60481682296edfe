using System;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations
{
  /// <summary>
  /// Master block of an EtherCAT master: ENI file entry, stack (distributed clock) settings and
  /// application settings, in this order.
  /// </summary>
  public class VPS7SystemDataBlock7001 : VPS7SystemDataBlock
  {
    public const Int32 Sdb7001TypeIdentifier = 7001;

    public IVPEthercatMasterElement MasterElement { get; set; }

    public VPS7SdbEthercatExtensionHeader ExtensionHeader { get; set; }

    internal VPS7Sdb7001SubBlock01 SubBlock01 { get; set; }

    internal VPS7Sdb7001SubBlock02 SubBlock02 { get; set; }

    internal VPS7Sdb7001SubBlock03 SubBlock03 { get; set; }

    public VPS7SystemDataBlock7001() : base(11, 4001, Sdb7001TypeIdentifier, VPS7SystemDataBlock7004.Sdb7004TypeCode)
    {
      ExtensionHeader = CreateExtensionHeader(TypeCode);
      SubBlock01 = new VPS7Sdb7001SubBlock01 { Owner = this };
      SubBlock02 = new VPS7Sdb7001SubBlock02 { Owner = this };
      SubBlock03 = new VPS7Sdb7001SubBlock03 { Owner = this };
    }

    /// <summary>
    /// The EtherCAT blocks all belong to the on-board CP in rack 0, slot 2, sub slot 2, as the
    /// 7004 block sets it.
    /// </summary>
    internal static VPS7SdbEthercatExtensionHeader CreateExtensionHeader(int typeCode)
    {
      return new VPS7SdbEthercatExtensionHeader
      {
        CpTypeIdentifier = 0xA7C4,
        RackNumberCp = 0x00,
        SlotNumberCp = 0x02,
        SubSlotNumberCp = 0x02,
        SdbRawTypeIdentifier = typeCode
      };
    }

    public override string ToExtendedString()
    {
      return VPInformationSdb7001.CreateInformations(this);
    }
  }
}
