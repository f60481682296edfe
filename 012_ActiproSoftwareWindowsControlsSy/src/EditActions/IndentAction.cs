namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	using System;
	using Implementation;
	using Text;

	/// <summary>
	/// Indents the current line or selected lines using the indentation size (the <see cref="ITextDocument.IndentSize"/> property) and 
	/// indentation type (the <see cref="ITextDocument.AutoConvertTabsToSpaces"/> and <see cref="ITextDocument.TabSize"/> properties).
	/// </summary>
	public class IndentAction : EditActionBase {
		
		/// <summary>
		/// Returns a string of indentation characters to use in a specified view at the specified location.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		/// <param name="offset">The indentation location to calculate.  If this value is -1, then the end offset of the primary selection will be used.</param>
		/// <returns>The indentation string.</returns>
		internal static string GetIndentationString(IEditorView view, int offset) {
			// Without a view, or when tabs are kept, a single tab character is the whole indent,
			// whatever the offset.
			if ((view == null) || (view.SyntaxEditor.Document.AutoConvertTabsToSpaces == false))
				return "\t";

			// An offset of -1 asks for a full tab width of spaces, with no column alignment.
			if (offset == -1)
				return new string(' ', view.SyntaxEditor.Document.TabSize);
			else {
				TextPosition position = view.OffsetToPosition(offset);
				// Pads only up to the next tab stop. With TabSize 4 and the caret at column 6, 6 %
				// 4 = 2, so 4 - 2 = 2 spaces are inserted, which brings the text to column 8.
				return new string(' ', view.SyntaxEditor.Document.TabSize - (view.GetCharacterColumn(position) % view.SyntaxEditor.Document.TabSize));
			}
		}

		/// <summary>
		/// Indents the specified ranges using the indentation settings in the document.
		/// </summary>
		/// <param name="snapshot">The <see cref="ITextSnapshot"/> to operate against.</param>
		/// <param name="textRanges">An array of <see cref="TextRange"/> instances.</param>
		/// <param name="options">An <see cref="ITextChangeOptions"/> instance.</param>
		/// <param name="indentationString">The string to indent with.</param>
		private static Boolean Indent(ITextSnapshot snapshot, TextRange[] textRanges, ITextChangeOptions options, String indentationString) {
			// Every insertion offset below is read from the original snapshot. SequentialOnly lets
			// the change shift each later offset by the text inserted before it.
			options.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;
			ITextChange textChange = snapshot.CreateTextChange(TextChangeTypes.Indent, options);

			// A single reader serves every range; its offset is reset at the start of each range.
			ITextBufferReader reader = snapshot.GetReader(0).BufferReader;
			foreach (TextRange textRange in textRanges) {
				// Skip blank lines
				reader.Offset = textRange.StartOffset;
				while (reader.Offset < textRange.EndOffset) {
					// A line whose first character is the line feed is empty and gets no
					// indentation. A line holding only spaces still gets indented.
					if (reader.Peek() != '\n')
						textChange.InsertText(reader.Offset, indentationString);
					// Moves to the start of the next line, stopping at the end of the range so the
					// loop always ends.
					reader.ReadThrough('\n', textRange.EndOffset);
				}
			}
			// Returns false when nothing was applied. The caller then leaves the selection and
			// undo history alone.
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

			// Store first and last position of selection
			TextPosition firstSelectionPosition = view.Selection.FirstPosition;
			TextPosition lastSelectionPosition = view.Selection.LastPosition;

			// Handle block selections
			if (view.Selection.Mode == SelectionModes.Block) {
				// Block mode yields one range per line. If there are no ranges, nothing changes
				// and events are never suspended.
				TextRange[] textRanges = view.Selection.GetTextRanges();
				if (textRanges.Length > 0) {
					try {
						// Suspend events to prevent the Selection property from invoking a redraw
						view.SyntaxEditor.SuspendEditorViewSelectionEvents();

						// Capture the current selection state
						IEditorViewSelectionState viewSelectionState = view.Selection.CaptureState(TextRangeTrackingModes.ExpandLastEdge);

						// Create a text change (reverse order to preserve offsets for preceding text ranges)
						ITextChange textChange = view.CurrentSnapshot.CreateTextChange(TextChangeTypes.TrimTrailingWhitespace, new EditorViewTextChangeOptions(view) {
							CheckReadOnly = true
						});
						// Works from the last range back, so the text inserted on later lines does
						// not move the offsets of earlier ones.
						for (Int32 index = textRanges.Length - 1; index >= 0; index--) {
							Int32 offset = textRanges[index].StartOffset;
							// Each line computes its own padding from the column where it starts,
							// so every row in the block lands on the same tab stop.
							String indentationString = GetIndentationString(view, offset);
							textChange.InsertText(offset, indentationString);
						}
						textChange.Apply();

						// Restore the selection
						viewSelectionState.Restore();

						// Create an undo entry
						view.SyntaxEditor.Document.UndoHistory.ApplySelectionPositionRange(view.Selection.PositionRange);
					}
					finally {
						// Resume suspended events
						view.SyntaxEditor.ResumeEditorViewSelectionEvents();
					}
				}
			}
			else {
				// Don't consider last character on a non-blank last line
				if ((firstSelectionPosition.Line < lastSelectionPosition.Line) && (lastSelectionPosition.Character == 0))
					lastSelectionPosition = new TextPosition(lastSelectionPosition.Line - 1, 0);

				// Build full lines range
				TextRange lineRange = new TextRange(view.GetViewLine(firstSelectionPosition).StartOffset, view.GetViewLine(lastSelectionPosition).EndOffset);

				try {
					// Suspend events to prevent the Selection property from invoking a redraw
					view.SyntaxEditor.SuspendEditorViewSelectionEvents();

					// Capture the current selection state
					IEditorViewSelectionState viewSelectionState = view.Selection.CaptureState();

					// Indent
					String indentationString = GetIndentationString(view, -1);
					// The whole-line range may cover several lines. Indent adds one indentation
					// string per non-empty line.
					if (Indent(view.CurrentSnapshot, new TextRange[] { lineRange }, new EditorViewTextChangeOptions(view) {
						CheckReadOnly = true
					}, indentationString)) {
						// Restore the selection
						viewSelectionState.Restore();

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
}
