using System;
using System.Collections.Generic;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations
{
  /// <summary>
  /// ENI block of an EtherCAT master: packer information and the compressed ENI file.
  /// </summary>
  public class VPS7SystemDataBlock7003 : VPS7SystemDataBlock
  {
    public const Int32 Sdb7003TypeIdentifier = 7003;

    public IVPEthercatMasterElement MasterElement { get; set; }

    public VPS7SdbEthercatExtensionHeader ExtensionHeader { get; set; }

    internal VPS7Sdb7003SubBlock01 SubBlock01 { get; set; }

    internal VPS7Sdb7003SubBlock02 SubBlock02 { get; set; }

    /// <summary>
    /// The fourth argument is the 7004 type code, not one belonging to this block.
    /// </summary>
    public VPS7SystemDataBlock7003() : base(11, 4003, Sdb7003TypeIdentifier, VPS7SystemDataBlock7004.Sdb7004TypeCode)
    {
      // Reads TypeCode, so it must stay after the base constructor has run.
      ExtensionHeader = VPS7SystemDataBlock7001.CreateExtensionHeader(TypeCode);
      // Each sub-block is given this block as its owner when it is created.
      SubBlock01 = new VPS7Sdb7003SubBlock01 { Owner = this };
      SubBlock02 = new VPS7Sdb7003SubBlock02 { Owner = this };
    }

    /// <summary>
    /// The compressed ENI file goes into one block as fragment 1 of 1.
    /// </summary>
    public static IEnumerable<VPS7SystemDataBlock7003> GetSdbsForMasterElement(IVPEthercatMasterElement masterElement)
    {
      // Always yields exactly one block. MasterElement is set by the initializer after the
      // constructor, so the constructor must not depend on it.
      yield return new VPS7SystemDataBlock7003 { MasterElement = masterElement };
    }

    public override string ToExtendedString()
    {
      return VPInformationSdb7003.CreateInformations(this);
    }
  }
}
