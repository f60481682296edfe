// Stand-in (ActiproSoftware Editors), written from its callers in this project:
// a text box whose text is matched against Mask, a regular expression for the whole text;
// IsMatchedChanged tells when the text starts or stops matching. No mask matches any text.
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Editors {
	public class MaskedTextBox : TextBox {
		public static readonly RoutedEvent IsMatchedChangedEvent = EventManager.RegisterRoutedEvent("IsMatchedChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(MaskedTextBox));

		public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(nameof(Mask), typeof(string), typeof(MaskedTextBox),
			new FrameworkPropertyMetadata(null, (d, e) => ((MaskedTextBox)d).UpdateIsMatched()));

		private static readonly DependencyPropertyKey IsMatchedPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsMatched), typeof(bool), typeof(MaskedTextBox), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty IsMatchedProperty = IsMatchedPropertyKey.DependencyProperty;

		public string Mask {
			get => (string)GetValue(MaskProperty);
			set => SetValue(MaskProperty, value);
		}

		public bool IsMatched => (bool)GetValue(IsMatchedProperty);

		protected override void OnTextChanged(TextChangedEventArgs e) {
			base.OnTextChanged(e);
			UpdateIsMatched();
		}

		private void UpdateIsMatched() {
			bool old = IsMatched, matched = string.IsNullOrEmpty(Mask) || Regex.IsMatch(Text ?? string.Empty, "^(?:" + Mask + ")$");
			if (matched == old) return;
			SetValue(IsMatchedPropertyKey, matched);
			RaiseEvent(new RoutedPropertyChangedEventArgs<bool>(old, matched, IsMatchedChangedEvent));
		}
	}
}
