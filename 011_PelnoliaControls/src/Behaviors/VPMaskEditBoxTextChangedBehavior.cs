/*
 * Attaches a command to a UIElement and executes it whenever MaskedTextBox.TextChangedEvent
 * reaches that element. TextChangedCallBack keeps the attached property in a static field and
 * manages one handler for that event. EventHandler looks up the command on the sender and forwards
 * the routed event arguments to both CanExecute and Execute.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System.Windows;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.Editors;

    public class VPMaskEditBoxTextChangedBehavior
    {
        public static readonly DependencyProperty TextChangedCommandProperty =
            DependencyProperty.RegisterAttached("TextChangedCommand", typeof(ICommand),
                typeof(VPMaskEditBoxTextChangedBehavior), new PropertyMetadata(TextChangedCallBack));

        private static readonly RoutedEvent PrivateTextChangedEvent = MaskedTextBox.TextChangedEvent;

        /// <summary>
        /// Shared across elements and written on each change, so it is already set by the time any
        /// handler exists.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetTextChangedCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(TextChangedCommandProperty, value);
        }

        public static ICommand GetTextChangedCommand(UIElement obj)
        {
            return (ICommand)obj.GetValue(TextChangedCommandProperty);
        }

        private static void TextChangedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UIElement element = obj as UIElement;
            _property = args.Property;

            if (element == null)
            {
                return;
            }

            // Unhooking the old value first means replacing one command with another ends with one
            // handler, not two.
            if (args.OldValue != null)
            {
                element.RemoveHandler(PrivateTextChangedEvent, new RoutedEventHandler(EventHandler));
            }

            if (args.NewValue != null)
            {
                element.AddHandler(PrivateTextChangedEvent, new RoutedEventHandler(EventHandler));
            }
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            DependencyObject obj = sender as DependencyObject;
            if (obj == null)
            {
                return;
            }

            // The lookup is on the sender, not on e.Source, so the command comes from the element
            // that owns the handler.
            ICommand command = obj.GetValue(_property) as ICommand;
            if (command == null)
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
