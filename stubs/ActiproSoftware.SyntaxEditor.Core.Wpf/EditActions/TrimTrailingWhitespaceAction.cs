// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// deletes the spaces and tabs at the ends of the lines in the given ranges.
using System;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class TrimTrailingWhitespaceAction : EditActionBase {
		public override bool CanExecute(IEditorView view) => base.CanExecute(view) && !view.SyntaxEditor.Document.IsReadOnly;

		public override void Execute(IEditorView view) =>
			TrimTrailingWhitespace(view.CurrentSnapshot, view.Selection.GetTextRanges(), new EditorViewTextChangeOptions(view) { CheckReadOnly = true, RetainSelection = true });

		public static bool TrimTrailingWhitespace(ITextSnapshot snapshot, TextRange[] textRanges, ITextChangeOptions options) {
			if (snapshot == null) throw new ArgumentNullException(nameof(snapshot));
			ITextChange change = snapshot.CreateTextChange(TextChangeTypes.TrimTrailingWhitespace, options);
			foreach (TextRange textRange in textRanges) {
				int firstLine = snapshot.Lines.IndexOf(textRange.FirstOffset), lastLine = snapshot.Lines.IndexOf(textRange.LastOffset);
				for (int line = firstLine; line <= lastLine; line++) {
					ITextSnapshotLine snapshotLine = snapshot.Lines[line];
					int end = snapshotLine.EndOffset, start = end;
					while (start > snapshotLine.StartOffset && (snapshot[start - 1] == ' ' || snapshot[start - 1] == '\t')) start--;
					if (start < end) change.DeleteText(new TextRange(start, end));
				}
			}
			return change.Apply();
		}
	}
}
