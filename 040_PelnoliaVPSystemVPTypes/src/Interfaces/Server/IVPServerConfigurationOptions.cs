/*
 * Server configuration options: whether the server runs on the CPU or the CP, whether it is
 * enabled, and whether it shows in the project tree.
 */
using Pelnolia.VPSystem.VPTypes.Enumeration.Servers;

namespace Pelnolia.VPSystem.VPTypes.Interfaces.Server
{
    public interface IVPServerConfigurationOptions
    {
        EVPServerExecutionTarget ConfigurationTarget { get; set; }
        bool Enabled { get; set; }
        bool IsProjectTreeVisible { get; set; }

    }
}
