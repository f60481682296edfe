// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	/// <summary>The terminator text is given out with: the stored line feed (None), or the platform's new line.</summary>
	public enum LineTerminator { None, NewLine, CarriageReturnNewLine }
}
