/*
 * Routes the tunneling preview drag-over event of a FrameworkElement into an attached command.
 * Because it is a preview event, a handler on an ancestor runs before the elements under it see
 * the drag-over. The change callback manages the subscription, and the handler executes the
 * command with the event arguments. At runtime these are DragEventArgs, which the command can cast
 * to set Effects.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPPreviewDragOverBehavior
    {
        private static readonly RoutedEvent PreviewDragOverEvent = UIElement.PreviewDragOverEvent;

        public static readonly DependencyProperty PreviewDragOverCommandProperty =
            DependencyProperty.RegisterAttached("PreviewDragOverCommand", typeof(ICommand),
                typeof(VPPreviewDragOverBehavior),
                new PropertyMetadata(PreviewDragOverCallBack));

        private static DependencyProperty _property;

        public static void SetPreviewDragOverCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(PreviewDragOverCommandProperty, value);
        }

        public static ICommand GetPreviewDragOverCommand(FrameworkElement obj)
        {
            return (ICommand) obj.GetValue(PreviewDragOverCommandProperty);
        }

        private static void PreviewDragOverCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var frameworkElement = obj as FrameworkElement;
            _property = args.Property;
            if (frameworkElement == null) return;
            // The old command is removed before the new one is added, so the element never holds
            // two subscriptions from this behavior.
            if (args.OldValue != null)
                frameworkElement.RemoveHandler(PreviewDragOverEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                frameworkElement.AddHandler(PreviewDragOverEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            if (command == null) return;
            // When CanExecute is false the drag-over is left untouched.
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
