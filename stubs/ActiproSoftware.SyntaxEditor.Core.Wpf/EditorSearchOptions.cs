// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text.Searching;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public class EditorSearchOptions : SearchOptions, IEditorSearchOptions {
		public EditorSearchScope Scope { get; set; }
	}
}
