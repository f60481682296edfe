// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows.Controls;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {
	/// <summary>Stands for the text of a collapsed region, showing the given text in its place.</summary>
	public class CollapsedRegionAdornment : Control {
		public CollapsedRegionAdornment(TextSnapshotRange snapshotRange, string text) {
			SnapshotRange = snapshotRange;
			Text = text;
			ToolTip = snapshotRange.IsDeleted ? null : snapshotRange.Text;
		}

		public TextSnapshotRange SnapshotRange { get; }
		public string Text { get; }
	}
}
