/*
 * Runs a command attached to a FrameworkElement when a drop is previewed on it, before the
 * bubbling drop event. The change callback subscribes or unsubscribes a static handler. The
 * handler looks up the command on the sender and executes it with the drop's event arguments when
 * CanExecute allows.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPPreviewDropBehavior
    {
        private static readonly RoutedEvent PreviewDropEvent = UIElement.PreviewDropEvent;

        public static readonly DependencyProperty PreviewDropCommandProperty =
            DependencyProperty.RegisterAttached("PreviewDropCommand", typeof(ICommand), typeof(VPPreviewDropBehavior),
                new PropertyMetadata(PreviewDropCallBack));

        private static DependencyProperty _property;

        public static void SetPreviewDropCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(PreviewDropCommandProperty, value);
        }

        public static ICommand GetPreviewDropCommand(FrameworkElement obj)
        {
            return (ICommand) obj.GetValue(PreviewDropCommandProperty);
        }

        private static void PreviewDropCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var frameworkElement = obj as FrameworkElement;
            // Stored for EventHandler, which has only the sender and must read the attached
            // command through this property.
            _property = args.Property;
            if (frameworkElement == null) return;
            if (args.OldValue != null)
                frameworkElement.RemoveHandler(PreviewDropEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                frameworkElement.AddHandler(PreviewDropEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            // The sender is the element the handler was attached to, so the command comes from
            // that element rather than from the drop target.
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            if (command == null) return;
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
