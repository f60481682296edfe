// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers {
	/// <summary>
	/// Exposes a <see cref="EditorIndicatorMargin"/> to UI automation.
	/// </summary>
	public class EditorIndicatorMarginAutomationPeer : EditorViewMarginAutomationPeer {
		public EditorIndicatorMarginAutomationPeer(EditorIndicatorMargin owner)
			: base(owner, "indicator margin") {
		}
	}
}
