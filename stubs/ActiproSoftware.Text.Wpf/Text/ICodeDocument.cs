// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	public interface ICodeDocument : ITextDocument {
		ISyntaxLanguage Language { get; set; }
	}
}
