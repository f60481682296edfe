// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// gathers the tags of the document's taggers. No tagger runs in this stand-in (taggers come
// from languages, and no language is made in this project), so there are no tags.
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	internal class TagAggregator<T> : ITagAggregator<T> where T : ITag {
		public event EventHandler<TagsChangedEventArgs> TagsChanged;
		public IEnumerable<TagSnapshotRange<T>> GetTags(TextSnapshotRange snapshotRange) => Enumerable.Empty<TagSnapshotRange<T>>();
		public IEnumerable<TagSnapshotRange<T>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter) => Enumerable.Empty<TagSnapshotRange<T>>();
		public void Dispose() { }
	}
}
