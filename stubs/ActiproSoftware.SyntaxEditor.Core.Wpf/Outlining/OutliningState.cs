// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining {
	/// <summary>What the nodes do on a line, for drawing the outlining margin.</summary>
	[Flags]
	public enum OutliningState {
		None = 0,
		HasExpandedNodeStart = 1,
		HasExpandedNodeEnd = 2,
		HasCollapsedNode = 4,
		IsTopLevel = 8,
		IsOpen = 16,
	}
}
