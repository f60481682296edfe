using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents a cut to clipboard edit action.
	/// </summary>
	public class CutToClipboardAction : EditActionBase {

		/// <summary>
		/// Gets whether the clip board data should be appended.
		/// </summary>
		protected virtual bool Append { 
			// Subclasses return true to add to existing clipboard text.
			get { return false; } 
		}
		
		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="CanExecute"]/*' />
		public override bool CanExecute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Cutting is disabled on read-only documents; plain copying has no such check.
			return (!view.SyntaxEditor.Document.IsReadOnly);
		}
		
		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		public override void Execute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// The base Execute is bypassed; the cut flag makes PerformCutCopy delete after the
			// clipboard is set.
			CopyToClipboardAction.PerformCutCopy(view, this.Append, true, false);
		}
	}
}
