/*
 * Executes an attached command each time the ValueChangedEvent of TypeSpecificEditBoxBase for
 * double? arrives at a UIElement. ValueChangedCallBack puts the attached property in a static
 * field and adds or removes one routed handler. EventHandler pulls the command from the sender and
 * passes the routed event arguments to CanExecute and Execute.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.Editors.Primitives;

    public class VPSpecificDoubleEditBoxValueChangedBehavior
    {
        public static readonly DependencyProperty ValueChangedCommandProperty =
            DependencyProperty.RegisterAttached("ValueChangedCommand", typeof(ICommand),
                typeof(VPSpecificDoubleEditBoxValueChangedBehavior),
                new PropertyMetadata(ValueChangedCallBack));

        /// <summary>
        /// Taken from the double? instantiation; static fields of a generic class are distinct per
        /// closed type.
        /// </summary>
        private static readonly RoutedEvent PrivateValueChangedEvent =
            TypeSpecificEditBoxBase<double?>.ValueChangedEvent;

        /// <summary>
        /// One static field for all elements, written in the callback before any subscription
        /// exists.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetValueChangedCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(ValueChangedCommandProperty, value);
        }

        public static ICommand GetValueChangedCommand(UIElement obj)
        {
            return (ICommand)obj.GetValue(ValueChangedCommandProperty);
        }

        private static void ValueChangedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UIElement element = obj as UIElement;
            _property = args.Property;

            if (element == null)
            {
                return;
            }

            // Null to A adds only, A to B removes then adds, A to null removes only, so at most
            // one handler stays attached.
            if (args.OldValue != null)
            {
                element.RemoveHandler(PrivateValueChangedEvent, new RoutedEventHandler(EventHandler));
            }

            if (args.NewValue != null)
            {
                element.AddHandler(PrivateValueChangedEvent, new RoutedEventHandler(EventHandler));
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

            // Skipping here leaves the event unhandled, and it keeps routing.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
