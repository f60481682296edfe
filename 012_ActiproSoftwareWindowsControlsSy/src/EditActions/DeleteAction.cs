namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using ActiproSoftware.Compatibility;
	using Implementation;
	using Text;

	/// <summary>
	/// Deletes the selected characters, or deletes the character to the right of the insertion point.
	/// </summary>
	public class DeleteAction : EditActionBase {

		/// <summary>
		/// Determines whether the action can execute in the specified context.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> being operated against.</param>
		/// <returns>
		/// <b>True</b> if the action can execute against the context; otherwise, <b>false</b>.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="view"/> is a <see langword="null"/> reference (<b>Nothing</b> in Visual Basic).</exception>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			TextRange viewTextRange = view.Selection.TextRange;
			TextRange normalTextRange = viewTextRange.NormalizedTextRange;
			// A non-empty selection can always be deleted. The end-of-file check below applies
			// only to a plain caret.
			if (normalTextRange.Length != 0)
				// Deleting a selection is allowed so long as the document is not read-only
				return (view.SyntaxEditor.Document.IsReadOnly == false);
			else if (view.Selection.IsZeroLength == false)
				// If there is a non-zero length result from the TextRange being backwards, but the NormalizedTextRange is zero length, then we can execute
				return true;

			// Prevent deletion at end of file
			if (normalTextRange.EndOffset >= view.CurrentSnapshot.Length)
				return false;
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

			TextRange viewTextRange = view.Selection.TextRange;
			TextRange normalTextRange = viewTextRange.NormalizedTextRange;
			if (normalTextRange.Length != 0) {
				var options = new EditorViewTextChangeOptions(view) {
					CheckReadOnly = true
				};
				options.BlockEditRangeAdjustFunc = delegate(IEditorViewLine viewLine, Range characterRange) {
					// In block mode, a zero-width row is widened to one character, so each row
					// deletes the character to its right.
					if (characterRange.Length == 0)
						characterRange = new Range(characterRange.Min, characterRange.Max + 1);
					return characterRange;
				};

				// Block selected so delete it
				view.DeleteSelectedText(TextChangeTypes.Delete, options);
				return;
			}
			else if (view.Selection.IsZeroLength == false) {
				// Backwards selection so reset so it's no longer backwards
				view.Selection.StartPosition = view.Selection.FirstPosition;
				return;
			}

			// Prevent deletion at end of file
			if (normalTextRange.EndOffset >= view.CurrentSnapshot.Length)
				return;

			String virtualCharacterFillString = view.GetVirtualCharacterFillString(view.Selection.EndPosition, true);
			Int32 undoLength = 1;
			// With no virtual fill, the delete covers up to the next visible offset, and always at
			// least one character.
			if (String.IsNullOrEmpty(virtualCharacterFillString))
				undoLength = Math.Max(1, Helper.GetVisibleOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, normalTextRange.EndOffset), false) - normalTextRange.EndOffset);

			// If the deleted span would end in the middle of a surrogate pair, one more char is
			// taken, so the pair is never split.
			if ((normalTextRange.EndOffset + undoLength < view.CurrentSnapshot.Length) && CompatibilityHelper.IsLowSurrogate(view.CurrentSnapshot[normalTextRange.EndOffset + undoLength]))
				undoLength++;
			view.SyntaxEditor.Document.ReplaceText(TextChangeTypes.Delete, normalTextRange.EndOffset, undoLength, virtualCharacterFillString, new EditorViewTextChangeOptions(view) {
				CheckReadOnly = true
			});
		}
	}
}
