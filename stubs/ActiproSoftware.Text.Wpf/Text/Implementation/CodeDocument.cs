// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Implementation {
	public class CodeDocument : TextDocument, ICodeDocument {
		public ISyntaxLanguage Language { get; set; }
	}
}
