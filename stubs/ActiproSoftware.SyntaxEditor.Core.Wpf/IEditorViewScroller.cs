// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public interface IEditorViewScroller {
		void ScrollToCaret();
		void ScrollVerticallyByPixels(double pixels);
	}
}
