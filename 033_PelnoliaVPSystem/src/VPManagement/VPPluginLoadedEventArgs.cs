/*
 * Event data that hands a single VPPlugin to handlers, set through the constructor.
 */
using System;

namespace Pelnolia.VPSystem.VPManagement
{
    public class VPPluginLoadedEventArgs : System.EventArgs
    {
        public VPSystem.VPPlugins.VPPlugin Plugin { get; set; }

        public VPPluginLoadedEventArgs(VPSystem.VPPlugins.VPPlugin plugin)
        {
            Plugin = plugin;
        }
    }
}
