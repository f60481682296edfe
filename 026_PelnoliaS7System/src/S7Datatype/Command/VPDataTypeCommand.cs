/*
 * Adapts a predicate and an action to ICommand so a bound control can check and run it. Both
 * delegates receive the settable Parameter string, and the argument passed by the caller is
 * ignored.
 */
using System;
using System.Windows.Input;

namespace Pelnolia.S7System.S7Datatype.Command
{
    public class VPDataTypeCommand : ICommand
    {
        private readonly Func<object, bool> _canExecute;
        private readonly Action<object> _execute;
        public string Parameter { get; set; }

        public event EventHandler CanExecuteChanged;

        public VPDataTypeCommand(Func<object, bool> canExecute, Action<object> execute)
        {
            _canExecute = canExecute;
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate makes the command unavailable.
            return _canExecute != null && _canExecute(Parameter);
        }

        public void Execute(object parameter)
        {
            if (_execute != null)
            {
                _execute(Parameter);
            }
        }
    }
}
