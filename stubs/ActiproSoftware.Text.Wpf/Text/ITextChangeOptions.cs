// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	public interface ITextChangeOptions {
		bool CheckReadOnly { get; set; }
		TextChangeOffsetDelta OffsetDelta { get; set; }
		bool RetainSelection { get; set; }
	}
}
