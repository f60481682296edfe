// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public class TextViewTextAreaLayoutEventArgs : EventArgs {
		public TextViewTextAreaLayoutEventArgs(IList<ITextViewLine> addedOrUpdatedViewLines, IList<ITextViewLine> translatedViewLines, IList<ITextViewLine> removedViewLines) {
			AddedOrUpdatedViewLines = addedOrUpdatedViewLines;
			TranslatedViewLines = translatedViewLines;
			RemovedViewLines = removedViewLines;
		}

		public IList<ITextViewLine> AddedOrUpdatedViewLines { get; }
		public IList<ITextViewLine> TranslatedViewLines { get; }
		public IList<ITextViewLine> RemovedViewLines { get; }
	}
}
