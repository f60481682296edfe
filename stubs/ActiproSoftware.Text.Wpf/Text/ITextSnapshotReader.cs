// Stand-in (ActiproSoftware text library), written from its callers in this project.
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text {
	/// <summary>Reads a snapshot's characters forwards and backwards. Token is null: no lexer runs in this stand-in.</summary>
	public interface ITextSnapshotReader {
		ITextSnapshot Snapshot { get; }
		int Offset { get; set; }
		ITextBufferReader BufferReader { get; }
		IToken Token { get; }
		bool IsAtSnapshotEnd { get; }
		bool IsAtSnapshotLineStart { get; }
		bool IsAtSnapshotLineEnd { get; }
		char PeekCharacter();
		char PeekCharacterReverse();
		char ReadCharacter();
		char ReadCharacterReverse();
	}
}
