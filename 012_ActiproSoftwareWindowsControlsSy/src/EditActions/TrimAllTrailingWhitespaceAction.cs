/*
 * Edit action that removes trailing whitespace from every line by handing the whole current
 * snapshot range to TrimTrailingWhitespaceAction.TrimTrailingWhitespace, with options that check
 * read-only state and retain the selection.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "Whitespace")]
	public class TrimAllTrailingWhitespaceAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			return !view.SyntaxEditor.Document.IsReadOnly;
		}

		/// <inheritdoc/>
		public override void Execute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			// An empty snapshot is skipped, so no text change is attempted.
			if (view.CurrentSnapshot.Length > 0) {
				try {
					// Selection events stay suspended during the trim and are resumed in the
					// finally block even if the trim throws.
					view.SyntaxEditor.SuspendEditorViewSelectionEvents();
					TrimTrailingWhitespaceAction.TrimTrailingWhitespace(view.CurrentSnapshot, new TextRange[1] {view.CurrentSnapshot.TextRange}, new EditorViewTextChangeOptions(view) { CheckReadOnly = true, RetainSelection = true });
				}
				finally {
					view.SyntaxEditor.ResumeEditorViewSelectionEvents();
				}
			}
		}
	}
}
