/*
 * Forwards every mouse-move routed event on a FrameworkElement to a command stored in an attached
 * property. The property's change callback adds the static handler when a command is assigned and
 * removes it when the command is replaced or cleared. The handler then retrieves the command from
 * the sender through the stored property and executes it with the event arguments.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPMouseMoveBehavior
    {
        private static readonly RoutedEvent MouseMoveEvent = UIElement.MouseMoveEvent;

        public static readonly DependencyProperty MouseMoveCommandProperty =
            DependencyProperty.RegisterAttached("MouseMoveCommand", typeof(ICommand), typeof(VPMouseMoveBehavior),
                new PropertyMetadata(MouseMoveCallBack));

        private static DependencyProperty _property;

        public static void SetMouseMoveCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(MouseMoveCommandProperty, value);
        }

        public static ICommand GetMouseMoveCommand(FrameworkElement obj)
        {
            return (ICommand) obj.GetValue(MouseMoveCommandProperty);
        }

        private static void MouseMoveCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var frameworkElement = obj as FrameworkElement;
            _property = args.Property;
            // Targets that are not FrameworkElements are ignored, so attaching the command there
            // has no effect.
            if (frameworkElement == null) return;
            if (args.OldValue != null)
                frameworkElement.RemoveHandler(MouseMoveEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                frameworkElement.AddHandler(MouseMoveEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            if (command == null) return;
            // This runs on each move, so CanExecute is consulted for every event.
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
