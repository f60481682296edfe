namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using Implementation;
	using Text;

	/// <summary>
	/// Deletes all blank lines in the current selection, or the blank lines adjacent to the insertion point.
	/// </summary>
	public class DeleteBlankLinesAction : EditActionBase {

		/// <summary>
		/// A line counts as blank when every character before its line feed is whitespace. The
		/// whole line, terminator included, is removed.
		/// </summary>
		private static Boolean DeleteBlankLines(ITextSnapshot snapshot, TextRange textRange, ITextChangeOptions options) {
			options.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;
			ITextChange textChange = snapshot.CreateTextChange(TextChangeTypes.Delete, options);
			ITextBufferReader reader = snapshot.GetReader(textRange.StartOffset).BufferReader;

			while (reader.Offset < textRange.EndOffset) {
				// A line that starts with a non-whitespace character is skipped at once. Only
				// lines that start with whitespace, including an empty line's line feed, are
				// scanned.
				if (Char.IsWhiteSpace(reader.Peek())) {
					// Found a possibly blank line
					Int32 lineStartOffset = reader.Offset;
					Boolean isBlankLine = true;

					// Read through entire line
					while (reader.Offset < textRange.EndOffset) {
						Char character = reader.Read();
						if (character == '\n')
							break;
						// A carriage return counts as whitespace, so a CRLF-only line still counts
						// as blank.
						isBlankLine &= Char.IsWhiteSpace(character);
					}

					// Delete if a blank line
					if (isBlankLine == true)
						textChange.ReplaceText(lineStartOffset, reader.Offset - lineStartOffset, null);
				}
				else
					reader.ReadThrough('\n', textRange.EndOffset);
			}

			return textChange.Apply();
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

			TextPositionRange normalTextPositionRange = view.Selection.PositionRange.NormalizedTextPositionRange;

			// Check for zero-length normalized selection range, where we'll extend it to cover intermediate blank lines
			if (normalTextPositionRange.IsZeroLength) {
				IEditorViewLine currentViewLine = view.GetViewLine(normalTextPositionRange.StartPosition);
				if (currentViewLine == null)
					return;

				// If the selection is on a non-blank line, then extend the selection to the start of preceding blank lines
				if (currentViewLine.FirstNonWhitespaceCharacterIndex < currentViewLine.CharacterCount) {
					// Check preceding line to see if it is blank, and if so move up to that line to start
					currentViewLine = currentViewLine.PreviousLine;
					// From a non-blank line, the blank lines directly above are collected. If the
					// line above is not blank, nothing is deleted.
					if ((currentViewLine != null) && (currentViewLine.FirstNonWhitespaceCharacterIndex == currentViewLine.CharacterCount)) {
						normalTextPositionRange = currentViewLine.PositionRange;
						while (currentViewLine != null) {
							if (currentViewLine.FirstNonWhitespaceCharacterIndex < currentViewLine.CharacterCount) {
								break;
							}
							else
								normalTextPositionRange = new TextPositionRange(currentViewLine.StartPosition, normalTextPositionRange.EndPosition);
							currentViewLine = currentViewLine.PreviousLine;
						}
					}
					else
						// Didn't hit another blank line, so return
						return;
				}
				else {
					// Otherwise, extend the selection to the end of subsequent blank lines
					normalTextPositionRange = currentViewLine.PositionRange;
					currentViewLine = currentViewLine.NextLine;
					// Stops before the last line and before virtual lines, so the trailing blank
					// lines at the end of the document are not removed by this walk.
					while ((currentViewLine != null) && (currentViewLine.IsLastLine == false) && (currentViewLine.IsVirtualLine == false)) {
						if (currentViewLine.FirstNonWhitespaceCharacterIndex < currentViewLine.CharacterCount) {
							break;
						}
						else
							normalTextPositionRange = new TextPositionRange(normalTextPositionRange.StartPosition, currentViewLine.EndPosition);
						currentViewLine = currentViewLine.NextLine;
					}
				}
			}

			// Build a text range of the normalized selection range
			TextRange blockTextRange = new TextRange(view.GetViewLine(normalTextPositionRange.StartPosition).StartOffset, view.GetViewLine(normalTextPositionRange.EndPosition).EndOffsetIncludingLineTerminator);
			if (blockTextRange.IsZeroLength)
				return;

			DeleteBlankLines(view.CurrentSnapshot, blockTextRange, new EditorViewTextChangeOptions(view) {
				CheckReadOnly = true
			});
		}
	}
}
