/*
 * Passes a lost-keyboard-focus event to a command held in the attached LostKeyboardFocusCommand
 * property. Setting the property runs the change callback, which stores the property and adds or
 * removes one static handler on the UIElement. When focus leaves, the handler reads the command
 * from the sender. It checks CanExecute with the routed args and then executes the command with
 * the element the event came from.
 */
using System;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPKeyboardLostFocusBehavior
    {
        private static readonly RoutedEvent PrivateLostKeyboardFocusEvent = UIElement.LostKeyboardFocusEvent;
        public static readonly DependencyProperty LostFocusCommandProperty = DependencyProperty.RegisterAttached(
            "LostKeyboardFocusCommand",
            typeof(ICommand),
            typeof(VPKeyboardLostFocusBehavior),
            new PropertyMetadata(LostKeyboardFocusCallBack));

        public static void SetLostKeyboardFocusCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(LostFocusCommandProperty, value);
        }

        public static ICommand GetLostKeyboardFocusCommand(UIElement obj)
        {
            return (ICommand)obj.GetValue(LostFocusCommandProperty);
        }
        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            // RoutedEventRegister couldnt be cast to dependency object therefore there is null check performed also
            if (!(sender is DependencyObject @event)) return;
            // The sender is the element the handler is attached to, so the command comes from
            // there.
            if (!(@event.GetValue(_property) is ICommand command)) return;
            if (!command.CanExecute(e))
            {
                return;
            }
            // The event bubbles, so OriginalSource may be a descendant that lost focus rather than
            // the sender. Execute receives null when the source is not a UIElement, while
            // CanExecute was given the args themselves.
            command.Execute(e.OriginalSource as UIElement);
        }
        private static DependencyProperty _property;
        private static void LostKeyboardFocusCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Only this property uses the callback, so this is LostFocusCommandProperty, stored
            // for the handler.
            _property = args.Property;
            if (!(obj is UIElement @event))
            {
                return;
            }
            // Old value non-null means a handler exists to remove; new value non-null adds one, so
            // a reassigned command keeps a single handler.
            if (args.OldValue != null)
            {
                @event.RemoveHandler(PrivateLostKeyboardFocusEvent, new RoutedEventHandler(EventHandler));
            }
            if (args.NewValue != null)
            {
                @event.AddHandler(PrivateLostKeyboardFocusEvent, new RoutedEventHandler(EventHandler));
            }
        }
    }
}
