/*
 * Runs an attached command when a UIElement receives keyboard focus. GotKeyboardFocusCallBack
 * records the attached property in a static field and adds or removes a handler for
 * UIElement.GotKeyboardFocusEvent. EventHandler reads the command back from the element, checks
 * CanExecute with the event arguments and executes with the event's original source. Because the
 * event bubbles, that source can be a focused descendant.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System.Windows;
    using System.Windows.Input;

    public class VPKeyboardGotFocusBehavior
    {
        /// <summary>
        /// Registered under the name GotKeyboardFocusCommand, which matches the Get and Set
        /// accessors below.
        /// </summary>
        public static readonly DependencyProperty LostFocusCommandProperty =
            DependencyProperty.RegisterAttached("GotKeyboardFocusCommand", typeof(ICommand), typeof(VPKeyboardGotFocusBehavior), new PropertyMetadata(GotKeyboardFocusCallBack));

        private static readonly RoutedEvent PrivateGotKeyboardFocusEvent = UIElement.GotKeyboardFocusEvent;

        private static DependencyProperty _property;

        public static void SetGotKeyboardFocusCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(LostFocusCommandProperty, value);
        }

        public static ICommand GetGotKeyboardFocusCommand(UIElement obj)
        {
            return (ICommand)obj.GetValue(LostFocusCommandProperty);
        }

        private static void GotKeyboardFocusCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UIElement element = obj as UIElement;
            _property = args.Property;

            if (element == null)
            {
                return;
            }

            // Remove-then-add keeps exactly one handler when the command is replaced.
            if (args.OldValue != null)
            {
                element.RemoveHandler(PrivateGotKeyboardFocusEvent, new RoutedEventHandler(EventHandler));
            }

            if (args.NewValue != null)
            {
                element.AddHandler(PrivateGotKeyboardFocusEvent, new RoutedEventHandler(EventHandler));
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

            // Execute gets a different parameter from CanExecute: the original source cast to
            // UIElement, or null if that source is not one.
            command.Execute(e.OriginalSource as UIElement);
        }
    }
}
