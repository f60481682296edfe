/*
 * Executes an attached command when TextBoxBase.SelectionChangedEvent reaches a UIElement,
 * including selection changes bubbling up from descendant text boxes. SelectionChangedCallBack
 * records the attached property in a static field and adds or removes one handler. EventHandler
 * reads the command from the element that owns the handler and forwards the routed event
 * arguments.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public class VPTextSelectionChangedBehavior
    {
        public static readonly DependencyProperty SelectionChangedCommandProperty =
            DependencyProperty.RegisterAttached("SelectionChangedCommand", typeof(ICommand),
                typeof(VPTextSelectionChangedBehavior), new PropertyMetadata(SelectionChangedCallBack));

        private static readonly RoutedEvent PrivateSelectionChangedEvent = TextBoxBase.SelectionChangedEvent;

        /// <summary>
        /// Static and shared by all elements; written on each change, so it is set before any
        /// handler runs.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetSelectionChangedCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(SelectionChangedCommandProperty, value);
        }

        public static ICommand GetSelectionChangedCommand(UIElement obj)
        {
            return (ICommand)obj.GetValue(SelectionChangedCommandProperty);
        }

        private static void SelectionChangedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UIElement element = obj as UIElement;
            _property = args.Property;

            if (element == null)
            {
                return;
            }

            // Unhooking the old command first leaves exactly one handler after a replacement.
            if (args.OldValue != null)
            {
                element.RemoveHandler(PrivateSelectionChangedEvent, new RoutedEventHandler(EventHandler));
            }

            if (args.NewValue != null)
            {
                element.AddHandler(PrivateSelectionChangedEvent, new RoutedEventHandler(EventHandler));
            }
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            DependencyObject obj = sender as DependencyObject;
            if (obj == null)
            {
                return;
            }

            // Reads from the sender rather than the text box that raised the event, so the outer
            // element's command runs.
            ICommand command = obj.GetValue(_property) as ICommand;
            if (command == null)
            {
                return;
            }

            // Refusal from CanExecute returns without marking the event handled.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
