// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	public interface IClassificationType {
		string Key { get; }
		string Description { get; }
	}
}
