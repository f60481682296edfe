// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
// The text formatting engine that breaks a range of text into styled text lines is not rebuilt:
// a group made here holds one empty line at the range's start.
using System.Windows.Media.TextFormatting;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting {

	/// <summary>
	/// Creates the layout groups of a view.
	/// </summary>
	internal static class TextViewLineLayoutGroupFactory {

		internal static TextViewLineLayoutGroup CreateLayoutGroup(ITextView view, ITagAggregator<IClassificationTag> classificationTagAggregator, ITagAggregator<IIntraLineSpacerTag> intraLineSpacerTagAggregator, ITagAggregator<IIntraTextSpacerTag> intraTextSpacerTagAggregator, TextRange textRange, double viewportWidth) {
			return new TextViewLineLayoutGroup(view.SyntaxEditor.FontSize, view.SyntaxEditor.LineHeight, textRange, new TextLine[0], new ISequencedRun[0], new TextControlChar[0], new TagSnapshotRange<IIntraLineSpacerTag>[0]);
		}
	}
}
