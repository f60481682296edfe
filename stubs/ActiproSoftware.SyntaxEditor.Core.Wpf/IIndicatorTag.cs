// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows;
using ActiproSoftware.Text.Tagging;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>A tag shown as a glyph in the indicator margin.</summary>
	public interface IIndicatorTag : ITag {
		FrameworkElement CreateGlyph(ITextViewLine viewLine, TagSnapshotRange<IIndicatorTag> tagRange, Rect bounds);
	}
}
