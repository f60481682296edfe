// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining {
	/// <summary>Where outlining nodes come from: none, the user's hidden ranges (Manual), or the language's outliner (Automatic).</summary>
	public enum OutliningMode { None, Manual, Automatic }
}
