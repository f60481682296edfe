// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>A selection taken before a change, to be put back after it.</summary>
	public interface IEditorViewSelectionState {
		void Restore();
	}
}
