namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using Implementation;
	using Text;
	using Text.Implementation;
	using Text.Utility;

	/// <summary>
	/// Deletes from the current selection or insertion point to the start of the next word.
	/// </summary>
	public class DeleteToNextWordAction : EditActionBase {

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

			TextRange selectionTextRange = view.Selection.TextRange;
			TextRange normalTextRange = selectionTextRange.NormalizedTextRange;

			// With a non-empty normalized range, the selection is deleted, not the text up to the
			// next word. In block mode, each row's deletion is widened by the delegate.
			if (normalTextRange.Length != 0) {
				var options = new EditorViewTextChangeOptions(view) {
					CheckReadOnly = true
				};
				options.BlockEditRangeAdjustFunc = delegate(IEditorViewLine viewLine, Range characterRange) {
                    // Only rows whose range ends on a real character are widened. Rows that end in
                    // virtual space past the line end are deleted as they are.
                    if ((viewLine != null) && (!viewLine.IsVirtualCharacter(characterRange.Max, true))) {
                        // Adjust the character index based on the word break
                        Int32 characterOffset = viewLine.CharacterIndexToOffset(characterRange.Max);
                        IWordBreakFinder wordBreakFinder = view.SyntaxEditor.Document.Language.GetWordBreakFinder();
                        // The language may offer no word break finder, so the default one is used.
                        if (wordBreakFinder == null)
                            wordBreakFinder = new DefaultWordBreakFinder();
                        Int32 offset = wordBreakFinder.FindNextWordStart(new TextSnapshotOffset(view.CurrentSnapshot, characterOffset));
                        characterRange = new Range(characterRange.Min, viewLine.OffsetToCharacterIndex(offset));
                    }
					return characterRange;
				};

				// Block selected so delete it
				view.DeleteSelectedText(TextChangeTypes.Delete, options);
				return;
			}
			else if (view.Selection.IsZeroLength == false) {
				// Backwards selection so reset so it's no longer backwards
				view.Selection.StartPosition = view.Selection.FirstPosition;
				// The normalized range is empty but the selection is not. Only the selection is
				// reset, and no text is deleted.
				return;
			}

			// Prevent deletion at end of file
			if (normalTextRange.EndOffset >= view.CurrentSnapshot.Length)
				return;

			// If the caret sits in virtual space, this string fills the gap with real characters
			// in the same replace, so the caret column is kept.
			String virtualCharacterFillString = view.GetVirtualCharacterFillString(view.Selection.EndPosition, true);
			Int32 nextWordStartOffset = view.FindNextWordStart();
			Int32 endOffset = Helper.GetVisibleOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, nextWordStartOffset), true);
			// When the next word start maps back to the caret or before it, the other rounding
			// direction is tried. The Max keeps the range from ever being negative.
			if (endOffset <= normalTextRange.EndOffset) {
				// Ensure that at least one visible character is deleted per occurrence
				endOffset = Math.Max(normalTextRange.EndOffset, Helper.GetVisibleOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, nextWordStartOffset), false));
			}

			// Deletes from the caret to the word start, inserting the virtual fill in the same
			// change, which keeps it a single undo step.
			view.SyntaxEditor.Document.ReplaceText(TextChangeTypes.Delete, normalTextRange.EndOffset, endOffset - normalTextRange.EndOffset, virtualCharacterFillString, new EditorViewTextChangeOptions(view) {
				CheckReadOnly = true
			});
		}
	}
}
