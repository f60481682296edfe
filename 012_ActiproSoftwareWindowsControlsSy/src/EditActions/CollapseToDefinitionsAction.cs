/*
 * Edit action that collapses the document's outlining nodes to definitions, first moving the
 * outlining manager into automatic mode when it is in any other mode.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public class CollapseToDefinitionsAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			IEditorDocument document = view.SyntaxEditor.Document;
			// Available only with a document, an outlining manager that is not switched off (None)
			// and, below, a language that supplies an outliner.
			if ((document == null) || (document.OutliningManager == null) || (document.OutliningManager.ActiveMode == OutliningMode.None))
				return false;

			return ((document.Language != null) && (document.Language.GetOutliner() != null));
		}

		/// <inheritdoc/>
		public override void Execute(IEditorView view) { 
			if (view == null)
				throw new ArgumentNullException("view");

			IOutliningManager outliningManager = view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager != null) {
				// The mode switch comes before the collapse so the collapse runs with automatic
				// outlining active.
				if (outliningManager.ActiveMode != OutliningMode.Automatic)
					outliningManager.ActiveMode = OutliningMode.Automatic;

				outliningManager.CollapseToDefinitions();
			}
		}
	}
}
