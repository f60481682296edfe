// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Lexing {
	public interface IToken {
		int StartOffset { get; }
		int EndOffset { get; }
		int Length { get; }
		string Key { get; }
		bool Contains(int offset);
	}
}
