// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public interface IEditorViewPositionFinder {
		/// <summary>The position the given number of lines up or down; the character stays where the line allows, or anywhere in virtual space.</summary>
		TextPosition GetPositionForLineDelta(TextPosition position, int lineDelta, bool usePreferredHorizontalLocation, bool allowVirtualSpace);
		TextPosition GetPositionForLineEnd(TextPosition position);
	}
}
