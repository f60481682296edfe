/*
 * Runs an attached command when the ValueChangedEvent of TypeSpecificEditBoxBase for long? reaches
 * a UIElement. ValueChangedCallBack keeps the attached property in a static field and adds or
 * removes a single routed handler. EventHandler reads the command back from the sender and hands
 * it the event arguments for CanExecute and Execute.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.Editors.Primitives;

    public class VPSpecificInt64EditBoxValueChangedBehavior
    {
        public static readonly DependencyProperty ValueChangedCommandProperty =
            DependencyProperty.RegisterAttached("ValueChangedCommand", typeof(ICommand),
                typeof(VPSpecificInt64EditBoxValueChangedBehavior),
                new PropertyMetadata(ValueChangedCallBack));

        /// <summary>
        /// Comes from the long? instantiation; each closed generic type has its own static fields.
        /// </summary>
        private static readonly RoutedEvent PrivateValueChangedEvent =
            TypeSpecificEditBoxBase<long?>.ValueChangedEvent;

        /// <summary>
        /// Static and shared; set in the callback before any handler is registered.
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

            // Unhooks the previous command first, so changing A to B ends with one handler, and a
            // delegate to the same static method matches for removal.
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

            // If CanExecute refuses, Execute is skipped and routing continues unchanged.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
