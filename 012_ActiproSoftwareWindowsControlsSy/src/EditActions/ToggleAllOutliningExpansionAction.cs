/*
 * Edit action that toggles the expansion of all outlining nodes through the outlining manager and
 * then scrolls to the caret; it is available whenever a document has an outlining manager whose
 * active mode is not None.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class ToggleAllOutliningExpansionAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			IEditorDocument document = view.SyntaxEditor.Document;
			return ((document != null) && (document.OutliningManager != null) && (document.OutliningManager.ActiveMode != OutliningMode.None));
		}

		/// <inheritdoc/>
		public override void Execute(IEditorView view) { 
			if (view == null)
				throw new ArgumentNullException("view");

			IOutliningManager outliningManager = view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager != null) {
				outliningManager.ToggleAllOutliningExpansion();
				// Scrolling runs after the toggle so the caret is brought into view in the new
				// layout.
				view.Scroller.ScrollToCaret();
			}
		}
	}
}
