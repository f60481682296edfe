// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt {
	/// <summary>A language service that offers completions at the caret.</summary>
	public interface ICompletionProvider {
		bool RequestSession(IEditorView view, bool canCommitWithoutPopup);
	}
}
