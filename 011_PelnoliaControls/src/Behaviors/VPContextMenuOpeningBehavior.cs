/*
 * Attached ContextMenuOpeningCommand runs an ICommand when a FrameworkElement's context menu is
 * about to open. A non-null value adds a routed handler for ContextMenuOpeningEvent, and a null
 * value removes it. The handler takes the command from the element that raised the event and
 * passes the event args to both CanExecute and Execute.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPContextMenuOpeningBehavior
    {
        private static readonly RoutedEvent ContextMenuOpeningEvent = FrameworkElement.ContextMenuOpeningEvent;

        public static readonly DependencyProperty ContextMenuOpeningCommandProperty =
            DependencyProperty.RegisterAttached(
                "ContextMenuOpeningCommand", typeof(ICommand), typeof(VPContextMenuOpeningBehavior), new
                    PropertyMetadata(ContextMenuOpeningCallBack));

        /// <summary>
        /// Written on every change of the property, always with ContextMenuOpeningCommandProperty,
        /// and always before the handler is added, so EventHandler never reads it while it is
        /// unset.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetContextMenuOpeningCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(ContextMenuOpeningCommandProperty, value);
        }

        public static ICommand GetContextMenuOpeningCommand(FrameworkElement obj)
        {
            return (ICommand) obj.GetValue(ContextMenuOpeningCommandProperty);
        }

        private static void ContextMenuOpeningCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            _property = args.Property;

            if (!(obj is FrameworkElement frameworkElement))
            {
                return;
            }

            if (args.OldValue != null)
            {
                frameworkElement.RemoveHandler(ContextMenuOpeningEvent, new RoutedEventHandler(EventHandler));
            }
            if (args.NewValue != null)
            {
                frameworkElement.AddHandler(ContextMenuOpeningEvent, new RoutedEventHandler(EventHandler));
            }
        }

        /// <summary>
        /// The sender is the element the handler was added to, so each element runs its own command
        /// even though the handler is shared.
        /// </summary>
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

            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
