/*
 * Edit action that runs the language's text formatter over the whole current snapshot and then
 * puts the selection back. Selection events are suspended during the work and resumed in a finally
 * block, and the restored selection range is written to the undo history.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class FormatDocumentAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			IEditorDocument document = view.SyntaxEditor.Document;
			// A read-only document, or one whose language has no text formatter, cannot be
			// formatted.
			if ((document == null) || document.IsReadOnly)
				return false;

			return ((document.Language != null) && (document.Language.GetTextFormatter() != null));
		}

		/// <inheritdoc/>
		public override void Execute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			ICodeDocument document = view.SyntaxEditor.Document;
			if ((document != null) && (document.Language != null)) {
				ITextFormatter textFormatter = document.Language.GetTextFormatter();
				if (textFormatter != null) {
					try {
						view.SyntaxEditor.SuspendEditorViewSelectionEvents();
						// State is captured before formatting so the selection can be restored
						// once the text has been rewritten.
						IEditorViewSelectionState selectionState = view.Selection.CaptureState();

						textFormatter.Format(view.CurrentSnapshot.SnapshotRange);

						selectionState.Restore();
						view.SyntaxEditor.Document.UndoHistory.ApplySelectionPositionRange(view.Selection.PositionRange);
					}
					finally {
						view.SyntaxEditor.ResumeEditorViewSelectionEvents();
					}
				}
			}
		}
	}
}
