// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Searching {
	public interface ISearchResultSet {
		ISearchOptions Options { get; }
		IList<ISearchResult> Results { get; }
	}
}
