using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents an outdent edit action.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId="Outdent")]
	public class RemoveTabStopOrOutdentAction : OutdentAction {
		
		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		public override void Execute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Handle single line indenting
			if (view.Selection.PositionRange.Lines == 1) {
				// For a single line with AcceptsTab off, the action moves keyboard focus to the
				// previous element instead of editing.
				if (view.SyntaxEditor.AcceptsTab) {
					// Not currently possible when on a virtual line
					if (view.IsVirtualCharacter(view.Selection.FirstPosition, false))
						return;

					int tabSize = view.SyntaxEditor.Document.TabSize;
					int startOffset = view.Selection.FirstOffset;
					int beginOffset = startOffset;
					ITextSnapshotReader reader = view.CurrentSnapshot.GetReader(startOffset);

					// First handle case when tabs or spaces precede insertion point
					while (!reader.IsAtSnapshotLineStart) {
						char ch = reader.ReadCharacterReverse();
						if ((ch != '\t') && (ch != ' '))
							break;

						// Each whitespace character is consumed backward, stopping on a tab-stop
						// column so at most one stop is removed. With tab size 4 and the caret at
						// column 6 after spaces, columns 5 and 4 are taken.
						beginOffset = reader.Offset;
						if (view.GetCharacterColumn(reader.Offset) % tabSize == 0)
							break;
					}

					// Next handle case when we are right before a tab or have tabStop spaces before us
					if (beginOffset == startOffset) {
						// Nothing removable before the caret, so scan forward for a single tab or
						// up to tabSize spaces. With tab size 4 and six spaces ahead, four are
						// removed.
						reader.Offset = beginOffset;
						while (!reader.IsAtSnapshotLineEnd) {
							char ch = reader.ReadCharacter();
							if (ch == '\t') {
								startOffset = reader.Offset;
								break;
							}
							else if (ch == ' ') {
								startOffset = reader.Offset;
								if (startOffset - beginOffset >= tabSize)
									break;
							}
							else
								break;
						}
					}

					// Remove the leading tab character or tabStop spaces
					if (beginOffset < startOffset) {
						// Only runs when whitespace was found; an empty range leaves the document
						// untouched.
						ITextChange textChange = reader.Snapshot.CreateTextChange(TextChangeTypes.Outdent, 
							new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
						textChange.DeleteText(new TextRange(beginOffset, startOffset));
						textChange.Apply();
					}
				}
				else
					view.VisualElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));

				// Multi-line selections fall through to the base outdent instead.
				return;
			}

			// Defer to base
			base.Execute(view);
		}
	}
}
