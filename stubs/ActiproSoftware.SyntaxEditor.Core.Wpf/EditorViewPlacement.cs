// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>Where a view sits among the split views; the values are the automation view ids.</summary>
	public enum EditorViewPlacement { LowerRight = 1, UpperRight = 2, LowerLeft = 3, UpperLeft = 4 }
}
