/*
 * Abstract plugin kind that, on top of VPPlugin, must build a user control for a graphical rack
 * item view model.
 */
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hardware;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;

using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.VPSystem.VPPlugins
{
    public abstract class VPComponentPlugin : VPPlugin, IVPComponentPlugin
    {
        /// <summary>
        /// Each derived plugin decides which control to create for the rack item passed in.
        /// </summary>
        public abstract UserControl GetComponentControl(IVPDeviceGraphicalRackItemViewModel rackItem);
    }
}
