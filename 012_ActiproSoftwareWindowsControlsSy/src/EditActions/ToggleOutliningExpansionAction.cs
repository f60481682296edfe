/*
 * Edit action that toggles the outlining node tied to the view's current line and scrolls to the
 * caret; it needs only a document whose outlining manager is not in None mode.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class ToggleOutliningExpansionAction : EditActionBase {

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
				// The current view line, not the selection, decides which node is toggled.
				outliningManager.ToggleOutliningExpansion(view.CurrentViewLine);
				view.Scroller.ScrollToCaret();
			}
		}
	}
}
