// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System;

namespace ActiproSoftware.Text.Tagging {
	public class TagsChangedEventArgs : EventArgs {
		public TagsChangedEventArgs(TextSnapshotRange snapshotRange) {
			SnapshotRange = snapshotRange;
		}

		public TextSnapshotRange SnapshotRange { get; }
	}
}
