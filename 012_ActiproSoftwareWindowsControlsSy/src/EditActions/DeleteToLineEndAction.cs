namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using Implementation;
	using Text;

	/// <summary>
	/// Deletes from the current selection or insertion point to the end of the current line.
	/// </summary>
	public class DeleteToLineEndAction : EditActionBase {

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

			// Unites the selection with the current view line's end, so the deletion runs from the
			// near end of the selection to the line end.
			TextRange textRange = TextRange.Union(view.Selection.TextRange, new TextRange(view.CurrentViewLine.EndOffset));
			textRange.Normalize();

			// No selection
			if (textRange.IsZeroLength)
				return;

			view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Delete, textRange.StartOffset, textRange.Length, new EditorViewTextChangeOptions(view) {
				CheckReadOnly = true
			});
		}
	}
}
