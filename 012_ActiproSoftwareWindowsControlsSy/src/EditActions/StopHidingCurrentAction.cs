/*
 * Edit action that removes the manual outlining node at the selection's end offset in the current
 * snapshot and then scrolls to the caret; it is available only while the outlining manager is in
 * manual mode.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class StopHidingCurrentAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			IEditorDocument document = view.SyntaxEditor.Document;
			if ((document == null) || (document.OutliningManager == null))
				return false;

			return document.OutliningManager.ActiveMode == OutliningMode.Manual;
		}

		/// <inheritdoc/>
		public override void Execute(IEditorView view) { 
			if (view == null)
				throw new ArgumentNullException("view");

			IOutliningManager outliningManager = view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager != null) {
				// The end offset of the selection, rather than its start, picks the node to
				// remove.
				outliningManager.RemoveManualNode(new TextSnapshotOffset(view.CurrentSnapshot, view.Selection.EndOffset));
				view.Scroller.ScrollToCaret();
			}
		}
	}
}
