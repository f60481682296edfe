/*
 * Edit action that stops outlining: outside manual mode it switches the manager to manual mode,
 * and in manual mode it removes all manual nodes; either way it then scrolls to the caret.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class StopOutliningAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			IEditorDocument document = view.SyntaxEditor.Document;
			if ((document == null) || (document.OutliningManager == null))
				return false;

			// In manual mode with no child nodes under the root there is nothing to remove, so the
			// action is unavailable.
			if (document.OutliningManager.ActiveMode == OutliningMode.Manual) {
				if (document.OutliningManager.RootNode.Count == 0)
					return false;
			}

			// The document's configured OutliningMode must be neither None nor Manual.
			return ((document.OutliningMode != OutliningMode.None) && (document.OutliningMode != OutliningMode.Manual));
		}

		/// <inheritdoc/>
		public override void Execute(IEditorView view) { 
			if (view == null)
				throw new ArgumentNullException("view");

			IOutliningManager outliningManager = view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager != null) {
				if (outliningManager.ActiveMode != OutliningMode.Manual)
					outliningManager.ActiveMode = OutliningMode.Manual;
				else
					outliningManager.RemoveAllManualNodes();

				view.Scroller.ScrollToCaret();
			}
		}
	}
}
