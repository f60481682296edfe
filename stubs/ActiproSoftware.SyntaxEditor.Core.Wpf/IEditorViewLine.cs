// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public interface IEditorViewLine : ITextViewLine {
		bool IsVirtualLine { get; }
		IEditorViewLine NextLine { get; }
		IEditorViewLine PreviousLine { get; }
		bool IsVirtualCharacter(int characterIndex, bool lineTerminatorsAreVirtual);
		TextPosition LocationToPosition(double x, LocationToPositionAlgorithm algorithm);
	}
}
