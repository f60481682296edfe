/*
 * Binds an ICommand to a CVPGrid so it runs each time the grid raises RowExitEditModeEvent.
 * RowExitEditModeCallBack fires when the attached property changes, remembers that property in a
 * static field and adds or removes a routed handler. EventHandler uses the field to read the
 * command off the grid and passes the event arguments through.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System.Windows;
    using System.Windows.Input;

    public class CVPGridRowExitEditBehavior
    {
        public static readonly DependencyProperty RowExitEditModeEventCommandProperty =
            DependencyProperty.RegisterAttached("RowExitEditModeEventCommand", typeof(ICommand),
                typeof(CVPGridRowExitEditBehavior), new PropertyMetadata(RowExitEditModeCallBack));

        private static readonly RoutedEvent PrivateRowExitEditModeEvent = CVPGrid.RowExitEditModeEvent;

        /// <summary>
        /// One field serves all grids and is written on every property change, even when the target
        /// is not a CVPGrid. Handlers exist only after it has been written.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetRowExitEditModeEventCommand(CVPGrid obj, ICommand value)
        {
            obj.SetValue(RowExitEditModeEventCommandProperty, value);
        }

        public static ICommand GetRowExitEditModeEventCommand(CVPGrid obj)
        {
            return (ICommand)obj.GetValue(RowExitEditModeEventCommandProperty);
        }

        private static void RowExitEditModeCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            CVPGrid element = obj as CVPGrid;
            _property = args.Property;
            if (element == null)
            {
                return;
            }

            // The old value is unhooked first, so a change from one command to another leaves a
            // single handler. Delegates to the same static method are equal, which lets
            // RemoveHandler find the earlier one.
            if (args.OldValue != null)
            {
                element.RemoveHandler(PrivateRowExitEditModeEvent, new RoutedEventHandler(EventHandler));
            }

            if (args.NewValue != null)
            {
                element.AddHandler(PrivateRowExitEditModeEvent, new RoutedEventHandler(EventHandler));
            }
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            DependencyObject obj = sender as DependencyObject;
            if (obj == null)
            {
                return;
            }

            ICommand command = obj.GetValue(_property) as ICommand;
            if (command == null)
            {
                return;
            }

            // A refused CanExecute drops the event silently; Handled is left untouched, so routing
            // goes on.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
