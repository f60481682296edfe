/*
 * Connects the preview query-continue-drag event, raised on the drag source while a drag is in
 * progress, to an attached command. The property callback adds or removes a single static handler.
 * The handler reads the command from the sender and executes it with the event arguments. These
 * are QueryContinueDragEventArgs, which the command can use to continue, drop or cancel the drag.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPPreviewQueryContinueDragBehavior
    {
        private static readonly RoutedEvent PreviewQueryContinueDragEvent =
            UIElement.PreviewQueryContinueDragEvent;

        public static readonly DependencyProperty PreviewQueryContinueDragCommandProperty =
            DependencyProperty.RegisterAttached("PreviewQueryContinueDragCommand", typeof(ICommand),
                typeof(VPPreviewQueryContinueDragBehavior),
                new PropertyMetadata(PreviewQueryContinueDragCallBack));

        private static DependencyProperty _property;

        public static void SetPreviewQueryContinueDragCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(PreviewQueryContinueDragCommandProperty, value);
        }

        public static ICommand GetPreviewQueryContinueDragCommand(FrameworkElement obj)
        {
            return (ICommand) obj.GetValue(PreviewQueryContinueDragCommandProperty);
        }

        private static void PreviewQueryContinueDragCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var frameworkElement = obj as FrameworkElement;
            // Recorded before the type check, so EventHandler can reach the attached command
            // through the sender.
            _property = args.Property;
            if (frameworkElement == null) return;
            if (args.OldValue != null)
                frameworkElement.RemoveHandler(PreviewQueryContinueDragEvent,
                    new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                frameworkElement.AddHandler(PreviewQueryContinueDragEvent,
                    new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            if (command == null) return;
            // If CanExecute refuses, the command is skipped and the event arguments are left
            // unchanged.
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
