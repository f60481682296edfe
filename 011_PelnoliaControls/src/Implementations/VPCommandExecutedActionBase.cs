/*
 * Base for actions run after a command. It is a Freezable so it can be declared in XAML, and it
 * forwards the interface call to the protected Execute.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Implementations
{
    public abstract class VPCommandExecutedActionBase : Freezable, IVPCommandExecutedAction
    {
        protected abstract void Execute(ICommand executedCommand, object parameter);

        void IVPCommandExecutedAction.Execute(ICommand executedCommand, object parameter)
        {
            Execute(executedCommand, parameter);
        }

        /// <summary>
        /// Cloning is not supported and throws.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            throw new NotSupportedException();
        }
    }
}
