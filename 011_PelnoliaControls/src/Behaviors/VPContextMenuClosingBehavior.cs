/*
 * Attached ContextMenuClosingCommand runs an ICommand when a FrameworkElement's context menu
 * closes. Setting the property adds a routed handler for ContextMenuClosingEvent. The handler
 * reads the command back from the sender and passes the routed event args as the parameter to both
 * CanExecute and Execute.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPContextMenuClosingBehavior
    {
        private static readonly RoutedEvent ContextMenuClosingEvent = FrameworkElement.ContextMenuClosingEvent;

        public static readonly DependencyProperty ContextMenuClosingCommandProperty =
            DependencyProperty.RegisterAttached(
                "ContextMenuClosingCommand", typeof(ICommand), typeof(VPContextMenuClosingBehavior), new
                PropertyMetadata(ContextMenuClosingCallBack));

        /// <summary>
        /// Holds the property that raised the last change, which can only be
        /// ContextMenuClosingCommandProperty. It is set before any handler is added, so
        /// EventHandler can read the command through it.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetContextMenuClosingCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(ContextMenuClosingCommandProperty, value);
        }

        public static ICommand GetContextMenuClosingCommand(FrameworkElement obj)
        {
            return (ICommand) obj.GetValue(ContextMenuClosingCommandProperty);
        }

        private static void ContextMenuClosingCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            _property = args.Property;

            if (!(obj is FrameworkElement frameworkElement))
            {
                return;
            }

            if (args.OldValue != null)
            {
                // EventHandler is static, so a new delegate for it equals the one added earlier
                // and removes it.
                frameworkElement.RemoveHandler(ContextMenuClosingEvent, new RoutedEventHandler(EventHandler));
            }
            if (args.NewValue != null)
            {
                frameworkElement.AddHandler(ContextMenuClosingEvent, new RoutedEventHandler(EventHandler));
            }
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            if (!(sender is DependencyObject dependencyObject))
            {
                return;
            }

            if (!(dependencyObject.GetValue(_property) is ICommand command))
            {
                return;
            }

            // A CanExecute of false skips Execute without any other effect.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
