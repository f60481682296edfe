using System.Windows.Input;
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    /// <summary>
    /// This is the commands set for the model view
    /// </summary>
    public static class VPModelCommands
    {
        /// <summary>
        /// A single shared routed command, so that bindings and invocations across views refer to
        /// the same instance.
        /// </summary>
        private static readonly RoutedUICommand ProjectTreeNodeRenameCmd
            = new RoutedUICommand("Rename project tree node is active", "ProjectTreeNodeRenameCmd",
                typeof(VPModelCommands));
        public static RoutedUICommand ProjectTreeNodeRename
        {
            get { return ProjectTreeNodeRenameCmd; }
        }
    }
}
