/*
 * Runs an attached command when PopupButtonBase.PopupClosedEvent is routed to a FrameworkElement.
 * The element does not have to be a popup button itself. PopupClosedCallBack keeps the property in
 * a static field and attaches or detaches one handler. EventHandler fetches the command from the
 * sender and passes it the event arguments.
 */
namespace Pelnolia.Controls.Behaviors
{
    using System.Windows;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;

    public class VPPopupButtonClosedBehavior
    {
        public static readonly DependencyProperty PopupClosedCommandProperty =
            DependencyProperty.RegisterAttached("PopupClosedCommand", typeof(ICommand),
                typeof(VPPopupButtonClosedBehavior), new PropertyMetadata(PopupClosedCallBack));

        /// <summary>
        /// The routed event whose arrival triggers the command; handlers are added and removed
        /// against this identity.
        /// </summary>
        private static readonly RoutedEvent PopupClosedEvent = PopupButtonBase.PopupClosedEvent;

        /// <summary>
        /// Written in the callback before the handler is added, so EventHandler can rely on it
        /// being set.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetPopupClosedCommand(FrameworkElement obj, ICommand value)
        {
            obj.SetValue(PopupClosedCommandProperty, value);
        }

        public static ICommand GetPopupClosedCommand(FrameworkElement obj)
        {
            return (ICommand)obj.GetValue(PopupClosedCommandProperty);
        }

        private static void PopupClosedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement element = obj as FrameworkElement;
            _property = args.Property;

            if (element == null)
            {
                return;
            }

            // A non-null old value was hooked earlier, so it is removed before the new one is
            // added; this keeps one handler per element across command changes.
            if (args.OldValue != null)
            {
                element.RemoveHandler(PopupClosedEvent, new RoutedEventHandler(EventHandler));
            }

            if (args.NewValue != null)
            {
                element.AddHandler(PopupClosedEvent, new RoutedEventHandler(EventHandler));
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

            // A false CanExecute skips Execute; the event keeps routing unchanged.
            if (!command.CanExecute(e))
            {
                return;
            }

            command.Execute(e);
        }
    }
}
