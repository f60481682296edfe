/*
 * Lets a view model command run when a DataPresenterBase raises FieldLayoutInitializedEvent.
 * Setting the attached FieldLayoutInitializedCommand property fires the change callback. The
 * callback remembers the property and attaches or detaches the shared static handler on that grid.
 * When the event fires, the handler reads the command back from the sender through the remembered
 * property and runs it with the routed event args if CanExecute agrees.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;

namespace Pelnolia.Controls.Behaviors
{
    public partial class CVPDataGridFieldLayoutInitializedBehavior
    {
        private static readonly RoutedEvent PrivateFieldLayoutInitializedEvent = DataPresenterBase.FieldLayoutInitializedEvent;
        public static readonly DependencyProperty FieldLayoutInitializedCommandProperty = DependencyProperty.RegisterAttached(
            "FieldLayoutInitializedCommand",
            typeof(ICommand),
            typeof(CVPDataGridFieldLayoutInitializedBehavior), 
            new PropertyMetadata(FieldLayoutInitializedCallBack));

        public static void SetFieldLayoutInitializedCommand(DataPresenterBase obj, ICommand value)
        {
            obj.SetValue(FieldLayoutInitializedCommandProperty, value);
        }

        public static ICommand GetFieldLayoutInitializedCommand(DataPresenterBase obj)
        {
            return (ICommand)obj.GetValue(FieldLayoutInitializedCommandProperty);
        }
        private static DependencyProperty _property;
        private static void FieldLayoutInitializedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The callback is registered only for this property, so this holds the attached
            // property itself, and the handler needs it to read the command.
            _property = args.Property;
            if (!(obj is DataPresenterBase @event))
            {
                return;
            }
            // Swapping one command for another removes and then re-adds the handler, so the grid
            // keeps a single one; delegates to the same static method compare equal, so this
            // removal matches the earlier add.
            if (args.OldValue != null)
            {
                @event.RemoveHandler(PrivateFieldLayoutInitializedEvent, new RoutedEventHandler(EventHandler));
            }
            if (args.NewValue != null)
            {
                @event.AddHandler(PrivateFieldLayoutInitializedEvent, new RoutedEventHandler(EventHandler));
            }
        }

        /// <summary>
        /// Runs the command set on the sender with the routed event args, when it can execute.
        /// </summary>
        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            if (!(sender is DependencyObject dependencyObject) || !(dependencyObject.GetValue(_property) is ICommand command))
            {
                return;
            }

            if (command.CanExecute(e))
            {
                command.Execute(e);
            }
        }
    }
}
