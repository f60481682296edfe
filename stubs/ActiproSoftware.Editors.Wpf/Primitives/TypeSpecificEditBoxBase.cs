// Stand-in (ActiproSoftware Editors), written from its callers in this project:
// a text box that edits a value of one type. Text that parses gives a new value: ValueChanging
// goes first (a handler that marks it handled keeps the old value), then ValueChanged.
// Setting Value shows it as text.
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Editors.Primitives {
	public abstract class TypeSpecificEditBoxBase<T> : TextBox {
		public static readonly RoutedEvent ValueChangingEvent = EventManager.RegisterRoutedEvent("ValueChanging", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TypeSpecificEditBoxBase<T>));
		public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<T>), typeof(TypeSpecificEditBoxBase<T>));

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(T), typeof(TypeSpecificEditBoxBase<T>),
			new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TypeSpecificEditBoxBase<T>)d).OnValueChanged((T)e.OldValue, (T)e.NewValue)));

		private bool updatingText;

		public T Value {
			get => (T)GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}

		/// <summary>Reads a value from text; false when the text holds none.</summary>
		protected abstract bool TryParse(string text, out T value);

		protected abstract string Format(T value);

		protected override void OnTextChanged(TextChangedEventArgs e) {
			base.OnTextChanged(e);
			if (updatingText || !TryParse(Text, out T value) || Equals(value, Value)) return;
			var changing = new RoutedEventArgs(ValueChangingEvent, this);
			RaiseEvent(changing);
			if (!changing.Handled) Value = value;
		}

		private void OnValueChanged(T oldValue, T newValue) {
			if (!TryParse(Text, out T shown) || !Equals(shown, newValue)) {
				updatingText = true;
				Text = Format(newValue);
				updatingText = false;
			}
			RaiseEvent(new RoutedPropertyChangedEventArgs<T>(oldValue, newValue, ValueChangedEvent));
		}
	}
}
