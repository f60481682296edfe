namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using Implementation;
	using Text;

	/// <summary>
	/// Duplicates the current editing line(s) below the current line.
	/// </summary>
	public class DuplicateLineAction : EditActionBase {

		/// <summary>
		/// Determines whether the action can execute in the specified context.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> being operated against.</param>
		/// <returns>
		/// <b>True</b> if the action can execute against the context; otherwise, <b>false</b>.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="view"/> is a <see langword="null"/> reference (<b>Nothing</b> in Visual Basic).</exception>
		/// <remarks>This is implemented to return <b>false</b> for read-only documents.</remarks>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");
			else
				return (view.SyntaxEditor.Document.IsReadOnly == false);
		}

		/// <summary>
		/// Executes the action in the specified context.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> being operated against.</param>
		/// <exception cref="ArgumentNullException"><paramref name="view"/> is a <see langword="null"/> reference (<b>Nothing</b> in Visual Basic).</exception>
		public override void Execute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			try {
				// Suspend events to prevent the Selection property from invoking a redraw
				view.SyntaxEditor.SuspendEditorViewSelectionEvents();

				// Normalize
				view.Selection.StartPosition = view.Selection.EndPosition;
				// The selection has just been collapsed, so this is the caret position, and the
				// line below is the caret's line.
				TextPosition position = view.Selection.EndPosition;
				// Records the caret's end offset in the current snapshot, so it can be mapped
				// through the insertion afterwards.
				TextSnapshotOffset endSnapshotOffset = view.Selection.EndSnapshotOffset;

				// Update selection
				ITextSnapshotLine currentSnapshotLine = view.CurrentSnapshot.Lines[position.Line];
				// Extends the selection to the start of the line. Replacing it with the line text
				// plus a line break then leaves the original text in place and puts a copy above
				// it.
				view.Selection.StartOffset = currentSnapshotLine.StartOffset;

				// Replace text
				if (view.ReplaceSelectedText(TextChangeTypes.DuplicateLine, currentSnapshotLine.Text + "\r\n", new EditorViewTextChangeOptions(view) {
					CheckReadOnly = true
				})) {
					// Update selection
					view.Selection.StartOffset = (Int32)endSnapshotOffset.TranslateTo(view.CurrentSnapshot, TextOffsetTrackingMode.Positive);

					// Create an undo entry
					view.SyntaxEditor.Document.UndoHistory.ApplySelectionPositionRange(view.Selection.PositionRange);
				}
			}
			finally {
				// Resume suspended events
				view.SyntaxEditor.ResumeEditorViewSelectionEvents();
			}
		}
	}
}
