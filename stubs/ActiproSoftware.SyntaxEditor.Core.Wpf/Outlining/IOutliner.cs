// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining {
	/// <summary>A language service that finds outlining nodes. No language in this project has one.</summary>
	public interface IOutliner {
	}
}
