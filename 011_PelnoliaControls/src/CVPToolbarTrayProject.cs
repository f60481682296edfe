/*
 * Toolbar tray that treats a command group as visible only when it has project toolbar commands,
 * and filters each group down to those commands.
 */
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.Controls
{
    public class CVPToolbarTrayProject : CVPToolbarTrayBase
    {
        public override bool CheckVisibleCondition(IVPCommandGroup commandGroup)
        {
            return commandGroup.HasProjectToolbarCommands;
        }

        public override System.Collections.Generic.IEnumerable<IVPCommand> FilterCommandGroup(IVPCommandGroup group)
        {
            return group.ProjectToolbarCommands;
        }
    }
}
