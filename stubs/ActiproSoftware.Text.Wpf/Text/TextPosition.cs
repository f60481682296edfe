// Stand-in (ActiproSoftware text library), written from its callers in this project:
// a zero-based line and character, ordered by line and then character.
using System;
using System.Globalization;

namespace ActiproSoftware.Text {
	public struct TextPosition : IEquatable<TextPosition>, IComparable<TextPosition> {
		public static readonly TextPosition Empty = new TextPosition(-1, -1);
		public static readonly TextPosition Zero = new TextPosition(0, 0);

		public TextPosition(int line, int character) {
			Line = line;
			Character = character;
		}

		public int Line { get; }
		public int Character { get; }
		public int DisplayLine => Line + 1;
		public int DisplayCharacter => Character + 1;
		public bool IsEmpty => Line < 0 || Character < 0;

		public int CompareTo(TextPosition other) => Line != other.Line ? Line.CompareTo(other.Line) : Character.CompareTo(other.Character);
		public bool Equals(TextPosition other) => Line == other.Line && Character == other.Character;
		public override bool Equals(object obj) => obj is TextPosition other && Equals(other);
		public override int GetHashCode() => Line * 397 ^ Character;
		public static bool operator ==(TextPosition left, TextPosition right) => left.Equals(right);
		public static bool operator !=(TextPosition left, TextPosition right) => !left.Equals(right);
		public static bool operator <(TextPosition left, TextPosition right) => left.CompareTo(right) < 0;
		public static bool operator >(TextPosition left, TextPosition right) => left.CompareTo(right) > 0;
		public static bool operator <=(TextPosition left, TextPosition right) => left.CompareTo(right) <= 0;
		public static bool operator >=(TextPosition left, TextPosition right) => left.CompareTo(right) >= 0;
		public static TextPosition Min(TextPosition a, TextPosition b) => a <= b ? a : b;
		public static TextPosition Max(TextPosition a, TextPosition b) => a >= b ? a : b;
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", Line, Character);
	}
}
