using System;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations
{
  /// <summary>
  /// Directory block of an EtherCAT master: lists the slave (7002), master (7001, 7004) and ENI
  /// (7003) blocks with their numbers and time stamps. It is created last, after the others.
  /// </summary>
  public class VPS7SystemDataBlock7000 : VPS7SystemDataBlock
  {
    public const Int32 Sdb7000TypeIdentifier = 7000;

    public IVPEthercatMasterElement MasterElement { get; set; }

    public VPS7SdbEthercatExtensionHeader ExtensionHeader { get; set; }

    internal VPS7Sdb7000SubBlock01 SubBlock01 { get; set; }

    public VPS7SystemDataBlock7000() : base(11, 4000, Sdb7000TypeIdentifier, VPS7SystemDataBlock7004.Sdb7004TypeCode)
    {
      ExtensionHeader = VPS7SystemDataBlock7001.CreateExtensionHeader(TypeCode);
      SubBlock01 = new VPS7Sdb7000SubBlock01 { Owner = this };
    }

    public override string ToExtendedString()
    {
      return VPInformationSdb7000.CreateInformations(this);
    }
  }
}
