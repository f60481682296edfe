/*
 * Executes an attached command on UIElement.PreviewMouseDownEvent for a FrameworkElement.
 * PreviewMouseDownCallBack writes the property to a static field and adds or removes the handler.
 * EventHandler reads the command from the element and forwards the mouse button event arguments as
 * its parameter.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System.Windows;
    using System.Windows.Input;

    public class VPPreviewMouseDownBehavior
    {
        public static readonly DependencyProperty PreviewMouseDownCommandProperty =
            DependencyProperty.RegisterAttached("PreviewMouseDownCommand", typeof(ICommand), typeof(VPPreviewMouseDownBehavior), new PropertyMetadata(PreviewMouseDownCallBack));

        private static readonly RoutedEvent PreviewMouseDownEvent = UIElement.PreviewMouseDownEvent;

        /// <summary>
        /// Static and common to all elements, and set before any handler is registered.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetPreviewMouseDownCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(PreviewMouseDownCommandProperty, value);
        }

        public static ICommand GetPreviewMouseDownCommand(FrameworkElement obj)
        {
            return (ICommand)obj.GetValue(PreviewMouseDownCommandProperty);
        }

        private static void PreviewMouseDownCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement element = obj as FrameworkElement;
            _property = args.Property;

            if (element == null)
            {
                return;
            }

            // Replacing A with B removes the handler for A, then adds one for B; setting null only
            // removes.
            if (args.OldValue != null)
            {
                element.RemoveHandler(PreviewMouseDownEvent, new RoutedEventHandler(EventHandler));
            }

            if (args.NewValue != null)
            {
                // This is the tunneling preview event, so the command runs for presses on any
                // descendant and before those descendants receive the press.
                element.AddHandler(PreviewMouseDownEvent, new RoutedEventHandler(EventHandler));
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

            if (!command.CanExecute(e))
            {
                return;
            }

            // The event is never marked handled here, so the press continues to the element under
            // the pointer.
            command.Execute(e);
        }
    }
}
