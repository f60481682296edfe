/*
 * Runs an attached command when a TreeView's selected item changes. The accessors accept any
 * Control, and the handler listens for the bubbling selected-item-changed routed event, so it also
 * fires for TreeViews nested inside the control. The command receives the event arguments, whose
 * runtime type carries the old and new selected values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPTreeViewBehavior
    {
        private static readonly RoutedEvent PrivateSelectionChangedEvent = TreeView.SelectedItemChangedEvent;

        public static readonly DependencyProperty SelectionChangedCommandProperty =
            DependencyProperty.RegisterAttached("SelectionChangedCommand", typeof(ICommand), typeof(VPTreeViewBehavior),
                new PropertyMetadata(SelectionChangedCallBack));

        private static DependencyProperty _property;

        public static void SetSelectionChangedCommand(Control obj, ICommand value)
        {
            obj.SetValue(SelectionChangedCommandProperty, value);
        }

        public static ICommand GetSelectionChangedCommand(Control obj)
        {
            return (ICommand) obj.GetValue(SelectionChangedCommandProperty);
        }

        private static void SelectionChangedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var control = obj as Control;
            _property = args.Property;
            if (control == null) return;
            // Unhooking the previous command's handler first prevents a second subscription when
            // the command is swapped.
            if (args.OldValue != null)
                control.RemoveHandler(PrivateSelectionChangedEvent, new RoutedEventHandler(EventHandler));
            if (args.NewValue != null)
                control.AddHandler(PrivateSelectionChangedEvent, new RoutedEventHandler(EventHandler));
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject == null) return;
            var command = dependencyObject.GetValue(_property) as ICommand;
            if (command == null) return;
            // CanExecute sees the same args that Execute will get.
            if (!command.CanExecute(e)) return;
            command.Execute(e);
        }
    }
}
