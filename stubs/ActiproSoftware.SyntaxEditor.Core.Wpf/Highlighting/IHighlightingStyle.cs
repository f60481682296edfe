// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting {
	/// <summary>How text of one classification type is drawn.</summary>
	public interface IHighlightingStyle {
		Brush Foreground { get; }
		Brush Background { get; }
	}
}
