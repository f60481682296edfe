// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Implementation {
	public class TextChangeType : ITextChangeType {
		public TextChangeType(string key, string description) {
			Key = key;
			Description = description;
		}

		public string Key { get; }
		public string Description { get; }
		public override string ToString() => Key;
	}
}
