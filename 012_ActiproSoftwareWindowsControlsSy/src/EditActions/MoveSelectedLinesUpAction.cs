/*
 * Edit action that moves the selected logical lines up one line: the line just above them is
 * deleted and then reinserted, preceded by a newline, at the end of the last selected line. Both
 * edits go into one text change whose options check read-only state, retain the selection and use
 * the SequentialOnly offset delta, with selection events suspended until the finally block.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class MoveSelectedLinesUpAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			return !view.SyntaxEditor.Document.IsReadOnly;
		}

		/// <inheritdoc/>
		public override void Execute(IEditorView view) { 
			if (view == null)
				throw new ArgumentNullException("view");

			// Find the first line of logical lines
			IEditorViewLine firstLine = view.GetViewLine(view.Selection.FirstPosition);
			while ((firstLine != null) && (firstLine.StartPosition.Character > 0))
				firstLine = firstLine.PreviousLine;

			// Find the last line of logical lines
			IEditorViewLine lastLine = view.GetViewLine(view.Selection.LastPosition);
			while ((lastLine != null) && (!lastLine.HasHardLineBreak))
				lastLine = lastLine.NextLine;

			if ((firstLine == null) || (lastLine == null))
				return;

			// As when moving down, a multi-line selection ending at character 0 leaves out its
			// final line.
			if ((firstLine.StartOffset < lastLine.StartOffset) && (view.Selection.LastPosition.Character == 0)) {
				lastLine = lastLine.PreviousLine;
				if (lastLine == null)
					return;
			}

			IEditorViewLine lineBefore = firstLine.PreviousLine;
			// Stops when there is no line above the selection to swap with.
			if ((lineBefore == null) || (lastLine.IsVirtualLine) || (firstLine.StartOffset == lineBefore.StartOffset))
				return;

			ITextSnapshotLine textLineBefore = view.CurrentSnapshot.Lines[lineBefore.StartPosition.Line];
			ITextSnapshotLine textLineBeforeLast = view.CurrentSnapshot.Lines[lineBefore.EndPosition.Line];
			ITextSnapshot originalSnapshot = view.CurrentSnapshot;
			try {
				view.SyntaxEditor.SuspendEditorViewSelectionEvents();

				TextPositionRange originalSelectionRange = view.Selection.PositionRange;

				EditorViewTextChangeOptions textChangeOptions = new EditorViewTextChangeOptions(view) { CheckReadOnly = true, RetainSelection = true, OffsetDelta = TextChangeOffsetDelta.SequentialOnly };
				ITextChange textChange = originalSnapshot.CreateTextChange(TextChangeTypes.MoveSelectedLinesUp, textChangeOptions);
				
				// Example: for the lines A and B with B selected, A and its line break are
				// deleted, and a line break plus A is inserted after B, leaving B above A.
				string moveOffset = '\n' + originalSnapshot.GetSubstring(new TextRange(textLineBefore.StartOffset, textLineBeforeLast.EndOffset), LineTerminator.None);
				textChange.DeleteText(new TextRange(textLineBefore.StartOffset, textLineBeforeLast.EndOffsetIncludingLineTerminator));
				textChange.InsertText(lastLine.EndOffset, moveOffset);
				if (textChange.Apply()) {
					// After the edit, the selection is set to the original line numbers minus one
					// with the same character columns, following the lines as they move up.
					view.Selection.SelectRange(
						new TextPosition(originalSelectionRange.StartPosition.Line - 1, originalSelectionRange.StartPosition.Character),
						new TextPosition(originalSelectionRange.EndPosition.Line - 1, originalSelectionRange.EndPosition.Character)
					);

					view.SyntaxEditor.Document.UndoHistory.ApplySelectionPositionRange(view.Selection.PositionRange);
				}
			}
			finally {
				view.SyntaxEditor.ResumeEditorViewSelectionEvents();
			}
		}
	}
}
