// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Margins {
	/// <summary>Where a margin sits; the scrollable ones scroll with the text.</summary>
	public enum EditorViewMarginPlacement { Left, Top, Right, Bottom, ScrollableLeft, ScrollableTop }
}
