// Stand-in (ActiproSoftware Editors), written from its callers in this project:
// edits a whole number; empty text is no value.
using System.Globalization;
using ActiproSoftware.Windows.Controls.Editors.Primitives;

namespace ActiproSoftware.Windows.Controls.Editors {
	public class Int64EditBox : TypeSpecificEditBoxBase<long?> {
		protected override bool TryParse(string text, out long? value) {
			value = null;
			if (string.IsNullOrWhiteSpace(text)) return true;
			if (!long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out long parsed)) return false;
			value = parsed;
			return true;
		}

		protected override string Format(long? value) => value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
	}
}
