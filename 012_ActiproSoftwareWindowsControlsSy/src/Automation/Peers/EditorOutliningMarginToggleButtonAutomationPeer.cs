// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers {
	/// <summary>
	/// Exposes to UI automation the square of an <see cref="EditorOutliningMargin"/> that collapses and expands the nodes starting on a line.
	/// </summary>
	public class EditorOutliningMarginToggleButtonAutomationPeer : FrameworkElementAutomationPeer, IToggleProvider {
		private Rect bounds;
		private TextSnapshotRange snapshotRange;

		public EditorOutliningMarginToggleButtonAutomationPeer(EditorOutliningMargin owner, TextSnapshotRange snapshotRange, Rect bounds)
			: base(owner) {
			this.snapshotRange = snapshotRange;
			this.bounds = bounds;
		}

		private IOutliningNode Node {
			get {
				IEditorView view = ((EditorOutliningMargin)Owner).View;
				IOutliningManager outliningManager = (view != null ? view.SyntaxEditor.Document.OutliningManager : null);
				// The node is looked up on each access, so the reported state follows the current
				// outlining. This yields null when there is no view, no manager or no node
				// starting in the range; only the first starting node is used.
				return (outliningManager != null ? outliningManager.GetStartingNodes(snapshotRange).FirstOrDefault() : null);
			}
		}

		protected override AutomationControlType GetAutomationControlTypeCore() {
			return AutomationControlType.Button;
		}

		protected override string GetAutomationIdCore() {
			// The display line in the id tells the squares of different lines apart.
			return "OutliningToggleButton-L" + snapshotRange.StartPosition.DisplayLine;
		}

		protected override Rect GetBoundingRectangleCore() {
			Rect screenBounds = base.GetBoundingRectangleCore();
			// This keeps the margin's screen X and width and takes the vertical offset and height
			// of this line's square from bounds.
			return new Rect(screenBounds.X, screenBounds.Y + bounds.Y, screenBounds.Width, bounds.Height);
		}

		protected override string GetClassNameCore() {
			return "OutliningToggleButton";
		}

		protected override string GetNameCore() {
			// A deleted range has no text, so its name is empty.
			return snapshotRange.IsDeleted ? string.Empty : snapshotRange.Text.Trim();
		}

		public override object GetPattern(PatternInterface patternInterface) {
			return (patternInterface == PatternInterface.Toggle ? this : base.GetPattern(patternInterface));
		}

		ToggleState IToggleProvider.ToggleState {
			get {
				IOutliningNode node = Node;
				// On means expanded; a line without a node also reports On.
				return (node == null || !node.IsCollapsed) ? ToggleState.On : ToggleState.Off;
			}
		}

		void IToggleProvider.Toggle() {
			IOutliningNode node = Node;
			// Without a node, Toggle does nothing.
			if (node != null)
				node.IsCollapsed = !node.IsCollapsed;
		}
	}
}
