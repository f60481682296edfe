// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Tagging {
	public interface IClassificationTag : ITag {
		IClassificationType ClassificationType { get; }
	}
}
