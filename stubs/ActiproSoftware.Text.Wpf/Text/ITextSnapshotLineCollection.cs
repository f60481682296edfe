// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System.Collections.Generic;

namespace ActiproSoftware.Text {
	public interface ITextSnapshotLineCollection : IReadOnlyList<ITextSnapshotLine> {
		/// <summary>The range of a line without its terminator.</summary>
		TextRange GetLineTextRange(int lineIndex);
		/// <summary>The index of the line that holds the offset.</summary>
		int IndexOf(int offset);
	}
}
