// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	public interface ITextRangeProvider {
		TextRange TextRange { get; }
	}
}
