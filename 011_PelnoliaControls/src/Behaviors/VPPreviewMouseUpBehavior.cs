/*
 * Invokes a command attached to a FrameworkElement on the preview mouse-up event, which tunnels
 * down from the root and so reaches this element before the elements under it. The property
 * callback keeps at most one handler attached per element. The handler executes the command with
 * the event arguments after CanExecute approves.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPPreviewMouseUpBehavior
    {
        private static readonly RoutedEvent PreviewMouseUpEvent = UIElement.PreviewMouseUpEvent;

        public static readonly DependencyProperty PreviewMouseUpCommandProperty =
            DependencyProperty.RegisterAttached("PreviewMouseUpCommand", typeof(ICommand),
                typeof(VPPreviewMouseUpBehavior),
                new PropertyMetadata(PreviewMouseUpCallBack));

        private static DependencyProperty _property;

        public static void SetPreviewMouseUpCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(PreviewMouseUpCommandProperty, value);
        }

        public static ICommand GetPreviewMouseUpCommand(FrameworkElement obj)
        {
            return (ICommand) obj.GetValue(PreviewMouseUpCommandProperty);
        }

        private static void PreviewMouseUpCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var frameworkElement = obj as FrameworkElement;
            // Cached so the handler can retrieve the command, since the callback has the property
            // only through args.
            _property = args.Property;
            if (frameworkElement == null) return;
            if (args.OldValue != null)
                frameworkElement.RemoveHandler(PreviewMouseUpEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                frameworkElement.AddHandler(PreviewMouseUpEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            // Without a command on the sender, the release is ignored here.
            if (command == null) return;
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
