// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>Tells that text goes to the clipboard or is dragged, with the data, which handlers may change.</summary>
	public class CutCopyDragEventArgs : EventArgs {
		public CutCopyDragEventArgs(CutCopyDragAction action, IDataStore dataStore) {
			Action = action;
			DataStore = dataStore;
		}

		public CutCopyDragAction Action { get; }
		public IDataStore DataStore { get; }
	}
}
