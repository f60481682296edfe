// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Collections.Generic;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining {
	public interface IOutliningManager {
		OutliningMode ActiveMode { get; set; }
		IOutliningNode RootNode { get; }
		IOutliningNode AddManualNode(TextSnapshotRange snapshotRange, IOutliningNodeDefinition definition);
		void ApplyDefaultOutliningExpansion();
		void CollapseToDefinitions();
		void ExpandAllOutlining();
		OutliningState GetOutliningState(TextSnapshotRange snapshotRange);
		/// <summary>The nodes that start in the range, outermost first.</summary>
		IEnumerable<IOutliningNode> GetStartingNodes(TextSnapshotRange snapshotRange);
		void RemoveAllManualNodes();
		/// <summary>Removes the innermost manual node that holds the offset.</summary>
		bool RemoveManualNode(TextSnapshotOffset snapshotOffset);
		void ToggleAllOutliningExpansion();
		/// <summary>Collapses or expands the innermost node that starts on the view line, or else holds it.</summary>
		void ToggleOutliningExpansion(IEditorViewLine viewLine);
	}
}
