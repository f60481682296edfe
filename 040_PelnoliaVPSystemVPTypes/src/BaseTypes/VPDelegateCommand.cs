using System;
using System.Windows.Input;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// A command that delegates CanExecute and Execute to the given callbacks.
    /// </summary>
    public class VPDelegateCommand : IVPRequeriableCommand
    {
        private readonly Func<object, bool> _canExecute;
        private readonly Action<object> _execute;

        public VPDelegateCommand(Action<object> execute)
            : this(null, execute)
        {
        }

        /// <summary>
        /// canExecute may be null, which leaves the command always enabled; the one-argument
        /// constructor relies on this.
        /// </summary>
        public VPDelegateCommand(Func<object, bool> canExecute, Action<object> execute)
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
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // Runs synchronously, so exceptions from the callback reach the caller of Execute.
            _execute(parameter);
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
