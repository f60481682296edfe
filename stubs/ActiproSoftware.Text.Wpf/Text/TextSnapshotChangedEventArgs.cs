// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System;

namespace ActiproSoftware.Text {
	public class TextSnapshotChangedEventArgs : EventArgs {
		public TextSnapshotChangedEventArgs(ITextSnapshot oldSnapshot, ITextSnapshot newSnapshot, ITextChange textChange) {
			OldSnapshot = oldSnapshot;
			NewSnapshot = newSnapshot;
			TextChange = textChange;
		}

		public ITextSnapshot OldSnapshot { get; }
		public ITextSnapshot NewSnapshot { get; }
		public ITextChange TextChange { get; }
	}
}
