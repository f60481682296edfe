// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt {
	/// <summary>A language service that shows information about the text at an offset.</summary>
	public interface IQuickInfoProvider {
		/// <summary>What there is to tell about the offset, or null.</summary>
		object GetContext(IEditorView view, int offset);
		bool RequestSession(IEditorView view, object context, bool canTrackMouse);
	}
}
