// Stand-in (ActiproSoftware text library), written from its callers in this project:
// reads a snapshot's characters; reading past either end gives '\0' and leaves the offset.
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text.Implementation {
	public class TextSnapshotReader : ITextSnapshotReader, ITextBufferReader {
		private int offset;

		public TextSnapshotReader(ITextSnapshot snapshot, int offset) {
			Snapshot = snapshot;
			Offset = offset;
		}

		public ITextSnapshot Snapshot { get; }

		public int Offset {
			get => offset;
			set => offset = System.Math.Max(0, System.Math.Min(Snapshot.Length, value));
		}

		public ITextBufferReader BufferReader => this;
		/// <summary>
		/// Always null here, whereas the library's reader gives the token at its offset.
		/// </summary>
		public IToken Token => null;
		public bool IsAtSnapshotEnd => offset >= Snapshot.Length;
		public bool IsAtSnapshotLineStart => offset == 0 || Snapshot[offset - 1] == '\n';
		public bool IsAtSnapshotLineEnd => IsAtSnapshotEnd || Snapshot[offset] == '\n';

		public char PeekCharacter() => IsAtSnapshotEnd ? '\0' : Snapshot[offset];
		public char PeekCharacterReverse() => offset == 0 ? '\0' : Snapshot[offset - 1];
		public char ReadCharacter() => IsAtSnapshotEnd ? '\0' : Snapshot[offset++];
		public char ReadCharacterReverse() => offset == 0 ? '\0' : Snapshot[--offset];
		public char Peek() => PeekCharacter();
		public char Read() => ReadCharacter();

		public void ReadThrough(char character, int endOffset) {
			while (offset < endOffset && !IsAtSnapshotEnd) {
				if (ReadCharacter() == character) break;
			}
		}
	}
}
