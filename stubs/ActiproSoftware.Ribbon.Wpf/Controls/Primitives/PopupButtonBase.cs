// Stand-in (ActiproSoftware Ribbon), written from its callers in this project:
// a button that opens its popup content when clicked and tells when the popup closes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives {
	public class PopupButtonBase : Button {
		public static readonly RoutedEvent PopupClosedEvent = EventManager.RegisterRoutedEvent("PopupClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupButtonBase));

		public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(nameof(IsPopupOpen), typeof(bool), typeof(PopupButtonBase),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((PopupButtonBase)d).OnIsPopupOpenChanged((bool)e.NewValue)));

		public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register(nameof(PopupContent), typeof(object), typeof(PopupButtonBase));

		private readonly Popup popup;

		public PopupButtonBase() {
			popup = new Popup { PlacementTarget = this, StaysOpen = false };
			popup.SetBinding(Popup.ChildProperty, new System.Windows.Data.Binding(nameof(PopupContent)) { Source = this, Converter = new ContentToElementConverter() });
			popup.Closed += (s, e) => IsPopupOpen = false;
		}

		public bool IsPopupOpen {
			get => (bool)GetValue(IsPopupOpenProperty);
			set => SetValue(IsPopupOpenProperty, value);
		}

		public object PopupContent {
			get => GetValue(PopupContentProperty);
			set => SetValue(PopupContentProperty, value);
		}

		public double PopupHorizontalOffset {
			get => popup.HorizontalOffset;
			set => popup.HorizontalOffset = value;
		}

		public PlacementMode PopupPlacement {
			get => popup.Placement;
			set => popup.Placement = value;
		}

		protected override void OnClick() {
			base.OnClick();
			IsPopupOpen = !IsPopupOpen;
		}

		private void OnIsPopupOpenChanged(bool isOpen) {
			popup.IsOpen = isOpen;
			if (!isOpen) RaiseEvent(new RoutedEventArgs(PopupClosedEvent, this));
		}

		private sealed class ContentToElementConverter : System.Windows.Data.IValueConverter {
			public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
				value as UIElement ?? (value == null ? null : new ContentPresenter { Content = value });
			public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => System.Windows.Data.Binding.DoNothing;
		}
	}
}
