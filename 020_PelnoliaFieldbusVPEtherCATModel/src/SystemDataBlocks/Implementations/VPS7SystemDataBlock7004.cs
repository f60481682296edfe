/*
 * Describes one system data block that carries an EtherCAT master and an extension header, with
 * type code 100. The constructor passes fixed identifiers to the base block and fills the header,
 * copying the inherited TypeCode once the base constructor has run. ToExtendedString builds the
 * block's text through VPInformationSdb7004.
 */
using System;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations
{
  public class VPS7SystemDataBlock7004 : VPS7SystemDataBlock, IVPS7SystemDataBlock7004
  {
    public const Int32 Sdb7004TypeCode = 100;

    public const Int32 Sdb7004TypeIdentifier = 0x1B5C;

    /// <summary>
    /// Left null by the constructor; VPEthercatSdbManager.CheckConfiguration sets it when it builds
    /// the block.
    /// </summary>
    public IVPEthercatMasterElement MasterElement { get; set; }

    public SubBlocks.VPS7SdbEthercatExtensionHeader ExtensionHeader { get; set; }

    public VPS7SystemDataBlock7004() : base(11, 4400, Sdb7004TypeIdentifier, Sdb7004TypeCode)
    {
      ExtensionHeader = new SubBlocks.VPS7SdbEthercatExtensionHeader()
        {
          CpTypeIdentifier = 0xA7C4,
          RackNumberCp = 0x00,
          SlotNumberCp = 0x02,
          SubSlotNumberCp = 0x02,
          SdbRawTypeIdentifier = TypeCode
        };
    }

    public override string ToExtendedString()
    {
      return VPInformationSdb7004.CreateInformations(this);
    }
  }
}
