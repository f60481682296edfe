/*
 * A command whose toolbar control is looked up on demand. Each read of ToolbarControl calls the
 * application manager's GetToolBarControlFromPlugin through the binding manager singleton, and the
 * result is never cached.
 */
using System.Windows;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.VPSystem.VPCommandImpl.Commands {
    public class VPUserControlCommand : VPCommand, IVPUserControlCommand {
        public VPUserControlCommand() :
            base(null, null) { }

        public VPUserControlCommand(string imgSource) :
            base(imgSource) { }

        public UIElement ToolbarControl {
            get {
                return VPBindingManager.Instance.ModelViewManager.ApplicationManager.GetToolBarControlFromPlugin(this);
            }
        }
    }
}
