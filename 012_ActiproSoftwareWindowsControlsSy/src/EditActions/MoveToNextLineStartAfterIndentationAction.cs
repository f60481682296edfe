namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using Implementation;

	/// <summary>
	/// Moves the selection or insertion point to the start of the indenting characters on the next line.
	/// </summary>
	public class MoveToNextLineStartAfterIndentationAction : EditActionBase {

		/// <summary>
		/// Executes the action in the specified context.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> being operated against.</param>
		/// <exception cref="ArgumentNullException"><paramref name="view"/> is a <see langword="null"/> reference (<b>Nothing</b> in Visual Basic).</exception>
		public override void Execute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			// Moves one line down from the caret. The false flags are passed through unchanged.
			IEditorViewLine viewLine = view.GetViewLine(view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, 1, false, false));
            // A virtual line has no real text, so the caret goes to the line's start position, not
            // to an offset.
            if (viewLine.IsVirtualLine) {
                view.Selection.StartPosition = viewLine.StartPosition;
            }
            else
                view.Selection.StartOffset = viewLine.FirstNonWhitespaceOffset;
        }
    }
}
