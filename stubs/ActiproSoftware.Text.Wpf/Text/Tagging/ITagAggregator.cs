// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Text.Tagging {
	/// <summary>Gathers the tags of one type that the taggers of a document give for a range.</summary>
	public interface ITagAggregator<T> : IDisposable where T : ITag {
		event EventHandler<TagsChangedEventArgs> TagsChanged;
		IEnumerable<TagSnapshotRange<T>> GetTags(TextSnapshotRange snapshotRange);
		IEnumerable<TagSnapshotRange<T>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter);
	}
}
