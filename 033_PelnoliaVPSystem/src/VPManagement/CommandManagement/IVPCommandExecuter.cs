/*
 * Combines providing commands with executing them, and reports whether object change notification
 * is suspended.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    public interface IVPCommandExecuter : IVPCommandsProvider, IVPCommandExecuteProvider
    {
        bool IsObjectChangeNotificationSuspended {get;}
    }
}
