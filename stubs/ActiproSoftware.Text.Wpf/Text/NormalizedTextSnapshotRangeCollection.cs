// Stand-in (ActiproSoftware text library), written from its callers in this project:
// ranges of one snapshot, sorted, with overlapping and touching ranges merged.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ActiproSoftware.Text {
	public class NormalizedTextSnapshotRangeCollection : ReadOnlyCollection<TextSnapshotRange> {
		public NormalizedTextSnapshotRangeCollection(TextSnapshotRange snapshotRange) : this(new[] { snapshotRange }) { }

		public NormalizedTextSnapshotRangeCollection(IEnumerable<TextSnapshotRange> snapshotRanges) : base(Normalize(snapshotRanges)) { }

		private static IList<TextSnapshotRange> Normalize(IEnumerable<TextSnapshotRange> snapshotRanges) {
			var result = new List<TextSnapshotRange>();
			foreach (TextSnapshotRange range in snapshotRanges.Where(r => !r.IsDeleted).OrderBy(r => r.TextRange.FirstOffset)) {
				TextRange textRange = range.TextRange.NormalizedTextRange;
				if (result.Count > 0 && result[result.Count - 1].TextRange.LastOffset >= textRange.FirstOffset) {
					TextSnapshotRange last = result[result.Count - 1];
					result[result.Count - 1] = new TextSnapshotRange(last.Snapshot, TextRange.Union(last.TextRange, textRange));
				}
				else result.Add(new TextSnapshotRange(range.Snapshot, textRange));
			}
			return result;
		}
	}
}
