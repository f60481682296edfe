// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Searching {
	public interface ISearchOptions {
		string FindText { get; set; }
		string ReplaceText { get; set; }
		bool MatchCase { get; set; }
		bool SearchUp { get; set; }
		int MaximumResultCount { get; set; }
		ISearchPatternProvider PatternProvider { get; set; }
	}
}
