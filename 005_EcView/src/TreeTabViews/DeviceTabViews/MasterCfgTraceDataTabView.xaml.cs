/*
 * Code-behind for a user control with a property-change handler that copies the current
 * DataContext into the ObjectDataProvider stored under the resource key vmAccess, so anything
 * bound through that provider sees the current DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.DockManager;

namespace EcView.TreeTabViews.DeviceTabViews
{
    public partial class MasterCfgTraceDataTabView : System.Windows.Controls.UserControl
    {
        public MasterCfgTraceDataTabView()
        {
            InitializeComponent();
        }

        private void MasterCfgTraceDataTabViewContextChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            // access
            ObjectDataProvider odp = Resources["vmAccess"] as ObjectDataProvider;

            // A missing resource, or one of another type, is skipped without error.
            if( odp != null )
            {
                odp.ObjectInstance = DataContext;
            }
        }
    }
}
