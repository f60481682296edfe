/*
 * Maps the tunneling preview mouse-move event of a FrameworkElement onto an attached command.
 * Because the handler is added to the element, moves over any descendant tunnel through it first
 * and also run the command. Assigning the property subscribes and clearing it unsubscribes. The
 * handler fetches the command from the sender and executes it with the event arguments.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPPreviewMouseMoveBehavior
    {
        private static readonly RoutedEvent PreviewMouseMoveEvent = UIElement.PreviewMouseMoveEvent;

        public static readonly DependencyProperty PreviewMouseMoveCommandProperty =
            DependencyProperty.RegisterAttached("PreviewMouseMoveCommand", typeof(ICommand),
                typeof(VPPreviewMouseMoveBehavior),
                new PropertyMetadata(PreviewMouseMoveCallBack));

        private static DependencyProperty _property;

        public static void SetPreviewMouseMoveCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(PreviewMouseMoveCommandProperty, value);
        }

        public static ICommand GetPreviewMouseMoveCommand(FrameworkElement obj)
        {
            return (ICommand) obj.GetValue(PreviewMouseMoveCommandProperty);
        }

        private static void PreviewMouseMoveCallBack(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            var frameworkElement = obj as FrameworkElement;
            _property = args.Property;
            if (frameworkElement == null) return;
            // Removing with a new delegate works because delegates to the same static method
            // compare equal.
            if (args.OldValue != null)
                frameworkElement.RemoveHandler(PreviewMouseMoveEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                frameworkElement.AddHandler(PreviewMouseMoveEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            if (command == null) return;
            // This runs for each pointer move, so CanExecute is checked every time.
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
