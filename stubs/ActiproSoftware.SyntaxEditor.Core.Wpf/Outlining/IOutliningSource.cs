// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining {
	/// <summary>Tells, scanning a snapshot, where outlining nodes start and end.</summary>
	public interface IOutliningSource {
		OutliningNodeAction GetNodeAction(ref int offset, out IOutliningNodeDefinition definition);
	}
}
