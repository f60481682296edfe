// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Tagging {
	/// <summary>Marks text with a wavy line in its classification type's colour.</summary>
	public interface ISquiggleTag : IClassificationTag {
	}
}
