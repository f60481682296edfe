// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	/// <summary>A language service that lays out code, such as its indentation.</summary>
	public interface ITextFormatter {
		void Format(TextSnapshotRange snapshotRange);
	}
}
