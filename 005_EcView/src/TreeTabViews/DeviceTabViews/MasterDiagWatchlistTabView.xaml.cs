/*
 * Code-behind for a user control that switches its variables grid to cell-by-cell editing at
 * construction and, in a property-change handler, copies the current DataContext into the
 * ObjectDataProvider stored under the resource key vmAccess, so bindings through that provider see
 * it.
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
    public partial class MasterDiagWatchlistTabView : System.Windows.Controls.UserControl
    {
        public MasterDiagWatchlistTabView()
        {
            InitializeComponent();
            // Value, forcing and the watch list are edited in the grid's cells.
            xdgVariables.EditingSettings.AllowEditing = Infragistics.Controls.Grids.EditingType.Cell;
        }

        private void MasterDiagWatchlistDataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            // access
            ObjectDataProvider odp = Resources["vmAccess"] as ObjectDataProvider;

            // A missing resource, or one of another type, leaves nothing updated and raises no
            // error.
            if( odp != null )
            {
                odp.ObjectInstance = DataContext;
            }
        }
    }
}
