// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting {
	/// <summary>A run of text laid out with one style.</summary>
	public interface ISequencedRun : ITextRangeProvider {
		new TextRange TextRange { get; set; }
		bool CanCombineByBackgroundAndBorder(ISequencedRun otherSequencedRun);
	}
}
