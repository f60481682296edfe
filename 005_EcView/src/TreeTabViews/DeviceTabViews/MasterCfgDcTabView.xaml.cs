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
    public partial class MasterCfgDcTabView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only the layout is built here; the radio button's state comes from bindings.
        /// </summary>
        public MasterCfgDcTabView()
        {
            InitializeComponent();
        }
    }
}
