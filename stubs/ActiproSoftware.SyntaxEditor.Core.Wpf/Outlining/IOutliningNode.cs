// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Collections.Generic;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining {
	/// <summary>A collapsible range of a document, with the nodes nested in it, in offset order.</summary>
	public interface IOutliningNode : IEnumerable<IOutliningNode> {
		int Count { get; }
		IOutliningNodeDefinition Definition { get; }
		bool IsCollapsed { get; set; }
		bool IsRoot { get; }
		IOutliningNode ParentNode { get; }
		TextSnapshotRange SnapshotRange { get; }
		/// <summary>The deepest node below this one that holds the offset, or null.</summary>
		IOutliningNode FindNodeRecursive(int offset);
	}
}
