/*
 * Executes an attached command on the ValueChangingEvent of TypeSpecificEditBoxBase for long?
 * whenever that event reaches a UIElement. ValueChangingCallBack saves the attached property in a
 * static field and subscribes or unsubscribes one handler. EventHandler gets the command from the
 * sender and passes the routed event arguments to both CanExecute and Execute.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.Editors.Primitives;

    public class VPSpecificInt64EditBoxValueChangingBehavior
    {
        public static readonly DependencyProperty ValueChangingCommandProperty =
            DependencyProperty.RegisterAttached("ValueChangingCommand", typeof(ICommand),
                typeof(VPSpecificInt64EditBoxValueChangingBehavior),
                new PropertyMetadata(ValueChangingCallBack));

        /// <summary>
        /// Read from the long? closed type, whose static fields are separate from other
        /// instantiations of the base.
        /// </summary>
        private static readonly RoutedEvent PrivateValueChangingEvent =
            TypeSpecificEditBoxBase<long?>.ValueChangingEvent;

        /// <summary>
        /// One field for all elements, written before any handler can fire.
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

            // Old value first, then new: null to A adds, A to B swaps, A to null removes, so one
            // handler at most remains.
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

            // Nothing runs and nothing is marked handled when CanExecute is false.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
