// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>Leaves the caret where it is and selects nothing.</summary>
	public class CollapseSelectionAction : EditActionBase {
		public override void Execute(IEditorView view) => view.Selection.StartPosition = view.Selection.EndPosition;
	}
}
