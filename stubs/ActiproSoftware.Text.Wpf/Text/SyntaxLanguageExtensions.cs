// Stand-in (ActiproSoftware text library), written from its callers in this project.
using ActiproSoftware.Text.Analysis;

namespace ActiproSoftware.Text {
	public static class SyntaxLanguageExtensions {
		public static IStructureMatcher GetStructureMatcher(this ISyntaxLanguage language) => language?.GetService<IStructureMatcher>();
		public static ITextFormatter GetTextFormatter(this ISyntaxLanguage language) => language?.GetService<ITextFormatter>();
		public static IWordBreakFinder GetWordBreakFinder(this ISyntaxLanguage language) => language?.GetService<IWordBreakFinder>();
	}
}
