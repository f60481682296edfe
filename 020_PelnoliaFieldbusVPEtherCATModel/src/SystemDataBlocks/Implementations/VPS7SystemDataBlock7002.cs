using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations
{
  /// <summary>
  /// Slave block of an EtherCAT master: the node ids of the slaves it covers.
  /// </summary>
  public class VPS7SystemDataBlock7002 : VPS7SystemDataBlock, IVPS7SystemDataBlock7002
  {
    public const Int32 Sdb7002TypeIdentifier = 7002;

    public IVPEthercatMasterElement MasterElement { get; set; }

    public VPS7SdbEthercatExtensionHeader ExtensionHeader { get; set; }

    internal VPS7Sdb7002SubBlock01 SubBlock01 { get; set; }

    /// <summary>
    /// The slaves of the address manager that this block lists.
    /// </summary>
    public IEnumerable<VPEcSlaveVm> SdbSlaves { get; set; }

    public ushort CountOfSlaves { get; set; }

    public int[] SlaveIdentifiers { get; set; }

    public VPS7SystemDataBlock7002() : base(11, 4002, Sdb7002TypeIdentifier, VPS7SystemDataBlock7004.Sdb7004TypeCode)
    {
      ExtensionHeader = VPS7SystemDataBlock7001.CreateExtensionHeader(TypeCode);
      SubBlock01 = new VPS7Sdb7002SubBlock01 { Owner = this };
      SlaveIdentifiers = new int[0];
    }

    /// <summary>
    /// One block holds all slaves of the master's address manager.
    /// </summary>
    public static IEnumerable<VPS7SystemDataBlock7002> GetSdbsForMasterElement(IVPEthercatMasterElement masterElement)
    {
      var slaves = masterElement.EthercatConfiguration.AdressManager.Slaves;
      yield return new VPS7SystemDataBlock7002
      {
        MasterElement = masterElement,
        SdbSlaves = slaves != null ? slaves.ToList() : new List<VPEcSlaveVm>()
      };
    }

    public override string ToExtendedString()
    {
      return VPInformationSdb7002.CreateInformations(this);
    }
  }
}
