// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>The insertion point of the active view; moving it leaves nothing selected.</summary>
	public interface ICaret {
		int Offset { get; set; }
		TextPosition Position { get; set; }
	}
}
