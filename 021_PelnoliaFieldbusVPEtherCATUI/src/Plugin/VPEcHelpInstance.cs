/*
 * Static holder for an EtherCAT master element that callers set and read; its static constructor
 * runs Init.
 */
namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Plugin
{
  using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;

  internal static class VPEcHelpInstance
  {
    static VPEcHelpInstance()
    {
      Init();
    }

    public static IVPEthercatMasterElement EthercatMaster { get; set; }

    internal static void Init()
    {
    }
  }
}
