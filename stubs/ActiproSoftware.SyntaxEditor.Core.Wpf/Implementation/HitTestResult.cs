// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	internal class HitTestResult : IHitTestResult {
		public HitTestResult(IEditorView view, IEditorViewLine viewLine, TextPosition position) {
			View = view;
			ViewLine = viewLine;
			Position = position;
		}

		public IEditorView View { get; }
		public IEditorViewLine ViewLine { get; }
		public TextPosition Position { get; }
	}
}
