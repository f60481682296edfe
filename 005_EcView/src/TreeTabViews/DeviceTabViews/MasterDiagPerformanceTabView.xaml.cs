using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Tiles;
using Infragistics.Windows.ToolbarsManager;
using EcViewModel.InterfaceSection;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Dragging;
using Infragistics.Windows.DockManager.Events;

namespace EcView.TreeTabViews.DeviceTabViews
{
    public partial class MasterDiagPerformanceTabView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Both bar charts get their series and axes from bindings; nothing is set up here.
        /// </summary>
        public MasterDiagPerformanceTabView()
        {
            InitializeComponent();
        }
    }
}
