// Stand-in (ActiproSoftware text library), written from its callers in this project:
// one unchanging version of a document's text, with its line starts.
using System;
using System.Collections.Generic;
using ActiproSoftware.Text.Searching;

namespace ActiproSoftware.Text.Implementation {
	public class TextSnapshot : ITextSnapshot {
		private readonly string text;
		private LineCollection lines;

		public TextSnapshot(TextDocument document, int version, string text) {
			Document = document;
			Version = version;
			this.text = text ?? string.Empty;
		}

		public ITextDocument Document { get; }
		public int Version { get; }
		public int Length => text.Length;
		public string Text => text;
		public char this[int offset] => text[offset];
		public ITextSnapshotLineCollection Lines => lines ?? (lines = new LineCollection(this));
		public TextRange TextRange => new TextRange(0, Length);
		public TextSnapshotRange SnapshotRange => new TextSnapshotRange(this, TextRange);

		public ITextChange CreateTextChange(ITextChangeType type) => CreateTextChange(type, null);
		public ITextChange CreateTextChange(ITextChangeType type, ITextChangeOptions options) => new TextChange((TextDocument)Document, this, type, options);

		public ISearchResultSet FindAll(ISearchOptions options) => TextSearcher.FindAll(this, options, TextRange);
		public ISearchResultSet FindNext(ISearchOptions options, int startOffset, bool canWrap) => FindNext(options, startOffset, canWrap, TextRange);
		public ISearchResultSet FindNext(ISearchOptions options, int startOffset, bool canWrap, TextRange searchRange) => TextSearcher.FindNext(this, options, startOffset, canWrap, searchRange);

		public ITextSnapshotReader GetReader(int offset) => new TextSnapshotReader(this, offset);

		public string GetSubstring(int offset, int length) => text.Substring(offset, length);
		public string GetSubstring(TextRange textRange) => GetSubstring(textRange, LineTerminator.None);
		public string GetSubstring(TextRange textRange, LineTerminator lineTerminator) => WithTerminator(text.Substring(textRange.FirstOffset, textRange.AbsoluteLength), lineTerminator);
		public string GetText(LineTerminator lineTerminator) => WithTerminator(text, lineTerminator);

		private static string WithTerminator(string value, LineTerminator lineTerminator) {
			switch (lineTerminator) {
				case LineTerminator.NewLine: return value.Replace("\n", Environment.NewLine);
				case LineTerminator.CarriageReturnNewLine: return value.Replace("\n", "\r\n");
				default: return value;
			}
		}

		public TextPosition OffsetToPosition(int offset) {
			offset = Math.Max(0, Math.Min(Length, offset));
			int line = Lines.IndexOf(offset);
			return new TextPosition(line, offset - Lines[line].StartOffset);
		}

		/// <summary>A position past its line's end gives that line's end offset; one past the last line gives the text's end.</summary>
		public int PositionToOffset(TextPosition position) {
			if (position.Line < 0) return 0;
			if (position.Line >= Lines.Count) return Length;
			ITextSnapshotLine line = Lines[position.Line];
			return line.StartOffset + Math.Max(0, Math.Min(line.Length, position.Character));
		}

		public override string ToString() => "TextSnapshot[Version=" + Version + ", Length=" + Length + "]";

		private sealed class LineCollection : List<ITextSnapshotLine>, ITextSnapshotLineCollection {
			public LineCollection(TextSnapshot snapshot) {
				string text = snapshot.text;
				int start = 0;
				for (int i = 0; i < text.Length; i++) {
					if (text[i] == '\n') {
						Add(new TextSnapshotLine(snapshot, Count, start, i));
						start = i + 1;
					}
				}
				Add(new TextSnapshotLine(snapshot, Count, start, text.Length));
			}

			public TextRange GetLineTextRange(int lineIndex) => this[lineIndex].TextRange;

			public int IndexOf(int offset) {
				int low = 0, high = Count - 1;
				while (low < high) {
					int mid = (low + high + 1) >> 1;
					if (this[mid].StartOffset <= offset) low = mid; else high = mid - 1;
				}
				return low;
			}
		}
	}
}
