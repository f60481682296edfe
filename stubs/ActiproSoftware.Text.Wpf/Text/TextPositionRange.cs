// Stand-in (ActiproSoftware text library), written from its callers in this project:
// a range between two positions; the start may lie after the end.
using System;

namespace ActiproSoftware.Text {
	public struct TextPositionRange : IEquatable<TextPositionRange> {
		public TextPositionRange(TextPosition position) : this(position, position) { }

		public TextPositionRange(TextPosition startPosition, TextPosition endPosition) {
			StartPosition = startPosition;
			EndPosition = endPosition;
		}

		public TextPositionRange(int startLine, int startCharacter, int endLine, int endCharacter)
			: this(new TextPosition(startLine, startCharacter), new TextPosition(endLine, endCharacter)) { }

		public TextPosition StartPosition { get; }
		public TextPosition EndPosition { get; }
		public TextPosition FirstPosition => TextPosition.Min(StartPosition, EndPosition);
		public TextPosition LastPosition => TextPosition.Max(StartPosition, EndPosition);
		public bool IsZeroLength => StartPosition == EndPosition;
		public bool IsMultiLine => StartPosition.Line != EndPosition.Line;
		/// <summary>The number of lines the range touches.</summary>
		public int Lines => Math.Abs(EndPosition.Line - StartPosition.Line) + 1;
		public TextPositionRange NormalizedTextPositionRange => new TextPositionRange(FirstPosition, LastPosition);

		public bool Contains(TextPosition position) => position >= FirstPosition && position < LastPosition;

		public bool Equals(TextPositionRange other) => StartPosition == other.StartPosition && EndPosition == other.EndPosition;
		public override bool Equals(object obj) => obj is TextPositionRange other && Equals(other);
		public override int GetHashCode() => StartPosition.GetHashCode() * 397 ^ EndPosition.GetHashCode();
		public static bool operator ==(TextPositionRange left, TextPositionRange right) => left.Equals(right);
		public static bool operator !=(TextPositionRange left, TextPositionRange right) => !left.Equals(right);
		public override string ToString() => StartPosition + "-" + EndPosition;
	}
}
