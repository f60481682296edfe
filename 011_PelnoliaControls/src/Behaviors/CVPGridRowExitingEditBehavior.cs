/*
 * Runs a bound ICommand when a CVPGrid raises its RowExitingEditMode routed event. Setting the
 * attached property triggers the change callback, which records the property in a static field and
 * attaches or detaches the routed handler. The handler then reads the command back from the grid
 * and executes it with the event args.
 */
using System;
using System.Windows;
using System.Windows.Input;


namespace Pelnolia.Controls.Behaviors
{
    public class CVPGridRowExitingEditBehavior
    {
        private static readonly RoutedEvent PrivateRowExitingEditModeEvent = CVPGrid.RowExitingEditModeEvent;
        public readonly static DependencyProperty RowExitingEditModeEventCommandProperty =
                    DependencyProperty.RegisterAttached("RowExitingEditModeEventCommand", typeof(ICommand), typeof(CVPGridRowExitingEditBehavior), new PropertyMetadata(RowExitingEditModeCallBack));
        /// <summary>
        /// Shared by all grids and assigned in the change callback, so the handler only resolves
        /// commands after some grid has set the property.
        /// </summary>
        private static DependencyProperty _property;
        public static void SetRowExitingEditModeEventCommand(CVPGrid obj, ICommand value)
        {
            obj.SetValue(RowExitingEditModeEventCommandProperty, value);
        }

        public static ICommand GetRowExitingEditModeEventCommand(CVPGrid obj)
        {
            return (ICommand)obj.GetValue(RowExitingEditModeEventCommandProperty);
        }


        private static void RowExitingEditModeCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var element = obj as CVPGrid;
            _property = args.Property;
            if (element == null) return;

            // A fresh delegate to the same static method compares equal, so this detaches the
            // earlier handler and a replaced command leaves exactly one subscription.
            if (args.OldValue != null) element.RemoveHandler(PrivateRowExitingEditModeEvent, new RoutedEventHandler(EventHandler));

            if (args.NewValue != null) element.AddHandler(PrivateRowExitingEditModeEvent, new RoutedEventHandler(EventHandler));
        }
        public static void EventHandler(object sender, RoutedEventArgs e)
        {
            var element = sender as DependencyObject;
            if (element == null) return;

            var Command = element.GetValue(_property) as ICommand;
            if (Command == null) return;

            // Both CanExecute and Execute receive the RoutedEventArgs itself as the parameter.
            if (!Command.CanExecute(e)) return;
            Command.Execute(e);
        }
    }

}
