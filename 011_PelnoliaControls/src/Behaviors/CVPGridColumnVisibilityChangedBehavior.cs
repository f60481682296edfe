/*
 * Lets a command be attached to a CVPGrid so that it runs whenever the grid raises its
 * column-visibility-changed routed event. Setting the attached property hooks or unhooks a static
 * handler on the grid. That handler reads the command back from the sender and invokes it with the
 * event's original source.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class CVPGridColumnVisibilityChangedBehavior
    {
        private static readonly RoutedEvent PrivateColumnVisibleChangedEvent = CVPGrid.ColumnVisibleChangedEvent;

        public static readonly DependencyProperty ColumnVisibleChangedEventCommandProperty =
            DependencyProperty.RegisterAttached("ColumnVisibleChangedEventCommand", typeof(ICommand),
                typeof(CVPGridColumnVisibilityChangedBehavior), new PropertyMetadata(ColumnVisibleChangedCallBack));

        private static DependencyProperty _property;

        public static void SetColumnVisibleChangedEventCommand(CVPGrid obj, ICommand value)
        {
            obj.SetValue(ColumnVisibleChangedEventCommandProperty, value);
        }

        public static ICommand GetColumnVisibleChangedEventCommand(CVPGrid obj)
        {
            return (ICommand) obj.GetValue(ColumnVisibleChangedEventCommandProperty);
        }

        private static void ColumnVisibleChangedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var cvpGrid = obj as CVPGrid;
            // The property is stored before the type check so EventHandler can later read the
            // attached command from whichever element raised the event.
            _property = args.Property;
            if (cvpGrid == null) return;
            // A new delegate to the same static method compares equal to the one added, so
            // swapping commands leaves one handler.
            if (args.OldValue != null)
                cvpGrid.RemoveHandler(PrivateColumnVisibleChangedEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                cvpGrid.AddHandler(PrivateColumnVisibleChangedEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            if (command == null) return;
            // The command receives the element that raised the event rather than the event
            // arguments.
            if (!command.CanExecute(e.OriginalSource)) return;
            command.Execute(e.OriginalSource);
        }
    }
}
