// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt {
	/// <summary>A language service that lets the user pick a code snippet.</summary>
	public interface ICodeSnippetProvider {
		bool RequestSelectionSession(IEditorView view, CodeSnippetTypes types);
	}
}
