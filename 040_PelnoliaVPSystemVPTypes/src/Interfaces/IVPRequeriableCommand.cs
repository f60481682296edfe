using System.Windows.Input;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// An ICommand, that can invalidate any last result of <see cref="ICommand.CanExecute"/> by raising
    /// the corresponding event.
    /// </summary>
    public interface IVPRequeriableCommand : ICommand
    {
        /// <summary>
        /// Raises the <see cref="ICommand.CanExecuteChanged"/> event.
        /// </summary>
        void RaiseCanExecuteChanged();
    }
}
