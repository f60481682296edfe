/*
 * Toolbar tray that treats a command group as visible only when it has main quick commands, and
 * filters each group down to those commands.
 */
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.Controls
{
    public class CVPToolbarTrayMainQuick : CVPToolbarTrayBase
    {
        public override bool CheckVisibleCondition(IVPCommandGroup commandGroup)
        {
            return commandGroup.HasMainQuickCommands;
        }

        public override System.Collections.Generic.IEnumerable<IVPCommand> FilterCommandGroup(IVPCommandGroup group)
        {
            return group.MainQuickCommands;
        }
    }
}
