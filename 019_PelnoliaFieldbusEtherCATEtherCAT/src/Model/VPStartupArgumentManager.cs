using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.ToolJunction;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Fieldbus.EtherCAT.EtherCATManager.Model
{
    /// <summary>
    /// The start arguments as the framework reads them (VPBindingManager.StartupArgumentManager, e.g.
    /// the help provider). The host starts this program with the path of a tpf*.xml file only
    /// (VPStartupMachine.CheckCommandLine): it starts no device tool and joins no other application
    /// over IPC, so the program never runs in tool mode.
    /// </summary>
    internal class VPStartupArgumentManager : IVPStartupArgumentManager
    {
        public void EvaluateStartupArguments(string[] eArgs)
        {
            DeviceToolToStart = EVPDeviceTools.None;
        }

        public IVPToolProjectBaseParameter ToolProjectBaseParameter { get; set; }

        public IVPToolJunctionBase ToolJunction { get; set; }

        public EVPDeviceTools DeviceToolToStart { get; set; }

        public bool IsToolMode
        {
            get { return false; }
        }
    }
}
