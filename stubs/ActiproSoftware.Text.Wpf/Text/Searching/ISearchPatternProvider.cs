// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Searching {
	/// <summary>Turns the text searched for into a regular expression pattern.</summary>
	public interface ISearchPatternProvider {
		string Key { get; }
		string GetFindPattern(string findText);
	}
}
