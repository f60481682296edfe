// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Searching {
	public interface ISearchCapture {
		TextRange TextRange { get; }
		string Text { get; }
	}
}
