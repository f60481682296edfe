// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>What the last layout did to a view line.</summary>
	public enum TextViewLineChange { None, Added, Updated, Translated }
}
