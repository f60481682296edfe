// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System;

namespace ActiproSoftware.Text {
	/// <summary>How a range's edges follow text inserted at them; an edge that does not expand keeps the insertion outside.</summary>
	[Flags]
	public enum TextRangeTrackingModes {
		None = 0,
		Default = 0,
		ExclusiveExclusive = 0,
		ExpandFirstEdge = 1,
		ExpandLastEdge = 2,
		ExpandBothEdges = 3,
		DeleteWhenZeroLength = 4,
	}
}
