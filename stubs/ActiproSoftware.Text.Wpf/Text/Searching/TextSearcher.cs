// Stand-in (ActiproSoftware text library), written from its callers in this project:
// finds matches in a snapshot with .NET regular expressions. A pattern that is no regular
// expression throws ArgumentException; empty matches are not results.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ActiproSoftware.Text.Searching {
	internal static class TextSearcher {
		private sealed class Capture : ISearchCapture {
			public TextRange TextRange { get; set; }
			public string Text { get; set; }
		}

		private sealed class Result : ISearchResult {
			public IList<ISearchCapture> Captures { get; } = new List<ISearchCapture>();
		}

		private sealed class ResultSet : ISearchResultSet {
			public ISearchOptions Options { get; set; }
			public IList<ISearchResult> Results { get; set; }
		}

		private static IEnumerable<Match> Matches(ITextSnapshot snapshot, ISearchOptions options, TextRange range) {
			string pattern = (options.PatternProvider ?? SearchPatternProviders.Normal).GetFindPattern(options.FindText);
			var regex = new Regex(pattern, RegexOptions.Multiline | (options.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase));
			range = range.NormalizedTextRange;
			return regex.Matches(snapshot.Text.Substring(0, range.LastOffset), range.FirstOffset).Cast<Match>().Where(m => m.Length > 0);
		}

		private static ISearchResult ToResult(Match match) {
			var result = new Result();
			foreach (Group group in match.Groups)
				if (group.Success) result.Captures.Add(new Capture { TextRange = new TextRange(group.Index, group.Index + group.Length), Text = group.Value });
			return result;
		}

		private static ISearchResultSet ToSet(ISearchOptions options, IEnumerable<Match> matches) =>
			new ResultSet { Options = options, Results = matches.Select(ToResult).ToList() };

		public static ISearchResultSet FindAll(ITextSnapshot snapshot, ISearchOptions options, TextRange range) =>
			ToSet(options, Matches(snapshot, options, range).Take(options.MaximumResultCount > 0 ? options.MaximumResultCount : int.MaxValue));

		/// <summary>The first match after startOffset, or with SearchUp the last one ending at or before it; with canWrap the search goes on from the other end.</summary>
		public static ISearchResultSet FindNext(ITextSnapshot snapshot, ISearchOptions options, int startOffset, bool canWrap, TextRange range) {
			List<Match> all = Matches(snapshot, options, range).ToList();
			Match found = options.SearchUp
				? all.LastOrDefault(m => m.Index < startOffset && m.Index + m.Length <= startOffset) ?? (canWrap ? all.LastOrDefault() : null)
				: all.FirstOrDefault(m => m.Index >= startOffset) ?? (canWrap ? all.FirstOrDefault() : null);
			return ToSet(options, found == null ? Enumerable.Empty<Match>() : new[] { found });
		}
	}
}
