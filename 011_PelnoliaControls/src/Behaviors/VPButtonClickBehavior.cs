/*
 * Runs a command attached to a control whenever a button click routed event reaches it, either
 * from the control itself or bubbling up from a child button. The property-changed callback adds
 * or removes the handler, and the handler fetches the command from the sender and passes it the
 * full event arguments.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPButtonClickBehavior
    {
        private static readonly RoutedEvent PrivateButtonClickEvent = ButtonBase.ClickEvent;

        public static readonly DependencyProperty ButtonClickCommandProperty =
            DependencyProperty.RegisterAttached("ButtonClickCommand", typeof(ICommand), typeof(VPButtonClickBehavior),
                new PropertyMetadata(ButtonClickCallBack));

        private static DependencyProperty _property;

        public static void SetButtonClickCommand(Control obj, ICommand value)
        {
            obj.SetValue(ButtonClickCommandProperty, value);
        }

        public static ICommand GetButtonClickCommand(Control obj)
        {
            return (ICommand) obj.GetValue(ButtonClickCommandProperty);
        }

        private static void ButtonClickCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var control = obj as Control;
            _property = args.Property;
            if (control == null) return;
            // Removing before adding keeps a single subscription when the command is replaced, and
            // clearing the command to null only unsubscribes.
            if (args.OldValue != null)
                control.RemoveHandler(PrivateButtonClickEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                control.AddHandler(PrivateButtonClickEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            if (command == null) return;
            // The command receives the RoutedEventArgs itself, so it can read Source or mark the
            // event handled.
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
