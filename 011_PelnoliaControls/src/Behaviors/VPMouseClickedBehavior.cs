/*
 * Attached MouseClickedCommand runs an ICommand on a CVPGrid when a mouse button is released over
 * it. A non-null value adds a routed MouseUp handler, and a null value removes it. The handler
 * reads the command back from the grid and passes the event args to CanExecute and Execute.
 */
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPMouseClickedBehavior
    {
        private static readonly RoutedEvent PrivateMouseClickedEvent = UIElement.MouseUpEvent;

        public static readonly DependencyProperty MouseClickedCommandProperty =
            DependencyProperty.RegisterAttached(
                "MouseClickedCommand", typeof(ICommand), typeof(VPMouseClickedBehavior), new PropertyMetadata(
                    MouseClickedCallBack));

        /// <summary>
        /// Always set to MouseClickedCommandProperty by the change callback before a handler is
        /// added, so EventHandler can read the command through it.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetMouseClickedCommand(CVPGrid obj, ICommand value)
        {
            obj.SetValue(MouseClickedCommandProperty, value);
        }

        public static ICommand GetMouseClickedCommand(CVPGrid obj)
        {
            return (ICommand) obj.GetValue(MouseClickedCommandProperty);
        }

        private static void MouseClickedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            _property = args.Property;

            // Elements other than CVPGrid are ignored, matching the CVPGrid-typed getter and
            // setter.
            if (!(obj is CVPGrid cvpGrid))
            {
                return;
            }

            if (args.OldValue != null)
            {
                cvpGrid.RemoveHandler(PrivateMouseClickedEvent, new RoutedEventHandler(EventHandler));
            }
            if (args.NewValue != null)
            {
                cvpGrid.AddHandler(PrivateMouseClickedEvent, new RoutedEventHandler(EventHandler));
            }
        }

        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            if (!(sender is DependencyObject dependencyObject))
            {
                return;
            }

            if (!(dependencyObject.GetValue(_property) is ICommand command))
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
