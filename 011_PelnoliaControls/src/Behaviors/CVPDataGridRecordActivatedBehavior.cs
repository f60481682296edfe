/*
 * Forwards a DataPresenterBase RecordActivatedEvent to a command set through the attached
 * RecordActivatedEventCommand property. The property's change callback records the property and
 * adds or removes one static handler on the grid. On each activation the handler fetches the
 * command from the sender and executes it with the routed event args when CanExecute returns true.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Windows;
using System.Windows.Input;

namespace Pelnolia.Controls.Behaviors
{
    public partial class CVPDataGridRecordActivatedBehavior
    {
        private static readonly RoutedEvent PrivateRecordActivatedEvent = DataPresenterBase.RecordActivatedEvent;
        public static readonly DependencyProperty RecordActivatedEventCommandProperty = DependencyProperty.RegisterAttached(
            "RecordActivatedEventCommand",
            typeof(ICommand),
            typeof(CVPDataGridRecordActivatedBehavior),
            new PropertyMetadata(RecordActivatedCallBack));

        public static void SetRecordActivatedEventCommand(DataPresenterBase obj, ICommand value)
        {
            obj.SetValue(RecordActivatedEventCommandProperty, value);
        }

        public static ICommand GetRecordActivatedEventCommand(DataPresenterBase obj)
        {
            return (ICommand)obj.GetValue(RecordActivatedEventCommandProperty);
        }
        private static DependencyProperty _property;
        private static void RecordActivatedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The callback only ever runs for this registration, so this is the attached property,
            // stored so EventHandler can look the command up on any sender.
            _property = args.Property;
            if (!(obj is DataPresenterBase @event))
            {
                return;
            }
            // Clearing the command (new value null) only removes the handler, and a first set (old
            // value null) only adds it. A change between two commands does both, leaving one
            // handler.
            if (args.OldValue != null)
            {
                @event.RemoveHandler(PrivateRecordActivatedEvent, new RoutedEventHandler(EventHandler));
            }
            if (args.NewValue != null)
            {
                @event.AddHandler(PrivateRecordActivatedEvent, new RoutedEventHandler(EventHandler));
            }
        }

        /// <summary>
        /// Runs the command set on the sender with the routed event args, when it can execute.
        /// </summary>
        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            // A sender with no command set returns null from GetValue, so the pattern fails and
            // nothing runs.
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
