// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	/// <summary>A span of integers from Min to Max, Max excluded.</summary>
	public struct Range {
		public Range(int min, int max) {
			Min = min;
			Max = max;
		}

		public int Min { get; }
		public int Max { get; }
		public int Length => Max - Min;
		public bool Contains(int value) => value >= Min && value < Max;
		public override string ToString() => Min + "-" + Max;
	}
}
