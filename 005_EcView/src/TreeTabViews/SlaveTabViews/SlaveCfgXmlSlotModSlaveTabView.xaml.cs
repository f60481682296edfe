/*
 * Makes a double-click in the slots tree run the clear-slot button's command, and a double-click
 * in the modules tree run the apply-slot button's command. Each command runs only when
 * CanExecute(null) allows it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveCfgXmlSlotModSlaveTabView : UserControl
    {
        public SlaveCfgXmlSlotModSlaveTabView()
        {
            InitializeComponent();
        }
        private void XamDataTreeExMouseDoubleClickedOnSlots(object sender, MouseButtonEventArgs e)
        {
            // The command is read from the button itself, so rebinding the button also changes
            // what a double-click does.
            if (btnClearSlot.Command.CanExecute(null))
            {
                btnClearSlot.Command.Execute(null);
            }
        }
        private void XamDataTreeExMouseDoubleClickedOnModules(object sender, MouseButtonEventArgs e)
        {
            if (btnApplySlot.Command.CanExecute(null))
            {
                btnApplySlot.Command.Execute(null);
            }
        }
    }
}
