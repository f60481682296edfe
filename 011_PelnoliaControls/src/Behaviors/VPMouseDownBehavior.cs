/*
 * Turns the mouse-down routed event of a FrameworkElement into a call to a bound command.
 * Assigning the attached command subscribes a shared static handler and clearing it unsubscribes.
 * On each press the handler looks up the command on the sender and executes it with the event
 * arguments when CanExecute allows.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPMouseDownBehavior
    {
        private static readonly RoutedEvent MouseDownEvent = UIElement.MouseDownEvent;

        public static readonly DependencyProperty MouseDownCommandProperty =
            DependencyProperty.RegisterAttached("MouseDownCommand", typeof(ICommand), typeof(VPMouseDownBehavior),
                new PropertyMetadata(MouseDownCallBack));

        private static DependencyProperty _property;

        public static void SetMouseDownCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(MouseDownCommandProperty, value);
        }

        public static ICommand GetMouseDownCommand(FrameworkElement obj)
        {
            return (ICommand) obj.GetValue(MouseDownCommandProperty);
        }

        private static void MouseDownCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var frameworkElement = obj as FrameworkElement;
            // Kept in a static field because the handler has only the sender and event args and
            // needs this property to find the command.
            _property = args.Property;
            if (frameworkElement == null) return;
            if (args.OldValue != null)
                frameworkElement.RemoveHandler(MouseDownEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                frameworkElement.AddHandler(MouseDownEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            // No command set on the sender means nothing runs.
            if (command == null) return;
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
