// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public enum EditorSearchScope { Document, Selection }
}
