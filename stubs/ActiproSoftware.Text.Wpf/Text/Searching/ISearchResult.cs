// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Searching {
	/// <summary>One match; its first capture is the whole match, the others its groups.</summary>
	public interface ISearchResult {
		IList<ISearchCapture> Captures { get; }
	}
}
