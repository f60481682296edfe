/*
 * Code-behind for a user control whose one handler turns a double-click on a slave tree into an
 * action: a node with children is expanded or collapsed, and a leaf node runs the apply-slot
 * button's command when that command allows it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.DockManager;

namespace EcView.TreeTabViews.DeviceTabViews
{
    public partial class MasterCfgSlaveToSlaveCopyTabView : System.Windows.Controls.UserControl
    {
        public MasterCfgSlaveToSlaveCopyTabView()
        {
            InitializeComponent();
        }

        private void XamDataTreeExMouseDoubleClickedOnSlaves( object sender, System.Windows.Input.MouseButtonEventArgs e )
        {
            if( null == sender )
            {
                return;
            }

            // The direct cast throws if the handler is attached to anything but this tree type.
            EcViewControls.XamDataTreeEx TargetSlaveTree = ( EcViewControls.XamDataTreeEx )sender;

            if( null == TargetSlaveTree.ActiveNode )
            {
                return;
            }

            if( TargetSlaveTree.ActiveNode.HasChildren )
            {
                TargetSlaveTree.ActiveNode.IsExpanded = !TargetSlaveTree.ActiveNode.IsExpanded;
            }
            else
            {
                // Both calls pass null, so the command must not depend on a parameter.
                if( this.btnApplySlot.Command.CanExecute( null ) )
                {
                    this.btnApplySlot.Command.Execute( null );
                }
            }
        }
    }
}
