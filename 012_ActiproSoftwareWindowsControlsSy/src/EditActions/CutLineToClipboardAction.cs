using System;
using System.Diagnostics.CodeAnalysis;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents a cut line to clipboard edit action.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId="CutLine")]
	public class CutLineToClipboardAction : EditActionBase {

		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="CanExecute"]/*' />
		public override bool CanExecute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Cutting needs a writable document.
			return (!view.SyntaxEditor.Document.IsReadOnly);
		}
		
		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		public override void Execute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Forcing a line cut takes the whole lines under the selection even when text is
			// selected; this action never appends.
			CopyToClipboardAction.PerformCutCopy(view, false, true, true);
		}
	}
}
