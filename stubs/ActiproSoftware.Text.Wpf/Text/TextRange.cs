// Stand-in (ActiproSoftware text library), written from its callers in this project:
// a range between two offsets; the start may lie after the end until it is normalized.
using System;
using System.Globalization;

namespace ActiproSoftware.Text {
	public struct TextRange : IEquatable<TextRange> {
		public static readonly TextRange Deleted = new TextRange(-1, -1);

		public TextRange(int offset) : this(offset, offset) { }

		public TextRange(int startOffset, int endOffset) {
			StartOffset = startOffset;
			EndOffset = endOffset;
		}

		public int StartOffset { get; private set; }
		public int EndOffset { get; private set; }
		public int FirstOffset => Math.Min(StartOffset, EndOffset);
		public int LastOffset => Math.Max(StartOffset, EndOffset);
		public int Length => EndOffset - StartOffset;
		public int AbsoluteLength => LastOffset - FirstOffset;
		public bool IsDeleted => StartOffset < 0 || EndOffset < 0;
		public bool IsNormalized => StartOffset <= EndOffset;
		public bool IsZeroLength => StartOffset == EndOffset;
		public TextRange NormalizedTextRange => new TextRange(FirstOffset, LastOffset);

		public static TextRange FromSpan(int offset, int length) => new TextRange(offset, offset + length);

		/// <summary>True when the offset lies in the range, its end excluded.</summary>
		public bool Contains(int offset) => offset >= FirstOffset && offset < LastOffset;

		public bool Contains(TextRange range) => range.FirstOffset >= FirstOffset && range.LastOffset <= LastOffset;

		/// <summary>True when the offset lies in the range, its end included.</summary>
		public bool IntersectsWith(int offset) => offset >= FirstOffset && offset <= LastOffset;

		public bool IntersectsWith(TextRange range) => range.FirstOffset <= LastOffset && range.LastOffset >= FirstOffset;

		/// <summary>True when the ranges share a character, or when a zero-length range lies inside the other.</summary>
		public bool OverlapsWith(TextRange range) {
			if (IsZeroLength || range.IsZeroLength)
				return range.FirstOffset >= FirstOffset && range.FirstOffset < LastOffset || FirstOffset >= range.FirstOffset && FirstOffset < range.LastOffset;
			return range.FirstOffset < LastOffset && range.LastOffset > FirstOffset;
		}

		public void Normalize() {
			if (StartOffset > EndOffset)
				this = new TextRange(EndOffset, StartOffset);
		}

		/// <summary>The shared part of two ranges; zero-length where they only touch, <see cref="Deleted"/> where they are apart.</summary>
		public static TextRange Intersect(TextRange range1, TextRange range2) {
			int first = Math.Max(range1.FirstOffset, range2.FirstOffset), last = Math.Min(range1.LastOffset, range2.LastOffset);
			return first <= last ? new TextRange(first, last) : Deleted;
		}

		public static TextRange Union(TextRange range1, TextRange range2) {
			if (range1.IsDeleted) return range2;
			if (range2.IsDeleted) return range1;
			return new TextRange(Math.Min(range1.FirstOffset, range2.FirstOffset), Math.Max(range1.LastOffset, range2.LastOffset));
		}

		public bool Equals(TextRange other) => StartOffset == other.StartOffset && EndOffset == other.EndOffset;
		public override bool Equals(object obj) => obj is TextRange other && Equals(other);
		public override int GetHashCode() => StartOffset * 397 ^ EndOffset;
		public static bool operator ==(TextRange left, TextRange right) => left.Equals(right);
		public static bool operator !=(TextRange left, TextRange right) => !left.Equals(right);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}-{1}", StartOffset, EndOffset);
	}
}
