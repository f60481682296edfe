using System.Windows.Input;

namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// Runs after a VPCommandReference has executed its command, with that command and its
    /// parameter.
    /// </summary>
    public interface IVPCommandExecutedAction
    {
        void Execute(ICommand executedCommand, object parameter);
    }
}
