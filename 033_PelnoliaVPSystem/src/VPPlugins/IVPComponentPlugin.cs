using System.Windows.Controls;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hardware;

namespace Pelnolia.VPSystem.VPPlugins
{
    /// <summary>
    /// Represents the interface for Components plugins.
    /// </summary>
    /// <seealso cref="Pelnolia.VPSystem.VPPlugins.IVPPlugin" />
    public interface IVPComponentPlugin : IVPPlugin
    {
        /// <summary>
        /// Get the Component content.
        /// </summary>
        /// <returns>The required content of the plugin.</returns>
        UserControl GetComponentControl(IVPDeviceGraphicalRackItemViewModel rackItem);
    }
}
