/*
 * Runs an attached command whenever the ValueChangingEvent of TypeSpecificEditBoxBase for
 * TimeSpan? reaches a UIElement. ValueChangingCallBack stores the attached property in a static
 * field and adds or removes one routed handler. EventHandler looks up the command on the sender,
 * asks CanExecute with the event arguments and executes with them.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.Editors.Primitives;

    public class VPSpecificTimeSpanEditBoxValueChangingBehavior
    {
        public static readonly DependencyProperty ValueChangingCommandProperty =
            DependencyProperty.RegisterAttached("ValueChangingCommand", typeof(ICommand),
                typeof(VPSpecificTimeSpanEditBoxValueChangingBehavior),
                new PropertyMetadata(ValueChangingCallBack));

        /// <summary>
        /// From the TimeSpan? instantiation of the generic base; static fields differ per type
        /// argument.
        /// </summary>
        private static readonly RoutedEvent PrivateValueChangingEvent =
            TypeSpecificEditBoxBase<TimeSpan?>.ValueChangingEvent;

        /// <summary>
        /// Shared by every element and assigned in the callback ahead of the first subscription.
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

            // Removing the old handler before adding the new one keeps a single subscription when
            // the command is swapped.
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

            // A false CanExecute leaves the event untouched and still routing.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
