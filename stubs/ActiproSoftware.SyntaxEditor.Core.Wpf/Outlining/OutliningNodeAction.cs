// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining {
	public enum OutliningNodeAction { None, Start, End }
}
