// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Margins {
	/// <summary>Adds margins to an editor's views. This stand-in editor draws no views, so it asks no factory for margins.</summary>
	public interface IEditorViewMarginFactory {
	}
}
