// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// the hidden ranges are those of the document's collapsed outlining nodes.
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	internal class CollapsedRegionManager : ICollapsedRegionManager {
		private readonly ITextView view;

		public CollapsedRegionManager(ITextView view) {
			this.view = view;
		}

		private NormalizedTextSnapshotRangeCollection CollapsedRanges() {
			IOutliningNode root = (view.SyntaxEditor?.Document as IEditorDocument)?.OutliningManager?.RootNode;
			return new NormalizedTextSnapshotRangeCollection(root == null ? Enumerable.Empty<TextSnapshotRange>() : Outermost(root).Select(n => n.SnapshotRange));
		}

		private static System.Collections.Generic.IEnumerable<IOutliningNode> Outermost(IOutliningNode node) =>
			node.SelectMany(child => child.IsCollapsed ? new[] { child } : Outermost(child));

		public TextSnapshotRange GetCollapsedRange(TextSnapshotOffset snapshotOffset) {
			int offset = snapshotOffset.TranslateTo(view.CurrentSnapshot, TextOffsetTrackingMode.Negative).Offset;
			return CollapsedRanges().FirstOrDefault(r => r.TextRange.Contains(offset)) is TextSnapshotRange range && !range.IsDeleted ? range : TextSnapshotRange.Deleted;
		}

		public NormalizedTextSnapshotRangeCollection GetCollapsedRanges(TextSnapshotRange snapshotRange) {
			TextRange textRange = snapshotRange.TranslateTo(view.CurrentSnapshot, TextRangeTrackingModes.Default).TextRange;
			return new NormalizedTextSnapshotRangeCollection(CollapsedRanges().Where(r => r.TextRange.OverlapsWith(textRange)));
		}
	}
}
