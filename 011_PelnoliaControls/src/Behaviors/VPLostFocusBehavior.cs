/*
 * Connects UIElement.LostFocusEvent to a command stored in the attached LostFocusCommand property.
 * The property's change callback saves the property and adds or removes one static handler on the
 * element. On lost focus the handler reads the command from the sender. If CanExecute accepts the
 * routed args, it executes the command with the event's original source as a UIElement.
 */
using System;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    /// <summary>
    /// If lost focus occures this method can transfer event to attached command in view model.
    /// </summary>
    public class VPLostFocusBehavior
    {
        private static readonly RoutedEvent PrivateLostFocusEvent = UIElement.LostFocusEvent;
        public static readonly DependencyProperty LostFocusCommandProperty = DependencyProperty.RegisterAttached(
            "LostFocusCommand", 
            typeof(ICommand),
            typeof(VPLostFocusBehavior), 
            new PropertyMetadata(LostFocusCallBack));

        public static void SetLostFocusCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(LostFocusCommandProperty, value);
        }

        public static ICommand GetLostFocusCommand(UIElement obj)
        {
            return (ICommand)obj.GetValue(LostFocusCommandProperty);
        }
        /// <summary>
        /// Runs on the element that has the command attached; senders without an ICommand in the
        /// property are skipped.
        /// </summary>
        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            // RoutedEventRegister couldnt be cast to dependency object therefore there is null check performed also
            if (!(sender is DependencyObject @event)) return;
            if (!(@event.GetValue(_property) is ICommand command)) return;
            if (!command.CanExecute(e))
            {
                return;
            }
            // LostFocus bubbles, so this source can be a child of the sender. It is null if the
            // source is not a UIElement.
            command.Execute(e.OriginalSource as UIElement);
        }
        private static DependencyProperty _property;
        private static void LostFocusCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The callback belongs only to this registration, so this keeps
            // LostFocusCommandProperty for EventHandler.
            _property = args.Property;
            if (!(obj is UIElement @event))
            {
                return;
            }
            // A first assignment only adds and a clear only removes. A change between commands
            // removes and re-adds, so the element ends with one handler.
            if (args.OldValue != null)
            {
                @event.RemoveHandler(PrivateLostFocusEvent, new RoutedEventHandler(EventHandler));
            }
            if (args.NewValue != null)
            {
                @event.AddHandler(PrivateLostFocusEvent, new RoutedEventHandler(EventHandler));
            }

        }
    }
}
