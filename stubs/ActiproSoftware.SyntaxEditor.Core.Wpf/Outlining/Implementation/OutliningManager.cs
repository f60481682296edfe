// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// keeps a document's outlining nodes. Nodes come from the user (manual mode); no language in
// this project has an outliner, so automatic mode finds none.
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining.Implementation {
	public class OutliningManager : IOutliningManager {
		private readonly IEditorDocument document;
		private readonly OutliningNode root;
		private OutliningMode activeMode;

		public OutliningManager(IEditorDocument document) {
			this.document = document;
			root = new OutliningNode(document, null, default(TextSnapshotRange), null);
			activeMode = document.OutliningMode;
		}

		/// <summary>Changing the mode drops the nodes of the old one.</summary>
		public OutliningMode ActiveMode {
			get => activeMode;
			set {
				if (value == activeMode) return;
				root.Children.Clear();
				activeMode = value;
			}
		}

		public IOutliningNode RootNode => root;

		private IEnumerable<OutliningNode> AllNodes => root.Descendants();

		public IOutliningNode AddManualNode(TextSnapshotRange snapshotRange, IOutliningNodeDefinition definition) {
			TextRange textRange = snapshotRange.TranslateTo(document.CurrentSnapshot, TextRangeTrackingModes.Default).TextRange.NormalizedTextRange;
			OutliningNode parent = root;
			for (OutliningNode inner = parent; inner != null; ) {
				parent = inner;
				inner = parent.Children.FirstOrDefault(c => c.SnapshotRange.TextRange.Contains(textRange) && c.SnapshotRange.TextRange != textRange);
			}
			var node = new OutliningNode(document, parent, new TextSnapshotRange(document.CurrentSnapshot, textRange), definition) { IsCollapsed = true };
			foreach (OutliningNode child in parent.Children.Where(c => textRange.Contains(c.SnapshotRange.TextRange)).ToList()) {
				parent.Children.Remove(child);
				child.Parent = node;
				node.Children.Add(child);
			}
			int index = parent.Children.TakeWhile(c => c.SnapshotRange.StartOffset < textRange.StartOffset).Count();
			parent.Children.Insert(index, node);
			return node;
		}

		public void ApplyDefaultOutliningExpansion() => SetCollapsed(false);

		/// <summary>Collapses every node; without node definitions each node counts as one.</summary>
		public void CollapseToDefinitions() => SetCollapsed(true);

		public void ExpandAllOutlining() => SetCollapsed(false);

		private void SetCollapsed(bool collapsed) {
			foreach (OutliningNode node in AllNodes) node.IsCollapsed = collapsed;
		}

		public OutliningState GetOutliningState(TextSnapshotRange snapshotRange) {
			TextRange line = snapshotRange.TranslateTo(document.CurrentSnapshot, TextRangeTrackingModes.Default).TextRange.NormalizedTextRange;
			OutliningState state = OutliningState.None;
			bool inside = false;
			foreach (OutliningNode node in AllNodes) {
				TextRange range = node.SnapshotRange.TextRange;
				bool startsHere = line.IntersectsWith(range.StartOffset), endsHere = line.IntersectsWith(range.EndOffset);
				if (startsHere) state |= node.IsCollapsed ? OutliningState.HasCollapsedNode : OutliningState.HasExpandedNodeStart;
				if (endsHere && !node.IsCollapsed) state |= OutliningState.HasExpandedNodeEnd;
				if (!startsHere && range.StartOffset < line.StartOffset && range.EndOffset > line.StartOffset) inside = true;
			}
			if (state != OutliningState.None && !inside) state |= OutliningState.IsTopLevel;
			return state;
		}

		public IEnumerable<IOutliningNode> GetStartingNodes(TextSnapshotRange snapshotRange) {
			TextRange line = snapshotRange.TranslateTo(document.CurrentSnapshot, TextRangeTrackingModes.Default).TextRange.NormalizedTextRange;
			return AllNodes.Where(n => line.IntersectsWith(n.SnapshotRange.StartOffset)).ToList();
		}

		public void RemoveAllManualNodes() => root.Children.Clear();

		public bool RemoveManualNode(TextSnapshotOffset snapshotOffset) {
			int offset = snapshotOffset.TranslateTo(document.CurrentSnapshot, TextOffsetTrackingMode.Negative).Offset;
			if (!(root.FindNodeRecursive(offset) is OutliningNode node)) return false;
			OutliningNode parent = node.Parent;
			int index = parent.Children.IndexOf(node);
			parent.Children.RemoveAt(index);
			foreach (OutliningNode child in node.Children) child.Parent = parent;
			parent.Children.InsertRange(index, node.Children);
			return true;
		}

		public void ToggleAllOutliningExpansion() => SetCollapsed(!AllNodes.Any(n => n.IsCollapsed));

		public void ToggleOutliningExpansion(IEditorViewLine viewLine) {
			if (viewLine == null) return;
			IOutliningNode node = GetStartingNodes(viewLine.SnapshotRangeIncludingLineTerminator).LastOrDefault() ?? root.FindNodeRecursive(viewLine.StartOffset);
			if (node != null) node.IsCollapsed = !node.IsCollapsed;
		}
	}
}
