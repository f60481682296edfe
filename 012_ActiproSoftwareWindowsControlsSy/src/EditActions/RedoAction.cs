using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents a redo edit action.
	/// </summary>
	public class RedoAction : EditActionBase {
		
		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="CanExecute"]/*' />
		public override bool CanExecute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Disabled on a read-only document even when redo history exists.
			return (view.SyntaxEditor.Document.UndoHistory.CanRedo && !view.SyntaxEditor.Document.IsReadOnly);
		}
		
		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		public override void Execute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");
			
			// Rechecked so a direct Execute call cannot change a read-only document.
			if (view.SyntaxEditor.Document.IsReadOnly)
				return;
			
			view.SyntaxEditor.Document.UndoHistory.Redo();
		}
	}
}
