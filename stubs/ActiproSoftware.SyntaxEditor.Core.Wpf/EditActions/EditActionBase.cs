// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	public abstract class EditActionBase : IEditAction {
		/// <summary>True unless the action starts, stops or runs macros itself.</summary>
		public virtual bool CanRecordInMacro => true;

		/// <summary>True when a view is given; actions that change text also look at the document's read-only flag.</summary>
		public virtual bool CanExecute(IEditorView view) => view != null;

		public abstract void Execute(IEditorView view);
	}
}
