/*
 * Executes an attached command when the mouse pointer enters a Control. MouseEnterCallBack saves
 * the attached property into a static field and adds or removes a handler for MouseEnterEvent.
 * EventHandler reads the command from that control and gives the mouse event arguments, typed as
 * RoutedEventArgs, to CanExecute and Execute.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class VPMouseEnterBehavior
    {
        public static readonly DependencyProperty MouseEnterCommandProperty =
            DependencyProperty.RegisterAttached("MouseEnterCommand", typeof(ICommand), typeof(VPMouseEnterBehavior),
                new PropertyMetadata(MouseEnterCallBack));

        private static readonly RoutedEvent PrivateMouseEnterEvent = Control.MouseEnterEvent;

        private static DependencyProperty _property;

        /// <summary>
        /// The accessors require a Control, while the callback accepts any UIElement. Code that
        /// sets the property directly on another UIElement still gets the handler.
        /// </summary>
        public static void SetMouseEnterCommand(Control obj, ICommand value)
        {
            obj.SetValue(MouseEnterCommandProperty, value);
        }

        public static ICommand GetMouseEnterCommand(Control obj)
        {
            return (ICommand)obj.GetValue(MouseEnterCommandProperty);
        }

        private static void MouseEnterCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UIElement element = obj as UIElement;
            _property = args.Property;

            if (element == null)
            {
                return;
            }

            // The old command is unhooked before the new one is hooked, so reassigning keeps a
            // single subscription.
            if (args.OldValue != null)
            {
                element.RemoveHandler(PrivateMouseEnterEvent, new RoutedEventHandler(EventHandler));
            }

            if (args.NewValue != null)
            {
                element.AddHandler(PrivateMouseEnterEvent, new RoutedEventHandler(EventHandler));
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

            // When CanExecute is false nothing happens and the event is not marked handled.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
