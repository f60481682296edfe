/*
 * Base for providers whose two methods a VPCommand adopts as its execute and can-execute
 * delegates; Dispose forwards to the overridable OnDispose hook.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    public abstract class VPCommandExecuterProviderBase : IVPCommandExecuteProvider
    {
        public abstract bool CanExecuteCommand(IVPCommand command, object parameter);

        public abstract void ExecuteCommand(IVPCommand command, object parameter);

        public void Dispose()
        {
            this.OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
