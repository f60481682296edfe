// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
using System.Windows;
using System.Windows.Automation.Peers;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers {
	/// <summary>
	/// Exposes an editor view margin to UI automation as a pane.
	/// </summary>
	public abstract class EditorViewMarginAutomationPeer : FrameworkElementAutomationPeer {
		private readonly string localizedControlType;

		protected EditorViewMarginAutomationPeer(FrameworkElement owner, string localizedControlType)
			: base(owner) {
			this.localizedControlType = localizedControlType;
		}

		protected override AutomationControlType GetAutomationControlTypeCore() {
			return AutomationControlType.Pane;
		}

		protected override string GetClassNameCore() {
			return Owner.GetType().Name;
		}

		protected override string GetLocalizedControlTypeCore() {
			return localizedControlType;
		}
	}
}
