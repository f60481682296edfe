// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	/// <summary>Where an offset goes when text is inserted at it: Negative stays before the insertion, Positive moves after it.</summary>
	public enum TextOffsetTrackingMode { Negative, Positive }
}
