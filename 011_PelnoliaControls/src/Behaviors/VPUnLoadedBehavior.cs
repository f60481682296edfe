/*
 * Runs a bound ICommand when a FrameworkElement raises Unloaded. Assigning the attached property
 * fires the change callback, which stores the property in a static field and adds or removes the
 * handler on the element. The handler fetches the command from the sender via that field and
 * executes it.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{

    public class VPUnLoadedBehavior
    {
        private static readonly RoutedEvent PrivateUnloadedEvent = FrameworkElement.UnloadedEvent;
        public readonly static DependencyProperty UnloadedCommandProperty =
            DependencyProperty.RegisterAttached("UnloadedCommand", typeof(ICommand), typeof(VPUnLoadedBehavior), new PropertyMetadata(UnloadedCallBack));
        
        /// <summary>
        /// One static slot for every element, filled by the change callback before any handler can
        /// need it.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetUnloadedCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(UnloadedCommandProperty, value);
        }

        public static ICommand GetUnloadedCommand(FrameworkElement obj)
        {
            return (ICommand)obj.GetValue(UnloadedCommandProperty);
        }

        private static void UnloadedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var element = obj as FrameworkElement;
            _property = args.Property;
            if (element == null) return;

            // Equal delegates to the same static method let this removal undo the earlier
            // AddHandler, keeping one subscription per element.
            if (args.OldValue != null) element.RemoveHandler(PrivateUnloadedEvent, new RoutedEventHandler(EventHandler));

            if (args.NewValue != null) element.AddHandler(PrivateUnloadedEvent, new RoutedEventHandler(EventHandler));

        }
        public static void EventHandler(object sender, RoutedEventArgs e)
        {
                var element = sender as DependencyObject;
                if (element == null) return;

                var Command = element.GetValue(_property) as ICommand;
                if (Command == null) return;

                if (!Command.CanExecute(e)) return;
                // CanExecute receives the event args, but Execute receives the original source
                // cast to FrameworkElement, which is null when that source is not a
                // FrameworkElement.
                Command.Execute(e.OriginalSource as FrameworkElement);
        }
    }



}
