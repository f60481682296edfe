#define CODE_ANALYSIS

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using Implementation;
	using Text;

	/// <summary>
	/// Deletes unwanted horizontal whitespace from the current selection or insertion point.
	/// If the area of whitespace contains multiple spaces, only one space is left.
	/// If a second invocation of the action occurs on a single space, that space is also deleted.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "Whitespace")]
	public class DeleteHorizontalWhitespaceAction : EditActionBase {

		/// <summary>
		/// Removes every whitespace character in the range except line feeds, so the line structure
		/// is kept. This includes a carriage return before a line feed.
		/// </summary>
		private static void DeleteAllWhitespace(ITextBufferReader reader, TextRange textRange, ITextChange textChange) {
			// Normalize the text range
			textRange.Normalize();

			reader.Offset = textRange.StartOffset;
			while (reader.Offset < textRange.EndOffset) {
				// Read moves the reader past the character, so the character just read sits at
				// Offset - 1.
				Char character = reader.Read();
				if ((character != '\n') && Char.IsWhiteSpace(character))
					textChange.DeleteText(reader.Offset - 1, 1);
			}
		}

		/// <summary>
		/// The first pass only decides the mode. If any range contains two whitespace characters in
		/// a row, every range is reduced; otherwise every range has all its whitespace removed. A
		/// second call therefore clears what the first call left.
		/// </summary>
		private static Boolean DeleteHorizontalWhitespace(ITextSnapshot snapshot, TextRange[] textRanges, ITextChangeOptions options) {
			// Deletion offsets come from the original snapshot. SequentialOnly lets the change
			// shift them by earlier deletions.
			options.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;
			ITextChange textChange = snapshot.CreateTextChange(TextChangeTypes.Delete, options);
			ITextBufferReader reader = snapshot.GetReader(0).BufferReader;

			// Determine if any of the text ranges have sequential whitespace occurrences
			Boolean hasSequentialWhitespace = false;
			foreach (TextRange textRange in textRanges) {
				hasSequentialWhitespace = HasSequentialWhitespace(reader, textRange);
				if (hasSequentialWhitespace)
					break;
			}

			if (hasSequentialWhitespace) {
				// Reduce whitespace occurrences by one
				foreach (TextRange textRange in textRanges)
					ReduceWhitespace(reader, textRange, textChange);
			}
			else {
				// If no sequential whitespace occurrences, delete all whitespace areas
				foreach (TextRange textRange in textRanges)
					DeleteAllWhitespace(reader, textRange, textChange);
			}

			return textChange.Apply();
		}

		/// <summary>
		/// A line feed breaks a run, so whitespace at the end of one line and whitespace at the
		/// start of the next never count as consecutive.
		/// </summary>
		private static Boolean HasSequentialWhitespace(ITextBufferReader reader, TextRange textRange) {
			// Normalize the text range
			textRange.Normalize();

			reader.Offset = textRange.StartOffset;
			Boolean hitsWhitespace = false;
			while (reader.Offset < textRange.EndOffset) {
				Char character = reader.Read();
				if (character == '\n')
					hitsWhitespace = false;
				else if (Char.IsWhiteSpace(character)) {
					if (hitsWhitespace)
						return true;
					else
						hitsWhitespace = true;
				}
				else
					hitsWhitespace = false;
			}

			return false;
		}

		/// <summary>
		/// Each run of whitespace is dropped if it starts a line or ends just before a line feed.
		/// An inner run of two or more is replaced with a single space.
		/// </summary>
		private static void ReduceWhitespace(ITextBufferReader reader, TextRange textRange, ITextChange textChange) {
			// Normalize the text range
			textRange.Normalize();

			reader.Offset = textRange.StartOffset;
			Boolean hitsWhitespace = false;
			// Marks where a whitespace run may begin. It moves to just past each non-whitespace
			// character.
			Int32 whitespaceStartOffset = reader.Offset;
			Boolean atStart = true;
			while (reader.Offset < textRange.EndOffset) {
				Char character = reader.Read();
				if ((character != '\n') && Char.IsWhiteSpace(character))
					hitsWhitespace = true;
				else {
					if (hitsWhitespace) {
						if ((atStart) || (character == '\n'))
							// Always remove whitespace at the start of the line or before an end of line
							textChange.DeleteText(whitespaceStartOffset, (reader.Offset - 1) - whitespaceStartOffset);
						else if (reader.Offset - whitespaceStartOffset > 2)
							textChange.ReplaceText(whitespaceStartOffset, (reader.Offset - 1) - whitespaceStartOffset, " ");
					}
					// Whitespace is treated as leading only right after a line feed, or at the
					// start of the range.
					atStart = (character == '\n');
					hitsWhitespace = false;
					whitespaceStartOffset = reader.Offset;
				}
			}
			
			// Whitespace that runs to the end of the range is dropped entirely, like trailing
			// whitespace.
			if ((hitsWhitespace) && (whitespaceStartOffset < reader.Offset)) {
				textChange.DeleteText(whitespaceStartOffset, reader.Offset - whitespaceStartOffset);
			}
		}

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

			if (view.Selection.Length > 0) {
				try {
					// Suspend events to prevent the Selection property from invoking a redraw
					view.SyntaxEditor.SuspendEditorViewSelectionEvents();

					// Capture the current selection state
					IEditorViewSelectionState viewSelectionState = view.Selection.CaptureState();

					// Delete horizontal whitespace
					if (DeleteHorizontalWhitespace(view.CurrentSnapshot, view.Selection.GetTextRanges(), new EditorViewTextChangeOptions(view) {
						CheckReadOnly = true
					})) {
						// Restore the selection
						viewSelectionState.Restore();
					}
				}
				finally {
					// Resume suspended events
					view.SyntaxEditor.ResumeEditorViewSelectionEvents();
				}
			}
			else {
				// With no selection, the whitespace run around the caret is found without crossing
				// the line boundaries on either side.
				Int32 startOffset = view.Selection.EndOffset;
				Int32 endOffset = startOffset;

				// Locate the start of the consecutive horizontal whitespace preceding the selection
				ITextSnapshotReader reader = view.CurrentSnapshot.GetReader(startOffset);
				while (reader.IsAtSnapshotLineStart == false) {
					// Char.IsWhiteSpace also matches tabs and other whitespace, not only spaces.
					if (Char.IsWhiteSpace(reader.PeekCharacterReverse())) {
						reader.ReadCharacterReverse();
						startOffset = reader.Offset;
					}
					else
						break;
				}
				Boolean atLineStart = reader.IsAtSnapshotLineStart;

				// Locate the end of the consecutive horizontal whitespace following the selection
				reader.Offset = endOffset;
				while (reader.IsAtSnapshotLineEnd == false) {
					if (Char.IsWhiteSpace(reader.PeekCharacter())) {
						reader.ReadCharacter();
						endOffset = reader.Offset;
					}
					else
						break;
				}
				Boolean atLineEnd = reader.IsAtSnapshotLineEnd;

				if (startOffset < endOffset) {
					// If the run touches the start or end of the line, it is removed completely
					// and no single space is kept.
					if ((atLineStart) || (atLineEnd)) {
						// Since there is whitespace at the beginning or end of the line, compress now to zero whitespace characters
						TextRange normalTextRange = new TextRange(startOffset, endOffset);
						view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Delete, normalTextRange.FirstOffset, normalTextRange.AbsoluteLength, new EditorViewTextChangeOptions(view) {
							CheckReadOnly = true
						});
					}
					else if (endOffset - startOffset > 1) {
						// Reduce the range by one to leave the preserved whitespace character
						TextRange normalTextRange = new TextRange(startOffset + 1, endOffset);
						view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Delete, normalTextRange.FirstOffset, normalTextRange.AbsoluteLength, new EditorViewTextChangeOptions(view) {
							CheckReadOnly = true
						});
					}
				}
			}
		}
	}
}
