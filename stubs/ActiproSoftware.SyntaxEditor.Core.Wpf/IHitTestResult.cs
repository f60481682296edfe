// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public interface IHitTestResult {
		IEditorView View { get; }
		IEditorViewLine ViewLine { get; }
		TextPosition Position { get; }
	}
}
