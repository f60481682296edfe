using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// A command whose execute callback runs asynchronously; CanExecute stays synchronous.
    /// </summary>
    public class VPAsyncDelegateCommand : IVPRequeriableCommand
    {
        private readonly Func<object, bool> _canExecute;
        private readonly Func<object, Task> _execute;

        public VPAsyncDelegateCommand(Func<object, bool> canExecute, Func<object, Task> execute)
        {
            _canExecute = canExecute;
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            // CommandManager.RequerySuggested holds its handlers weakly, so a subscriber must keep
            // its own reference to the delegate.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Without a canExecute callback the command is always enabled.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// async void: Execute returns at the first await, and an exception from the task is raised
        /// on the captured context, not to the caller.
        /// </summary>
        public async void Execute(object parameter)
        {
            await _execute(parameter);
        }

        /// <summary>
        /// Makes WPF query CanExecute of all commands again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
