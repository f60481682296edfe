// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>How an editor's document is printed.</summary>
	public class PrintSettings {
		public string DocumentTitle { get; set; }
		public bool IsDocumentTitleMarginVisible { get; set; } = true;
		public bool IsLineNumberMarginVisible { get; set; } = true;
		public bool IsPageNumberMarginVisible { get; set; } = true;
		public bool IsSyntaxHighlightingEnabled { get; set; } = true;
		/// <summary>The styles for printing; null prints with the editor's.</summary>
		public IHighlightingStyleRegistry HighlightingStyleRegistry { get; set; }
	}
}
