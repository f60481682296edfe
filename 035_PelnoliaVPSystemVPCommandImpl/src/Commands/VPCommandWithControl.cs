/*
 * A command that holds a WPF Control for the toolbar; nothing here assigns ToolbarControl, so it
 * stays null until a caller sets it.
 */
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.VPSystem.VPCommandImpl.Commands {
    public class VPCommandWithControl : VPCommand {
       public Control ToolbarControl {
            get; set;
        }

        public VPCommandWithControl() :
            base(null, null) { }
    }
}
