// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// a run of text in one highlighting style; adjacent runs of one style may merge.
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting {
	public class SequencedStyleRun : ISequencedRun {
		public SequencedStyleRun(TextRange textRange, TextRange sourceTextRange, IHighlightingStyle style) {
			TextRange = textRange;
			SourceTextRange = sourceTextRange;
			Style = style;
		}

		public TextRange TextRange { get; set; }
		public TextRange SourceTextRange { get; set; }
		public IHighlightingStyle Style { get; }

		public bool CanCombineByBackgroundAndBorder(ISequencedRun otherSequencedRun) =>
			otherSequencedRun is SequencedStyleRun other && other.TextRange.StartOffset == TextRange.EndOffset
			&& Equals(other.Style, Style);

		public override string ToString() => "SequencedStyleRun[" + TextRange + "]";
	}
}
