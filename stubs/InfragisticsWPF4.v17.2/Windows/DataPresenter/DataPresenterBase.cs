// Stand-in for the Infragistics DataPresenterBase, written from its callers in this project:
// a plain WPF control that owns the routed events the behaviours attach to.
namespace Infragistics.Windows.DataPresenter
{
    using System.Windows;
    using System.Windows.Controls;

    public abstract class DataPresenterBase : Control
    {
        public static readonly RoutedEvent RecordActivatedEvent = EventManager.RegisterRoutedEvent("RecordActivated", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DataPresenterBase));
        public static readonly RoutedEvent FieldLayoutInitializedEvent = EventManager.RegisterRoutedEvent("FieldLayoutInitialized", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DataPresenterBase));
        public static readonly RoutedEvent RecordsDeletingEvent = EventManager.RegisterRoutedEvent("RecordsDeleting", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DataPresenterBase));
    }
}
