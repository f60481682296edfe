/*
 * Menu separator command with no action, a CaptionId of -10 and main-menu placement.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    public sealed class VPCommandSeparator : VPCommand
    {
        public VPCommandSeparator() : base(null, null)
        {
            this.Title.CaptionId = -10;
            this.UiPlacement.IsMainMenu = true;
        }
    }
}
