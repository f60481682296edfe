// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Searching {
	/// <summary>Searches a view's document from its caret.</summary>
	public interface IEditorViewSearcher {
		/// <summary>Selects the next match of the incremental search text; false when there is none.</summary>
		bool FindNextIncremental(bool searchUp);
	}
}
