/*
 * Lets a command be attached to a CVPGrid and run whenever the grid raises its
 * RowStartEditModeEvent. Assigning the attached property triggers RowStartEditModeCallBack, which
 * stores the property in a shared static field and hooks or unhooks one routed handler.
 * EventHandler then reads the command back from the grid and hands it the event arguments.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System.Windows;
    using System.Windows.Input;

    public class CVPGridRowEnterEditBehavior
    {
        public static readonly DependencyProperty RowStartEditModeEventCommandProperty =
            DependencyProperty.RegisterAttached("RowStartEditModeEventCommand", typeof(ICommand), typeof(CVPGridRowEnterEditBehavior), new PropertyMetadata(RowStartEditModeCallBack));

        private static readonly RoutedEvent PrivateRowStartEditModeEvent = CVPGrid.RowStartEditModeEvent;

        /// <summary>
        /// Static and shared by all grids. It is assigned in the change callback before any handler
        /// is added, so EventHandler always finds it set.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetRowStartEditModeEventCommand(CVPGrid obj, ICommand value)
        {
            obj.SetValue(RowStartEditModeEventCommandProperty, value);
        }

        public static ICommand GetRowStartEditModeEventCommand(CVPGrid obj)
        {
            return (ICommand)obj.GetValue(RowStartEditModeEventCommandProperty);
        }

        private static void RowStartEditModeCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            CVPGrid element = obj as CVPGrid;
            _property = args.Property;
            if (element == null)
            {
                return;
            }

            // Swapping commands keeps one handler: null to A only adds, A to B removes then adds,
            // and A to null only removes. A new delegate to the same static method compares equal,
            // so the removal matches the earlier add.
            if (args.OldValue != null)
            {
                element.RemoveHandler(PrivateRowStartEditModeEvent, new RoutedEventHandler(EventHandler));
            }

            if (args.NewValue != null)
            {
                element.AddHandler(PrivateRowStartEditModeEvent, new RoutedEventHandler(EventHandler));
            }
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            DependencyObject obj = sender as DependencyObject;
            if (obj == null)
            {
                return;
            }

            // The sender is the grid the handler was added to, so this yields that grid's own
            // command.
            ICommand command = obj.GetValue(_property) as ICommand;
            if (command == null)
            {
                return;
            }

            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
