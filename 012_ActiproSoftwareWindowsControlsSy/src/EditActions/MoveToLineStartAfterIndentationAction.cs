namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using Implementation;

	/// <summary>
	/// Moves the selection or insertion point to the start of the indenting characters on the current line.
	/// </summary>
	public class MoveToLineStartAfterIndentationAction : EditActionBase {

		/// <summary>
		/// Executes the action in the specified context.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> being operated against.</param>
		/// <exception cref="ArgumentNullException"><paramref name="view"/> is a <see langword="null"/> reference (<b>Nothing</b> in Visual Basic).</exception>
		public override void Execute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

            // Uses the caret's own view line. The caret goes to the first non-whitespace
            // character, or to the start of the line if the line is virtual.
            IEditorViewLine viewLine = view.GetViewLine(view.Selection.EndPosition);
            if (viewLine.IsVirtualLine) {
                view.Selection.StartPosition = viewLine.StartPosition;
            }
            else
                view.Selection.StartOffset = viewLine.FirstNonWhitespaceOffset;
        }
    }
}
