/*
 * Handles the Tab key. A selection within one line that is not a block selection is replaced with
 * indentation text, or focus moves to the next element. Multi-line and block selections go to
 * IndentAction's line indenting, as does a non-empty selection that starts at column 0 and ends at
 * the document end.
 */
using System;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents an action to indent the selected text by one level.
	/// </summary>
	public class InsertTabStopOrIndentAction : IndentAction {
		
		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		public override void Execute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Handle single line insertion
			bool isBeginningOfLine = ((view.Selection.PositionRange.Lines != 1)
				|| ((view.Selection.LastOffset == view.CurrentSnapshot.Length)
					&& ((view.Selection.FirstPosition.Character == 0) && (!view.Selection.IsZeroLength)))
				);
			// Block selections fall through to the base indent even when they span one line.
			if (!isBeginningOfLine && view.Selection.Mode != SelectionModes.Block) {
				// When the editor does not accept tabs, Tab navigates focus forward instead of
				// editing the text.
				if (view.SyntaxEditor.AcceptsTab) {
					// The indentation text is requested for the selection's first offset, not the
					// caret's end.
					string tabStopOrIndentText = IndentAction.GetIndentationString(view, view.Selection.FirstOffset);
					view.ReplaceSelectedText(TextChangeTypes.Typing, tabStopOrIndentText, 
						new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
				}
				else
					view.VisualElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

				// Returning here keeps the base indent from also running.
				return;
			}

			// Defer to base
			base.Execute(view);
		}
	}
}
