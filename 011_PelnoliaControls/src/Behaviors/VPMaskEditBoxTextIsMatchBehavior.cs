/*
 * Attached IsMatchedCommand runs an ICommand whenever the masked editor's IsMatchedChangedEvent
 * reaches a UIElement that has the property set. A non-null value adds a routed handler, and a
 * null value removes it. The handler fetches the command from the sender and passes the routed
 * args to CanExecute and Execute.
 */
using ActiproSoftware.Windows.Controls.Editors;
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public class VPMaskEditBoxTextIsMatchBehavior
    {
        private static readonly RoutedEvent PrivateIsMatchedEvent = MaskedTextBox.IsMatchedChangedEvent;


        public static readonly DependencyProperty IsMatchedCommandProperty =
            DependencyProperty.RegisterAttached(
                "IsMatchedCommand", typeof(ICommand), typeof(VPMaskEditBoxTextIsMatchBehavior), new PropertyMetadata(
                    IsMatchedCallBack));

        /// <summary>
        /// Set on each property change to the changed property, which can only be
        /// IsMatchedCommandProperty. It is set before the handler is attached, so EventHandler can
        /// use it.
        /// </summary>
        private static DependencyProperty _property;

        public static void SetIsMatchedCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(IsMatchedCommandProperty, value);
        }

        public static ICommand GetIsMatchedCommand(UIElement obj)
        {
            return (ICommand)obj.GetValue(IsMatchedCommandProperty);
        }


        private static void IsMatchedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            _property = args.Property;

            if (!(obj is UIElement UIElement))
            {
                return;
            }

            // Replacing one command with another runs both branches; the handler is removed and
            // added once, never stacked.
            if (args.OldValue != null)
            {
                UIElement.RemoveHandler(PrivateIsMatchedEvent, new RoutedEventHandler(EventHandler));
            }
            if (args.NewValue != null)
            {
                UIElement.AddHandler(PrivateIsMatchedEvent, new RoutedEventHandler(EventHandler));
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
