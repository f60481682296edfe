/*
 * Edit action that moves the selected logical lines down one line: the line just below them is
 * deleted and then reinserted, with a trailing newline, above the first selected line. Both edits
 * go into one text change that checks read-only state and retains the selection, while selection
 * events stay suspended until a finally block resumes them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class MoveSelectedLinesDownAction : EditActionBase {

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
			// Walks back through wrapped view lines so the start is the first view line of the
			// logical line that holds the selection start.
			while ((firstLine != null) && (firstLine.StartPosition.Character > 0))
				firstLine = firstLine.PreviousLine;

			// Find the last line of logical lines
			IEditorViewLine lastLine = view.GetViewLine(view.Selection.LastPosition);
			// Walks forward to the view line ending in a hard line break, which ends the logical
			// line.
			while ((lastLine != null) && (!lastLine.HasHardLineBreak))
				lastLine = lastLine.NextLine;

			if ((firstLine == null) || (lastLine == null))
				return;

			if ((firstLine.StartOffset < lastLine.StartOffset) && (view.Selection.LastPosition.Character == 0)) {
				lastLine = lastLine.PreviousLine;
				if (lastLine == null)
					return;
			}

			IEditorViewLine lineAfter = lastLine.NextLine;
			if ((lineAfter == null) || (lineAfter.IsVirtualLine) || (lastLine.StartOffset == lineAfter.StartOffset))
				return;

			ITextSnapshotLine textLineAfter = view.CurrentSnapshot.Lines[lineAfter.StartPosition.Line];
			ITextSnapshotLine textLineAfterLast = view.CurrentSnapshot.Lines[lineAfter.EndPosition.Line];
			ITextSnapshot originalSnapshot = view.CurrentSnapshot;
			try {
				view.SyntaxEditor.SuspendEditorViewSelectionEvents();

				IEditorViewSelectionState originalSelectionState = view.Selection.CaptureState(TextRangeTrackingModes.None);

				EditorViewTextChangeOptions textChangeOptions = new EditorViewTextChangeOptions(view) { CheckReadOnly = true, RetainSelection = true };
				ITextChange textChange = originalSnapshot.CreateTextChange(TextChangeTypes.MoveSelectedLinesDown, textChangeOptions);

				if (textLineAfterLast.IsLastLine) {
					// The document's last line has no terminator, so the deleted range is widened
					// back one character to take the preceding line break; for the lines A and B
					// with A selected, the line break plus B is deleted and B plus a line break is
					// inserted at offset 0, leaving B above A.
					string moveOffset = originalSnapshot.GetSubstring(new TextRange(textLineAfter.StartOffset, textLineAfterLast.EndOffset), LineTerminator.None) + '\n';
					TextRange deleteRange = new TextRange(textLineAfter.StartOffset, textLineAfterLast.EndOffsetIncludingLineTerminator);
					deleteRange = new TextRange(deleteRange.StartOffset - 1, deleteRange.EndOffset);
					textChange.DeleteText(deleteRange);
					textChange.InsertText(firstLine.StartOffset, moveOffset);
				}
				else {
					string moveOffset = originalSnapshot.GetSubstring(new TextRange(textLineAfter.StartOffset, textLineAfterLast.EndOffset), LineTerminator.None) + '\n';
					textChange.DeleteText(new TextRange(textLineAfter.StartOffset, textLineAfterLast.EndOffsetIncludingLineTerminator));
					textChange.InsertText(firstLine.StartOffset, moveOffset);
				}

				if (textChange.Apply()) {
					originalSelectionState.Restore();
					view.SyntaxEditor.Document.UndoHistory.ApplySelectionPositionRange(view.Selection.PositionRange);
				}
			}
			finally {
				view.SyntaxEditor.ResumeEditorViewSelectionEvents();
			}
		}
	}
}
