/*
 * Invokes an attached command whenever the ValueChangingEvent of TypeSpecificEditBoxBase for
 * double? reaches a UIElement. ValueChangingCallBack records the attached property in a static
 * field and hooks or unhooks one handler. EventHandler finds the command on the sender, checks
 * CanExecute and executes, both with the routed event arguments.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.Editors.Primitives;

    public class VPSpecificDoubleEditBoxValueChangingBehavior
    {
        public static readonly DependencyProperty ValueChangingCommandProperty =
            DependencyProperty.RegisterAttached("ValueChangingCommand", typeof(ICommand),
                typeof(VPSpecificDoubleEditBoxValueChangingBehavior),
                new PropertyMetadata(ValueChangingCallBack));

        /// <summary>
        /// Uses the double? closed type of the generic base; its static members are separate from
        /// those of other type arguments.
        /// </summary>
        private static readonly RoutedEvent PrivateValueChangingEvent =
            TypeSpecificEditBoxBase<double?>.ValueChangingEvent;

        /// <summary>
        /// Shared across elements and assigned before the first handler is added, so EventHandler
        /// sees it set.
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

            // Removing the earlier handler first means a reassigned command still leaves exactly
            // one subscription.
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

            // A false CanExecute returns quietly and the event is not marked handled.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
