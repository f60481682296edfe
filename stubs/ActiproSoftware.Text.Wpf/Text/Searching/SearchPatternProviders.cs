// Stand-in (ActiproSoftware text library), written from its callers in this project:
// plain text is searched as it stands, a regular expression as a pattern.
using System;
using System.Text.RegularExpressions;

namespace ActiproSoftware.Text.Searching {
	public static class SearchPatternProviders {
		public static readonly ISearchPatternProvider Normal = new Provider("Normal", Regex.Escape);
		public static readonly ISearchPatternProvider RegularExpression = new Provider("RegularExpression", text => text);

		private sealed class Provider : ISearchPatternProvider {
			private readonly Func<string, string> toPattern;

			public Provider(string key, Func<string, string> toPattern) {
				Key = key;
				this.toPattern = toPattern;
			}

			public string Key { get; }
			public string GetFindPattern(string findText) => toPattern(findText ?? string.Empty);
		}
	}
}
