/*
 * Executes an attached command when the pointer leaves an element, by subscribing a static handler
 * to the mouse-leave routed event. The accessors take a Control, but the change callback accepts
 * any UIElement, so setting the property through SetValue on other elements also wires the
 * handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPMouseLeaveBehavior
    {
        private static readonly RoutedEvent PrivateMouseLeaveEvent = UIElement.MouseLeaveEvent;

        public static readonly DependencyProperty MouseLeaveCommandProperty =
            DependencyProperty.RegisterAttached("MouseLeaveCommand", typeof(ICommand), typeof(VPMouseLeaveBehavior),
                new PropertyMetadata(MouseLeaveCallBack));

        private static DependencyProperty _property;

        public static void SetMouseLeaveCommand(Control obj, ICommand value)
        {
            obj.SetValue(MouseLeaveCommandProperty, value);
        }

        public static ICommand GetMouseLeaveCommand(Control obj)
        {
            return (ICommand) obj.GetValue(MouseLeaveCommandProperty);
        }

        private static void MouseLeaveCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var control = obj as UIElement;
            // Recorded so EventHandler can read the command back from the sender.
            _property = args.Property;
            if (control == null) return;
            if (args.OldValue != null)
                control.RemoveHandler(PrivateMouseLeaveEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                control.AddHandler(PrivateMouseLeaveEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            if (command == null) return;
            // When CanExecute returns false the event passes without running the command.
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
