/*
 * Runs an attached command whenever the ValueChangingEvent of TypeSpecificEditBoxBase for
 * DateTime? reaches a UIElement. ValueChangingCallBack stores the attached property in a static
 * field and subscribes or unsubscribes one routed handler. EventHandler reads the command from the
 * sender, asks CanExecute with the event arguments and executes with the same arguments.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.Editors.Primitives;

    public class VPSpecificDateTimeEditBoxValueChangingBehavior
    {
        public static readonly DependencyProperty ValueChangingCommandProperty =
            DependencyProperty.RegisterAttached("ValueChangingCommand", typeof(ICommand),
                typeof(VPSpecificDateTimeEditBoxValueChangingBehavior),
                new PropertyMetadata(ValueChangingCallBack));

        /// <summary>
        /// Read from the DateTime? instantiation of the generic base, whose static fields are
        /// separate for each type argument.
        /// </summary>
        private static readonly RoutedEvent PrivateValueChangingEvent =
            TypeSpecificEditBoxBase<DateTime?>.ValueChangingEvent;

        /// <summary>
        /// Shared by every element and set on each change before any handler is added.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetValueChangingCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(ValueChangingCommandProperty, value);
        }

        public static ICommand GetValueChangingCommand(UIElement obj)
        {
            return (ICommand)obj.GetValue(ValueChangingCommandProperty);
        }

        private static void ValueChangingCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UIElement element = obj as UIElement;
            _property = args.Property;

            if (element == null)
            {
                return;
            }

            // The old handler is removed before the new one is added, so switching commands never
            // leaves two handlers on the same element.
            if (args.OldValue != null)
            {
                element.RemoveHandler(PrivateValueChangingEvent, new RoutedEventHandler(EventHandler));
            }

            if (args.NewValue != null)
            {
                element.AddHandler(PrivateValueChangingEvent, new RoutedEventHandler(EventHandler));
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

            // With CanExecute false the event passes through untouched; nothing is marked handled.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
