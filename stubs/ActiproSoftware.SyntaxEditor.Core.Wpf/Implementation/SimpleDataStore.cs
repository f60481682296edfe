// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// the data store used where the system clipboard may not be touched; it keeps its data
// in memory only, like the data object store before that is put on the clipboard.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	public class SimpleDataStore : DataObjectDataStore {
	}
}
