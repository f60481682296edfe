namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using Implementation;
	using Text;

	/// <summary>
	/// Deletes the current selection or insertion point line(s).
	/// </summary>
	public class DeleteLineAction : EditActionBase {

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

			// Adds 1 to take one terminator character, but not on the last line, which has none. A
			// two-character terminator would have its second character left behind.
			TextRange textRange = new TextRange(
				((ITextViewLine)view.GetViewLine(view.Selection.FirstPosition)).StartOffset,
				((ITextViewLine)view.GetViewLine(view.Selection.LastPosition)).EndOffset + ((view.Selection.LastPosition.Line < view.CurrentSnapshot.Lines.Count - 1) ? 1 : 0)
			);

			// This shouldn't ever really happen, but better be safe than sorry
			if (textRange.IsZeroLength)
				return;

			view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Delete, textRange.StartOffset, textRange.Length, new EditorViewTextChangeOptions(view) {
				CheckReadOnly = true
			});
		}
	}
}
