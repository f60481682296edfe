// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Searching {
	public class SearchOptions : ISearchOptions {
		public string FindText { get; set; }
		public string ReplaceText { get; set; }
		public bool MatchCase { get; set; }
		public bool SearchUp { get; set; }
		public int MaximumResultCount { get; set; } = int.MaxValue;
		public ISearchPatternProvider PatternProvider { get; set; } = SearchPatternProviders.Normal;
	}
}
