// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining {
	/// <summary>The kind of an outlining node, such as a method body.</summary>
	public interface IOutliningNodeDefinition {
		string Key { get; }
	}
}
