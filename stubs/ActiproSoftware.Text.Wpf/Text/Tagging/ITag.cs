// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Tagging {
	/// <summary>Data that a tagger attaches to a range of text.</summary>
	public interface ITag {
	}
}
