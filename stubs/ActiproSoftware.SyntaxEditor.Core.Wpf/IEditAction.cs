// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>An editing command run against a view, such as one bound to a key.</summary>
	public interface IEditAction {
		bool CanRecordInMacro { get; }
		bool CanExecute(IEditorView view);
		void Execute(IEditorView view);
	}
}
