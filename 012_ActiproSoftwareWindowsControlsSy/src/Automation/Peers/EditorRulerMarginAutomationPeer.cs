// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers {
	/// <summary>
	/// Exposes a <see cref="EditorRulerMargin"/> to UI automation.
	/// </summary>
	public class EditorRulerMarginAutomationPeer : EditorViewMarginAutomationPeer {
		public EditorRulerMarginAutomationPeer(EditorRulerMargin owner)
			: base(owner, "ruler margin") {
		}
	}
}
