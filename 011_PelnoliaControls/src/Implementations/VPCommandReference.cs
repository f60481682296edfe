/*
 * Bindable command wrapper that forwards CanExecute and CanExecuteChanged to whatever ICommand is
 * bound to Command. After that command executes, it runs each action in CommandExecutedActions
 * with the same command and parameter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Implementations
{
    public class VPCommandReference : Freezable, ICommand
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(VPCommandReference), new PropertyMetadata(null, OnCommandChanged));

        /// <summary>
        /// Gets or sets the stored ICommand.
        /// </summary>
        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }

            set
            {
                SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// A get-only list that is filled in XAML or code; its actions run in list order.
        /// </summary>
        public List<IVPCommandExecutedAction> CommandExecutedActions { get; } = new List<IVPCommandExecutedAction>();

        /// <summary>
        /// Moves the CanExecuteChanged forwarding from the old command to the new one, so only the
        /// current command can make this wrapper raise the event.
        /// </summary>
        private static void OnCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            VPCommandReference commandReference = (VPCommandReference)dependencyObject;
            ICommand oldCommand = e.OldValue as ICommand;
            ICommand newCommand = e.NewValue as ICommand;

            if (oldCommand != null)
            {
                // A handler method, not the event's current delegate, so handlers added to
                // CanExecuteChanged after the Command was set are forwarded too.
                oldCommand.CanExecuteChanged -= commandReference.OnCommandCanExecuteChanged;
            }

            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += commandReference.OnCommandCanExecuteChanged;
            }
        }

        private void OnCommandCanExecuteChanged(object sender, EventArgs e)
        {
            // The original sender is passed on, not this wrapper.
            CanExecuteChanged?.Invoke(sender, e);
        }

        bool ICommand.CanExecute(object parameter)
        {
            // Reports false while no command is bound.
            return Command != null && Command.CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Command.Execute(parameter);
            // The actions run only after Command.Execute returns; if it throws, none of them run.
            CommandExecutedActions.ForEach(a => a.Execute(Command, parameter));
        }

        public event EventHandler CanExecuteChanged;

        protected override Freezable CreateInstanceCore()
        {
            // Cloning is not supported and throws.
            throw new NotSupportedException();
        }
    }
}
