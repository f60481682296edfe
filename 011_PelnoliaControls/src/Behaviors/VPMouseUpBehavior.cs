/*
 * Binds a command to the mouse-up routed event of a FrameworkElement. Setting a non-null command
 * attaches one static handler and setting null detaches it. When a button is released, the handler
 * reads the command from the sender and calls Execute with the event args if CanExecute returns
 * true.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPMouseUpBehavior
    {
        private static readonly RoutedEvent MouseUpEvent = UIElement.MouseUpEvent;

        public static readonly DependencyProperty MouseUpCommandProperty =
            DependencyProperty.RegisterAttached("MouseUpCommand", typeof(ICommand), typeof(VPMouseUpBehavior),
                new PropertyMetadata(MouseUpCallBack));

        private static DependencyProperty _property;

        public static void SetMouseUpCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(MouseUpCommandProperty, value);
        }

        public static ICommand GetMouseUpCommand(FrameworkElement obj)
        {
            return (ICommand) obj.GetValue(MouseUpCommandProperty);
        }

        private static void MouseUpCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var frameworkElement = obj as FrameworkElement;
            // The handler has no other way to reach this property, so it is cached here for the
            // GetValue call below.
            _property = args.Property;
            if (frameworkElement == null) return;
            if (args.OldValue != null)
                frameworkElement.RemoveHandler(MouseUpEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                frameworkElement.AddHandler(MouseUpEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            // The cast with as yields null for a missing command, which ends handling.
            var command = dependencyObject.GetValue(_property) as ICommand;
            if (command == null) return;
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
