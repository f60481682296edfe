// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// a node of the outlining tree; its range follows the document's changes.
using System.Collections;
using System.Collections.Generic;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining.Implementation {
	internal class OutliningNode : IOutliningNode {
		private readonly ITextDocument document;
		private readonly TextSnapshotRange range;
		internal readonly List<OutliningNode> Children = new List<OutliningNode>();

		public OutliningNode(ITextDocument document, OutliningNode parent, TextSnapshotRange range, IOutliningNodeDefinition definition) {
			this.document = document;
			this.range = range;
			Parent = parent;
			Definition = definition;
		}

		internal OutliningNode Parent { get; set; }
		public int Count => Children.Count;
		public IOutliningNodeDefinition Definition { get; }
		public bool IsCollapsed { get; set; }
		public bool IsRoot => Parent == null;
		public IOutliningNode ParentNode => Parent;

		public TextSnapshotRange SnapshotRange => IsRoot ? document.CurrentSnapshot.SnapshotRange : range.TranslateTo(document.CurrentSnapshot, TextRangeTrackingModes.Default);

		public IOutliningNode FindNodeRecursive(int offset) {
			foreach (OutliningNode child in Children)
				if (child.SnapshotRange.TextRange.Contains(offset)) return child.FindNodeRecursive(offset) ?? child;
			return null;
		}

		/// <summary>This node and all below it, outermost first.</summary>
		internal IEnumerable<OutliningNode> Descendants() {
			foreach (OutliningNode child in Children) {
				yield return child;
				foreach (OutliningNode node in child.Descendants()) yield return node;
			}
		}

		public IEnumerator<IOutliningNode> GetEnumerator() => Children.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		public override string ToString() => "OutliningNode[" + SnapshotRange + (IsCollapsed ? ", collapsed" : string.Empty) + "]";
	}
}
