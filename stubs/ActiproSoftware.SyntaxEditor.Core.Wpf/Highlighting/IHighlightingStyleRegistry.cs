// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting {
	/// <summary>The styles of the classification types; null for a type without one.</summary>
	public interface IHighlightingStyleRegistry {
		IHighlightingStyle this[IClassificationType classificationType] { get; }
	}
}
