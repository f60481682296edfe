// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// takes one tab stop of leading whitespace off each line of the selection.
using System;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class OutdentAction : EditActionBase {
		public override bool CanExecute(IEditorView view) => base.CanExecute(view) && !view.SyntaxEditor.Document.IsReadOnly;

		public override void Execute(IEditorView view) {
			TextPosition first = view.Selection.FirstPosition, last = view.Selection.LastPosition;
			if (first.Line < last.Line && last.Character == 0) last = new TextPosition(last.Line - 1, 0);
			ITextSnapshot snapshot = view.CurrentSnapshot;
			int tabSize = Math.Max(1, view.SyntaxEditor.Document.TabSize);
			ITextChange change = snapshot.CreateTextChange(TextChangeTypes.Outdent, new EditorViewTextChangeOptions(view) { CheckReadOnly = true, RetainSelection = true });
			for (int line = first.Line; line <= last.Line && line < snapshot.Lines.Count; line++) {
				ITextSnapshotLine snapshotLine = snapshot.Lines[line];
				int offset = snapshotLine.StartOffset, column = 0;
				while (offset < snapshotLine.EndOffset && column < tabSize) {
					char c = snapshot[offset];
					if (c == '\t') column = tabSize;
					else if (c == ' ') column++;
					else break;
					offset++;
				}
				if (offset > snapshotLine.StartOffset) change.DeleteText(new TextRange(snapshotLine.StartOffset, offset));
			}
			change.Apply();
		}
	}
}
