/*
 * Adapts an action and an optional predicate into a WPF ICommand, so a view model can bind a
 * button to a method without writing a command class for each action.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Pelnolia.Framework.LicenceManagement.Helper
{
    public class VPRelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public VPRelayCommand(Action<object> execute)
            : this(execute, null)
        { }

        public VPRelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested instead of a private list, so
        /// WPF re-runs CanExecute on its own input and focus triggers and the command never raises
        /// the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
