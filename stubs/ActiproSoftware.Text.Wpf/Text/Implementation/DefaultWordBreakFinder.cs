// Stand-in (ActiproSoftware text library), written from its callers in this project:
// words are runs of letters, digits and underscores; other characters but whitespace stand alone.
namespace ActiproSoftware.Text.Implementation {
	public class DefaultWordBreakFinder : IWordBreakFinder {
		private static int Kind(char c) => char.IsWhiteSpace(c) ? 0 : (char.IsLetterOrDigit(c) || c == '_') ? 1 : 2;

		/// <summary>The start of the next word after the offset, past the whitespace that follows the current one; a line end stops the search.</summary>
		public int FindNextWordStart(TextSnapshotOffset snapshotOffset) {
			ITextSnapshot snapshot = snapshotOffset.Snapshot;
			int offset = snapshotOffset.Offset, length = snapshot.Length;
			if (offset >= length) return length;
			if (snapshot[offset] == '\n') return offset + 1;
			int kind = Kind(snapshot[offset]);
			if (kind != 0)
				while (offset < length && Kind(snapshot[offset]) == kind && snapshot[offset] != '\n') offset++;
			while (offset < length && Kind(snapshot[offset]) == 0 && snapshot[offset] != '\n') offset++;
			return offset;
		}

		/// <summary>The start of the word before the offset, past any whitespace before it.</summary>
		public int FindPreviousWordStart(TextSnapshotOffset snapshotOffset) {
			ITextSnapshot snapshot = snapshotOffset.Snapshot;
			int offset = snapshotOffset.Offset;
			if (offset <= 0) return 0;
			if (snapshot[offset - 1] == '\n') return offset - 1;
			while (offset > 0 && Kind(snapshot[offset - 1]) == 0 && snapshot[offset - 1] != '\n') offset--;
			if (offset == 0 || snapshot[offset - 1] == '\n') return offset;
			int kind = Kind(snapshot[offset - 1]);
			while (offset > 0 && Kind(snapshot[offset - 1]) == kind) offset--;
			return offset;
		}
	}
}
