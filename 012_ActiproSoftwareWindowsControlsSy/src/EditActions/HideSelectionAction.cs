/*
 * Edit action that hides the selected text by adding a manual outlining node over the selection's
 * snapshot range, with null passed as the second argument.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class HideSelectionAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			IEditorDocument document = view.SyntaxEditor.Document;
			// Only allowed in manual outlining mode; in automatic or None mode the action is
			// unavailable.
			if ((document == null) || (document.OutliningManager == null) || (document.OutliningManager.ActiveMode != OutliningMode.Manual))
				return false;

			return !view.Selection.IsZeroLength;
		}

		/// <inheritdoc/>
		public override void Execute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			IOutliningManager outliningManager = view.SyntaxEditor.Document.OutliningManager;
			// An empty selection is ignored here too, since it gives nothing to hide.
			if ((outliningManager != null) && (!view.Selection.IsZeroLength))
				outliningManager.AddManualNode(view.Selection.SnapshotRange, null);
		}
	}
}
