/*
 * Edit action that turns on automatic outlining by setting the outlining manager's active mode to
 * Automatic.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class StartAutomaticOutliningAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			IEditorDocument document = view.SyntaxEditor.Document;
			// Unavailable if there is no manager or if automatic outlining is already active.
			if ((document == null) || (document.OutliningManager == null) || (document.OutliningManager.ActiveMode == OutliningMode.Automatic))
				return false;

			// The document's own OutliningMode, separate from the manager's active mode, must
			// allow automatic outlining; None or Manual there rules it out.
			if ((document.OutliningMode == OutliningMode.None) || (document.OutliningMode == OutliningMode.Manual))
				return false;

			// The language must also supply an outliner.
			return ((document.Language != null) && (document.Language.GetOutliner() != null));
		}

		/// <inheritdoc/>
		public override void Execute(IEditorView view) { 
			if (view == null)
				throw new ArgumentNullException("view");

			IOutliningManager outliningManager = view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager != null) 
				outliningManager.ActiveMode = OutliningMode.Automatic;
		}
	}
}
