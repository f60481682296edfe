// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text.Searching;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public interface IEditorSearchOptions : ISearchOptions {
		EditorSearchScope Scope { get; set; }
	}
}
