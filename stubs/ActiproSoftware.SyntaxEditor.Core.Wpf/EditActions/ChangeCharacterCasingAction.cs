// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// changes the casing of the selected text, or of the character at the caret when nothing is selected.
using System.Globalization;
using System.Text;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public abstract class ChangeCharacterCasingAction : EditActionBase {
		protected abstract CharacterCasing Casing { get; }

		public override bool CanExecute(IEditorView view) => base.CanExecute(view) && !view.SyntaxEditor.Document.IsReadOnly;

		public override void Execute(IEditorView view) {
			ITextSnapshot snapshot = view.CurrentSnapshot;
			TextRange[] textRanges = view.Selection.IsZeroLength
				? new[] { new TextRange(view.Selection.EndOffset, System.Math.Min(snapshot.Length, view.Selection.EndOffset + 1)) }
				: view.Selection.GetTextRanges();
			ITextChange change = snapshot.CreateTextChange(TextChangeTypes.ChangeCharacterCasing, new EditorViewTextChangeOptions(view) { CheckReadOnly = true, RetainSelection = true });
			foreach (TextRange textRange in textRanges) {
				string text = snapshot.GetSubstring(textRange);
				string changed = Apply(text, Casing);
				if (changed != text) change.ReplaceText(textRange, changed);
			}
			change.Apply();
		}

		private static string Apply(string text, CharacterCasing casing) {
			CultureInfo culture = CultureInfo.CurrentCulture;
			switch (casing) {
				case CharacterCasing.Upper: return text.ToUpper(culture);
				case CharacterCasing.Lower: return text.ToLower(culture);
				case CharacterCasing.Capitalize:
				case CharacterCasing.Toggle:
					var result = new StringBuilder(text.Length);
					bool wordStart = true;
					foreach (char c in text) {
						if (casing == CharacterCasing.Toggle) result.Append(char.IsUpper(c) ? char.ToLower(c, culture) : char.ToUpper(c, culture));
						else result.Append(wordStart ? char.ToUpper(c, culture) : char.ToLower(c, culture));
						wordStart = !char.IsLetterOrDigit(c);
					}
					return result.ToString();
				default: return text;
			}
		}
	}
}
