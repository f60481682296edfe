/*
 * Code-behind for a user control that only loads its XAML-defined content through
 * InitializeComponent and adds no handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.DockManager;

namespace EcView.TreeTabViews.DeviceTabViews
{
    public partial class MasterCfgCyclicTasksTabView : System.Windows.Controls.UserControl
    {
        public MasterCfgCyclicTasksTabView()
        {
            InitializeComponent();
        }
    }
}
