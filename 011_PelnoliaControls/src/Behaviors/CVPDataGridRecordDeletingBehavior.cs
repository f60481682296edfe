/*
 * Routes a DataPresenterBase RecordsDeletingEvent to a command held in the attached
 * RecordsDeletingEventCommand property. Assigning the property runs the change callback, which
 * saves the property and hooks or unhooks the single static handler on the grid. When records are
 * about to be deleted, the handler gets the command from the sender and, if CanExecute accepts the
 * args, calls Execute with those same routed event args.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;

namespace Pelnolia.Controls.Behaviors
{
    public partial class CVPDataGridRecordDeletingBehavior
    {
        private static readonly RoutedEvent PrivateRecordsDeletingEvent = DataPresenterBase.RecordsDeletingEvent;
        public static readonly DependencyProperty RecordsDeletingEventCommandProperty = DependencyProperty.RegisterAttached(
            "RecordsDeletingEventCommand", 
            typeof(ICommand),
            typeof(CVPDataGridRecordDeletingBehavior), 
            new PropertyMetadata(RecordsDeletingCallBack));

        public static void SetRecordsDeletingEventCommand(DataPresenterBase obj, ICommand value)
        {
            obj.SetValue(RecordsDeletingEventCommandProperty, value);
        }

        public static ICommand GetRecordsDeletingEventCommand(DataPresenterBase obj)
        {
            return (ICommand)obj.GetValue(RecordsDeletingEventCommandProperty);
        }
        private static DependencyProperty _property;
        private static void RecordsDeletingCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Always the attached property registered above, since no other property uses this
            // callback; EventHandler reads the command through it.
            _property = args.Property;
            if (!(obj is DataPresenterBase @event))
            {
                return;
            }
            // The handler is removed before the new one is added, so reassigning the command never
            // stacks handlers. The removal finds the old handler because delegates to the same
            // static method are equal.
            if (args.OldValue != null)
            {
                @event.RemoveHandler(PrivateRecordsDeletingEvent, new RoutedEventHandler(EventHandler));
            }
            if (args.NewValue != null)
            {
                @event.AddHandler(PrivateRecordsDeletingEvent, new RoutedEventHandler(EventHandler));
            }
        }

        /// <summary>
        /// Runs the command set on the sender with the routed event args, when it can execute.
        /// </summary>
        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            // A sender that is not a DependencyObject, or has no ICommand in the property, is
            // ignored.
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
